/*
 * Start-up checks: the main window's caption, buttons, temporary folder and about box, a round
 * trip through EasyXmlAccessor, and SettingMerger's key rules.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ABPMDataConverter.Tests
{
    public class StartTests
    {
        private static int TempDirCount()
        {
            // Counts the ABPM_DC_* folders in the temp folder, the ones the main window makes and
            // removes.
            return Directory.GetDirectories(Path.GetTempPath(), "ABPM_DC_*").Length;
        }

        [Fact]
        public void MainWindowOpensWithItsButtonsAndShowsTheVersionBox()
        {
            int tempDirs = TempDirCount();
            using (FormMain form = new FormMain())
            {
                form.Show();
                Assert.Equal("ABPM Data Converter", form.Text);
                Assert.Equal(new[] { "Export", "Import", "Version" }, form.Controls.Cast<Control>().Select(control => control.Text).OrderBy(text => text));
                // Showing the window adds exactly one such folder, and closing it removes that
                // folder again.
                Assert.Equal(tempDirs + 1, TempDirCount());
                form.Close();
            }
            Assert.Equal(tempDirs, TempDirCount());

            // No path is needed here; DialogAnswerer collects the about box's labels while it
            // presses OK.
            DialogAnswerer answerer = Trial.Click("Version", null);
            Assert.Contains("ABPM Data Converter", answerer.Labels);
            Assert.Contains("Ver.1.2.3", answerer.Labels);
            Assert.Contains("DaldeTix", answerer.Labels);
        }

        [Fact]
        public void InfoFileReadsBackAndMissingValuesGiveDefaults()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            EasyXmlAccessor writer = new EasyXmlAccessor() { Section = "Main" };
            // Writes DMVer and CompatibleVer under Main; SetValue(int) stores the number as text.
            writer.SetValue("DMVer", "2.1.0");
            writer.SetValue("CompatibleVer", 3);
            writer.Write(path);

            EasyXmlAccessor reader = new EasyXmlAccessor();
            reader.Read(path);
            reader.Section = "Main";
            Assert.Equal("2.1.0", reader.GetValue("DMVer", ""));
            Assert.Equal(3, reader.GetInt("CompatibleVer", 0));
            Assert.Equal("none", reader.GetValue("Date", "none"));
            // GetInt falls back to the default when the text does not parse: "2.1.0" is no int, so
            // 7 comes back.
            Assert.Equal(7, reader.GetInt("DMVer", 7));
            reader.Section = "Other";
            // A key from another section is not found, so the default is returned.
            Assert.Equal("none", reader.GetValue("DMVer", "none"));
            File.Delete(path);
        }

        [Fact]
        public void MergeTakesSourceValuesAndKeepsDestinationOnlyKeys()
        {
            string srcPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(srcPath, "<configuration><appSettings><add key=\"Language\" value=\"en\" /><add key=\"Port\" value=\"COM1\" /></appSettings></configuration>");
            string dstPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(dstPath, "<configuration><appSettings><add key=\"Language\" value=\"ja\" /><add key=\"LocalOnly\" value=\"keep\" /></appSettings></configuration>");

            // Language takes the source's en over ja, LocalOnly stays, and Port is added from the
            // source.
            SettingMerger.Merge(srcPath, dstPath);

            // Sorted Key=Value pairs make the comparison independent of element order.
            Assert.Equal(new[] { "Language=en", "LocalOnly=keep", "Port=COM1" }, Trial.ReadSettings(dstPath).Select(pair => pair.Key + "=" + pair.Value).OrderBy(text => text));
            File.Delete(srcPath);
            File.Delete(dstPath);
        }
    }
}

/*
 * Export tests drive the main window's Export button against a fresh trial installation, then
 * check the archive, the log and how the MySQL version in use is chosen. All of them share one
 * archive path in the temp folder with the import tests.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace ABPMDataConverter.Tests
{
    public class ExportTests
    {
        internal static readonly string ArchivePath = Path.Combine(Path.GetTempPath(), "abpm-test.abpmdc");

        /// <summary>
        /// Reads one archive entry as text; for a missing entry GetEntry returns null and the test
        /// fails.
        /// </summary>
        internal static string ReadEntry(string entryName)
        {
            using (ZipArchive zip = ZipFile.OpenRead(ArchivePath))
            using (StreamReader reader = new StreamReader(zip.GetEntry(entryName).Open()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void ExportWritesTheDumpInfoSettingsAndFoldersToOneArchive()
        {
            Trial.Reset("ABPM Data Manager", "2.1.0", "MySQL Server 8.0", "8.0.31");
            // Removing the old archive makes sure every entry checked below comes from this
            // export.
            File.Delete(ArchivePath);

            Trial.Click("Export", ArchivePath, "Save");

            Assert.Contains("Succeeded to export.", Trial.Log());
            // The dump must hold both rows that Reset inserts.
            string dump = ReadEntry(ConvCommon.TempDBFileName);
            Assert.Contains("(1,'Alice')", dump);
            Assert.Contains("(2,'Bob')", dump);
            string info = ReadEntry(ConvCommon.InfoFileName);
            // Date is checked only for its tag, since its value changes with each run;
            // CompatibleVer is 0 when no ConverterCompatibleVersion.dat is written.
            foreach (string value in new[] { "<Date>", "<DMVer>2.1.0</DMVer>", "<MySqlVer>8.0.31</MySqlVer>", "<CompatibleVer>0</CompatibleVer>" })
            {
                Assert.Contains(value, info);
            }
            using (ZipArchive zip = ZipFile.OpenRead(ArchivePath))
            {
                // Assert.Subset passes when every listed name is among the archive entries, so
                // extra entries are allowed.
                Assert.Subset(zip.Entries.Select(entry => entry.FullName).ToHashSet(), new[] { ConvCommon.SettingFileName, "Data/sub/m1.dat", "AndLog/a.log", "Db/d.txt", "log/l.txt" }.ToHashSet());
            }
        }

        /// <summary>
        /// Only the data manager is registered. With no version file, 1.9.0 maps to 5.5.54 and
        /// 2.1.0 to 8.0.31; a version file wins over both.
        /// </summary>
        [Theory]
        [InlineData("1.9.0", null, "5.5.54")]
        [InlineData("2.1.0", null, "8.0.31")]
        [InlineData("2.1.0", "5.5.54", "5.5.54")]
        public void MySqlVersionComesFromTheVersionFileElseTheDataManagerVersion(string dmVersion, string versionFile, string expected)
        {
            Trial.Reset("ABPM Data Manager", dmVersion);
            if (versionFile != null)
            {
                File.WriteAllText(Path.Combine(Trial.BasePath, "MySQLVersion.dat"), versionFile);
            }
            AppLister lister = new AppLister();
            lister.Refresh();
            Assert.Equal(expected, lister.GetUsingMySqlVersion());
        }

        [Theory]
        [InlineData("ABPM Data Manager is not installed.", null, null)]
        [InlineData("This Version of ABPM Data Manager is not supported.", "ConverterCompatibleVersion.dat", "1", "ABPM Data Manager", "2.1.0", "MySQL Server 8.0", "8.0.31")]
        [InlineData("MySQL version is not supported.", "MySQLVersion.dat", "5.7.40", "ABPM Data Manager", "2.1.0", "MySQL Server 8.0", "8.0.31")]
        [InlineData("MySQL is not installed.", null, null, "ABPM Data Manager", "2.1.0")]
        [InlineData("MySQL is not installed.", null, null, "ABPM Data Manager", "1.9.0", "MySQL Server 8.0", "8.0.31")]
        public void ExportRefusesAnUnsupportedInstallation(string message, string fileName, string fileContent, params string[] products)
        {
            // Products come in name and version pairs; the first row registers none.
            Trial.Reset(products);
            if (fileName != null)
            {
                File.WriteAllText(Path.Combine(Trial.BasePath, fileName), fileContent);
            }

            // Only OK is answered, so the test expects the error box to come before any save
            // dialog.
            Trial.Click("Export", null);

            Assert.Contains("[Error] Failed to export: " + message, Trial.Log());
        }

        [Fact]
        public void FailedDumpStopsTheExport()
        {
            Trial.Reset("ABPM Data Manager", "2.1.0", "MySQL Server 8.0", "8.0.31");
            // Dropping the schema makes mysqldump fail, and the export must then leave no archive
            // behind.
            Trial.Sql("DROP DATABASE abpm");
            File.Delete(ArchivePath);

            Trial.Click("Export", ArchivePath, "Save");

            Assert.Contains("[Error] Failed to export: Failed to export database.", Trial.Log());
            Assert.False(File.Exists(ArchivePath));
        }
    }
}

/*
 * Import tests export from a trial installation, change it, then import that archive back and
 * check the database rows, data files, merged settings, backups and log. Other tests feed it unfit
 * targets or hand-built archives and expect the matching error message.
 */
using System.IO;
using System.IO.Compression;
using Xunit;

namespace ABPMDataConverter.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Same archive file as the export tests; Trial turns off parallel test runs, so the tests
        /// never overlap.
        /// </summary>
        private static readonly string ArchivePath = ExportTests.ArchivePath;

        [Fact]
        public void ImportOfAn80ArchiveAsksThenBringsBackRowsAndFilesAndMergesSettings()
        {
            Trial.Reset("ABPM Data Manager", "2.1.0", "MySQL Server 8.0", "8.0.31");
            Trial.Click("Export", ArchivePath, "Save");
            // Changes row 1, deletes row 2, edits a data file and replaces the settings, so the
            // import has something to restore.
            Trial.Sql("UPDATE abpm.patient SET name = 'Changed' WHERE id = 1; DELETE FROM abpm.patient WHERE id = 2");
            File.WriteAllText(Trial.DataFilePath, "changed");
            Trial.WriteSettings("<add key=\"Language\" value=\"ja\" /><add key=\"LocalOnly\" value=\"keep\" />");

            // Answering No at the confirmation must leave everything as it was, with no backup
            // files made.
            Trial.Click("Import", ArchivePath, "Open", "No");

            Assert.DoesNotContain("Started to import", Trial.Log());
            Assert.Equal("1 Changed", Trial.Sql("SELECT * FROM abpm.patient ORDER BY id"));
            Assert.Equal("changed", File.ReadAllText(Trial.DataFilePath));
            // Backups carry the _convbackup_ prefix, and none may exist after a declined import.
            Assert.Empty(Directory.GetFiles(Trial.BasePath, "_convbackup_*"));

            Trial.Click("Import", ArchivePath, "Open", "Yes");

            Assert.Contains("Succeeded to import.", Trial.Log());
            Assert.Equal("1 Alice, 2 Bob", Trial.Sql("SELECT * FROM abpm.patient ORDER BY id"));
            Assert.Equal("measurement 1", File.ReadAllText(Trial.DataFilePath));
            // Settings are merged, not replaced: Language returns to the archive's en while the
            // local-only key stays.
            var settings = Trial.ReadSettings(Trial.SettingPath);
            Assert.Equal("en", settings["Language"]);
            Assert.Equal("keep", settings["LocalOnly"]);
            // Exactly one backup of the settings file is left beside it.
            Assert.Single(Directory.GetFiles(Trial.BasePath, "_convbackup_" + ConvCommon.SettingFileName + "_*"));
        }

        [Fact]
        public void ImportOfA55ArchiveUpgradesThrough56And57To80()
        {
            // The archive is taken under data manager 1.9.0 with MySQL 5.5, with row 2 renamed to
            // Old.
            Trial.Reset("ABPM Data Manager", "1.9.0", "MySQL Server 5.5", "5.5.54");
            Trial.Sql("UPDATE abpm.patient SET name = 'Old' WHERE id = 2");
            Trial.Click("Export", ArchivePath, "Save");
            Assert.Contains("<MySqlVer>5.5.54</MySqlVer>", ExportTests.ReadEntry(ConvCommon.InfoFileName));
            // Swaps the registrations to 2.1.0 and 8.0 and renames row 2 again, so the imported
            // value can be told apart.
            Trial.Unregister("ABPM Data Manager");
            Trial.Unregister("MySQL Server 5.5");
            Trial.Register("ABPM Data Manager", "2.1.0");
            Trial.Register("MySQL Server 8.0", "8.0.31");
            Trial.Sql("UPDATE abpm.patient SET name = 'New' WHERE id = 2");

            Trial.Click("Import", ArchivePath, "Open", "Yes");

            string log = Trial.Log();
            // A 5.5 dump is brought up one version at a time, first 5.6, then 5.7, then 8.0, and
            // each step is logged.
            foreach (string line in new[] { "Updated to MySQL 5.6.", "Updated to MySQL 5.7.", "Updated to MySQL 8.0.", "Succeeded to import." })
            {
                Assert.Contains(line, log);
            }
            Assert.Equal("1 Alice, 2 Old", Trial.Sql("SELECT * FROM abpm.patient ORDER BY id"));
            AppLister lister = new AppLister();
            lister.Refresh();
            Assert.True(lister.IsMySql80Installed());
            // No 5.6 or 5.7 server may be left registered; an empty uninstall command is the value
            // UninstallProduct skips.
            Assert.Equal("", lister.GetUninstallCommandMySqlServer(MySqlVersionTypes.MySQL56));
            Assert.Equal("", lister.GetUninstallCommandMySqlServer(MySqlVersionTypes.MySQL57));
        }

        /// <summary>
        /// The rows cover a data manager older than 2.1.0, and MySQL 5.5 still registered beside
        /// 8.0.
        /// </summary>
        [Theory]
        [InlineData("ABPM Data Manager Ver.2.1.0 or later is required.", "ABPM Data Manager", "2.0.9", "MySQL Server 8.0", "8.0.31")]
        [InlineData("Please remove MySQL 5.5.", "ABPM Data Manager", "2.1.0", "MySQL Server 8.0", "8.0.31", "MySQL Server 5.5", "5.5.54")]
        public void ImportRefusesAnUnfitTarget(string message, params string[] products)
        {
            Trial.Reset(products);

            Trial.Click("Import", null);

            Assert.Contains("[Error] Failed to import: " + message, Trial.Log());
        }

        /// <summary>
        /// The rows cover a compatibility level above 0, and a MySQL version the importer does not
        /// accept.
        /// </summary>
        [Theory]
        [InlineData("8.0.31", 1, "This Version of ABPM Data Manager is not supported.")]
        [InlineData("5.6.51", 0, "MySQL version is not supported.")]
        public void ImportRefusesAnArchiveOfANewerOrUnsupportedInstallation(string mySqlVersion, int compatibleVersion, string message)
        {
            Trial.Reset("ABPM Data Manager", "2.1.0", "MySQL Server 8.0", "8.0.31");
            // Builds an archive that holds only the info file, in the Main section layout that
            // EasyXmlAccessor writes.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            EasyXmlAccessor info = new EasyXmlAccessor() { Section = "Main" };
            info.SetValue("MySqlVer", mySqlVersion);
            info.SetValue("CompatibleVer", compatibleVersion);
            info.Write(Path.Combine(dir, ConvCommon.InfoFileName));
            // ZipFile.CreateFromDirectory throws when the destination file exists, so the old
            // archive is removed first.
            File.Delete(ArchivePath);
            ZipFile.CreateFromDirectory(dir, ArchivePath);

            Trial.Click("Import", ArchivePath, "Open");

            Assert.Contains("[Error] Failed to import: " + message, Trial.Log());
            Directory.Delete(dir, true);
        }
    }
}

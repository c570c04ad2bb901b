using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace ABPMDataConverter
{
    /// <summary>
    /// Import order: upgrade or load the database, copy data folders, then merge settings.
    /// </summary>
    internal class DataImporter
    {
        private string m_importPath;
        private string m_unzipDir;
        private string m_srcDBPath;
        private string m_importDate;
        private string m_importDMVerStr;
        private string m_importMySqlVerStr;
        private string m_currentDateShort;
        private MySqlVersionTypes m_importMySqlVer;
        private int m_importCompatibleVersion;

        internal AppLister AppLister { get; set; }

        internal MySqlManager MySqlManager { get; set; }

        internal ConvCommon ConvCommon { get; set; }

        internal bool Import()
        {
            // The target must already run data manager 2.1.0 or later on MySQL 8.0, with 5.5
            // removed. This is checked before the file dialog.
            CheckCurrentVersion();
            if (!SelectFile())
            {
                return false;
            }

            bool imported = false;
            using (FormProgress form = new FormProgress())
            {
                form.Text = "Importing...";
                form.Action = () =>
                {
                    Unzip();
                    ReadInfoFile();
                    // Unzip and info checks run first, so the prompt can show the archive's export
                    // date and version. Declining leaves imported false, and nothing is reported.
                    if (!Confirm())
                    {
                        return;
                    }
                    this.ConvCommon.WriteLog("Started to import: " + m_importPath);
                    // UpdateDB must precede ImportDB. For older dumps it loads the upgraded data
                    // itself, and ImportDB only handles 8.0 dumps.
                    UpdateDB();
                    form.SetProgress(40);
                    ImportDB();
                    form.SetProgress(60);
                    ImportDaldeTixFiles();
                    form.SetProgress(80);
                    MergeSetting();
                    form.SetProgress(100);
                    imported = true;
                    this.ConvCommon.WriteLog("Succeeded to import.");
                };
                form.ShowDialog();
                if (form.Exception != null)
                {
                    throw form.Exception;
                }
            }
            return imported;
        }

        private void CheckCurrentVersion()
        {
            this.AppLister.Refresh();
            string dmVersion = this.AppLister.GetAbpmDMVersion();
            if (!this.AppLister.IsAbpmDMVersion210Later(dmVersion) || !this.AppLister.IsMySql80Installed())
            {
                throw new Exception("ABPM Data Manager Ver.2.1.0 or later is required.");
            }
            if (this.AppLister.IsMySql55Installed())
            {
                throw new Exception("Please remove MySQL 5.5.");
            }

            string mySqlVersion = this.AppLister.GetUsingMySqlVersion();
            MySqlVersionTypes mySqlVersionType = this.AppLister.GetMySqlVersionType(mySqlVersion);
            if (!this.AppLister.IsMySqlVersionSupported(mySqlVersionType))
            {
                throw new Exception("MySQL version is not supported.");
            }
        }

        private bool SelectFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Import from ...";
            dialog.Filter = ConvCommon.MigrationFileFilter;
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            m_importPath = dialog.FileName;
            return true;
        }

        private void Unzip()
        {
            // One "yyyyMMddHHmmss" stamp per import, used to name the settings backup.
            m_currentDateShort = DateTime.Now.ToString("yyyyMMddHHmmss");
            Utility.SetCurrentDir(Utility.GetStartUpPath());
            m_unzipDir = Path.Combine(this.ConvCommon.TempDir, "Unzip");
            // ExtractToDirectory throws on existing files, so a previous extraction is removed
            // first.
            if (Directory.Exists(m_unzipDir))
            {
                Directory.Delete(m_unzipDir, true);
            }
            ZipFile.ExtractToDirectory(m_importPath, m_unzipDir);
            m_srcDBPath = Path.Combine(m_unzipDir, ConvCommon.TempDBFileName);
        }

        private void ReadInfoFile()
        {
            string infoFilePath = Path.Combine(m_unzipDir, ConvCommon.InfoFileName);
            EasyXmlAccessor xml = new EasyXmlAccessor();
            xml.Read(infoFilePath);
            xml.Section = "Main";
            m_importDate = xml.GetValue("Date", "");
            m_importDMVerStr = xml.GetValue("DMVer", "");
            m_importMySqlVerStr = xml.GetValue("MySqlVer", "");
            m_importCompatibleVersion = xml.GetInt("CompatibleVer", 0);

            // Two limits: this converter's maximum and the level reported by the installed data
            // manager. An archive above either is refused.
            if (m_importCompatibleVersion > ConvCommon.CompatibleVersionMax)
            {
                throw new Exception("This Version of ABPM Data Manager is not supported.");
            }
            if (m_importCompatibleVersion > this.AppLister.GetCompatibleVersion())
            {
                throw new Exception("This Version of ABPM Data Manager is not supported.");
            }

            // Only 5.5.54 and 8.0.31 dumps are accepted.
            m_importMySqlVer = this.AppLister.GetMySqlVersionType(m_importMySqlVerStr);
            if (!this.AppLister.IsMySqlVersionSupported(m_importMySqlVer))
            {
                throw new Exception("MySQL version is not supported.");
            }
        }

        private bool Confirm()
        {
            string message = "Are you sure to import?";
            if (m_importMySqlVer != MySqlVersionTypes.MySQL80)
            {
                message += "\r\nThe database will be update to MySQL 8.0.";
            }
            message += string.Format("\r\n\r\nFile: {0}\r\nExport date: {1}\r\nVersion: {2}", m_importPath, m_importDate, m_importDMVerStr);
            message += "\r\n\r\nNote: The ABPM data currently on this PC will be overwritten!";
            return Utility.Ask(message);
        }

        private void ImportDaldeTixFiles()
        {
            CopyImportDir("Data");
            CopyImportDir("AndLog");
            CopyImportDir("Db");
            CopyImportDir("log");
        }

        private void CopyImportDir(string dirName)
        {
            // Folders absent from the archive are skipped, leaving the local copy as it was.
            if (Directory.Exists(Path.Combine(m_unzipDir, dirName)))
            {
                Utility.CopyDir(Path.Combine(m_unzipDir, dirName), Path.Combine(ConvCommon.BasePath, dirName));
            }
        }

        private void UpdateDB()
        {
            // 8.0 dumps need no upgrade; ImportDB loads them.
            if (m_importMySqlVer == MySqlVersionTypes.MySQL80)
            {
                return;
            }

            // An older dump passes through 5.6 and then 5.7. Each server imports, upgrades and
            // re-exports the data and is uninstalled before the next is installed, so only one
            // server exists at a time.
            string db56Path = Path.Combine(this.ConvCommon.TempDir, "db56.sql");
            string db57Path = Path.Combine(this.ConvCommon.TempDir, "db57.sql");
            string backupPath = Path.Combine(this.ConvCommon.TempDir, "backup.sql");

            InstallVCRedist2010();
            InstallVCRedist2013();

            // A full 8.0 dump is taken before uninstalling, so the current database can be
            // restored if a step fails.
            if (!this.MySqlManager.ExportWholeDB80(backupPath))
            {
                throw new Exception("Failed to backup database.");
            }
            this.MySqlManager.UninstallMySQL80();
            this.ConvCommon.WriteLog("Backed up MySQL 8.0.");

            this.MySqlManager.InstallMySQL56();
            this.MySqlManager.ImportDB56(m_srcDBPath);
            this.MySqlManager.UpgradeDB56();
            // The server is uninstalled whether or not the export worked, so the next step or the
            // restore starts with no 5.6 server.
            bool exported56 = this.MySqlManager.ExportDB56(db56Path);
            this.MySqlManager.UninstallMySQL56();
            if (exported56)
            {
                this.ConvCommon.WriteLog("Updated to MySQL 5.6.");
            }
            else
            {
                // Restores 8.0 with the backup before throwing, so a failed step leaves the
                // previous database in place.
                ReInstallDB80(backupPath);
                throw new Exception("Failed to update to MySQL 5.6.");
            }

            this.MySqlManager.InstallMySQL57();
            this.MySqlManager.ImportDB57(db56Path);
            this.MySqlManager.UpgradeDB57();
            bool exported57 = this.MySqlManager.ExportDB57(db57Path);
            this.MySqlManager.UninstallMySQL57();
            if (exported57)
            {
                this.ConvCommon.WriteLog("Updated to MySQL 5.7.");
            }
            else
            {
                ReInstallDB80(backupPath);
                throw new Exception("Failed to update to MySQL 5.7.");
            }

            this.MySqlManager.InstallMySQL80();
            // The backup is loaded first and the upgraded archive dump on top, so the archive's
            // data wins where both define the same objects.
            this.MySqlManager.ImportDB80(backupPath);
            this.MySqlManager.ImportDB80(db57Path);
            this.MySqlManager.UpgradeDB80();
            this.ConvCommon.WriteLog("Updated to MySQL 8.0.");
        }

        private void ReInstallDB80(string backUpDBPath)
        {
            this.MySqlManager.InstallMySQL80();
            this.MySqlManager.ImportDB80(backUpDBPath);
        }

        private void InstallVCRedist2010()
        {
            Utility.RunCmd("/c " + ConvCommon.BasePath + "\\Setup\\vcredist_x64_2010.exe /install /quiet /norestart");
        }

        private void InstallVCRedist2013()
        {
            Utility.RunCmd("/c " + ConvCommon.BasePath + "\\Setup\\vcredist_x64_2013.exe /install /quiet /norestart");
        }

        private void ImportDB()
        {
            if (m_importMySqlVer == MySqlVersionTypes.MySQL80)
            {
                this.MySqlManager.ImportDB80(m_srcDBPath);
                this.ConvCommon.WriteLog("Imported database.");
            }
        }

        private void MergeSetting()
        {
            string srcSettingPath = Path.Combine(m_unzipDir, ConvCommon.SettingFileName);
            string dstSettingPath = Path.Combine(ConvCommon.BasePath, ConvCommon.SettingFileName);
            string backupSettingPath = Path.Combine(ConvCommon.BasePath, "_convbackup_" + ConvCommon.SettingFileName + "_" + m_currentDateShort);
            // Keeps the current settings under a timestamped name, e.g.
            // "_convbackup_ABPMDataManager.exe.Config_" plus the stamp, before the archive's
            // settings are merged into them.
            File.Copy(dstSettingPath, backupSettingPath, true);
            SettingMerger.Merge(srcSettingPath, dstSettingPath);
            this.ConvCommon.WriteLog("Merged settings.");
        }

        internal string GetSuccessMessage()
        {
            return string.Format("Succeeded to import.\r\n\r\nFile: {0}", m_importPath);
        }
    }
}

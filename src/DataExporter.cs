using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace ABPMDataConverter
{
    /// <summary>
    /// Export order: version checks, file choice, then database dump, info file and archive.
    /// </summary>
    internal class DataExporter
    {
        private string m_exportPath;
        private string m_zipDir;
        private string m_dbPath;
        private string m_infoFilePath;
        private string m_dmVerStr;
        private string m_mySqlVerStr;
        private MySqlVersionTypes m_mySqlVerType;
        private int m_compatibleVersion;

        internal AppLister AppLister { get; set; }

        internal MySqlManager MySqlManager { get; set; }

        internal ConvCommon ConvCommon { get; set; }

        internal bool Export()
        {
            // Checks run before the save dialog, so an unsupported setup fails before the user
            // picks a file.
            CheckVersion();
            if (!SelectFile())
            {
                return false;
            }

            using (FormProgress form = new FormProgress())
            {
                form.Text = "Exporting...";
                // Runs under the progress dialog; an exception recorded in form.Exception is
                // rethrown once the dialog closes.
                form.Action = () =>
                {
                    this.ConvCommon.WriteLog("Started to export: " + m_exportPath);
                    ExportDB();
                    form.SetProgress(40);
                    MakeInfoFile();
                    form.SetProgress(60);
                    MakeZipFile();
                    form.SetProgress(100);
                    this.ConvCommon.WriteLog("Succeeded to export.");
                };
                form.ShowDialog();
                if (form.Exception != null)
                {
                    throw form.Exception;
                }
            }
            return true;
        }

        private void CheckVersion()
        {
            this.AppLister.Refresh();
            m_dmVerStr = this.AppLister.GetAbpmDMVersion();
            if (m_dmVerStr == "")
            {
                throw new Exception("ABPM Data Manager is not installed.");
            }

            m_compatibleVersion = this.AppLister.GetCompatibleVersion();
            // Refuses an install newer than this converter handles.
            if (m_compatibleVersion > ConvCommon.CompatibleVersionMax)
            {
                throw new Exception("This Version of ABPM Data Manager is not supported.");
            }

            m_mySqlVerStr = this.AppLister.GetUsingMySqlVersion();
            m_mySqlVerType = this.AppLister.GetMySqlVersionType(m_mySqlVerStr);
            if (!this.AppLister.IsMySqlVersionSupported(m_mySqlVerType))
            {
                throw new Exception("MySQL version is not supported.");
            }
            // The version file may name a server that is not installed; the dump needs the
            // matching server present.
            if (m_mySqlVerType == MySqlVersionTypes.MySQL55 && !this.AppLister.IsMySql55Installed())
            {
                throw new Exception("MySQL is not installed.");
            }
            if (m_mySqlVerType == MySqlVersionTypes.MySQL80 && !this.AppLister.IsMySql80Installed())
            {
                throw new Exception("MySQL is not installed.");
            }
        }

        private bool SelectFile()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = "Export to ...";
            dialog.Filter = ConvCommon.MigrationFileFilter;
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            m_exportPath = dialog.FileName;
            return true;
        }

        private void ExportDB()
        {
            m_zipDir = Path.Combine(this.ConvCommon.TempDir, "Zip");
            Utility.SetCurrentDir(Utility.GetStartUpPath());
            // Clears leftovers so the archive holds only this run's files.
            if (Directory.Exists(m_zipDir))
            {
                Directory.Delete(m_zipDir, true);
            }
            Directory.CreateDirectory(m_zipDir);

            m_dbPath = Path.Combine(m_zipDir, ConvCommon.TempDBFileName);
            // Only 5.5 and 8.0 can reach here, because CheckVersion rejected everything else.
            if (m_mySqlVerType == MySqlVersionTypes.MySQL80)
            {
                if (!this.MySqlManager.ExportDB80(m_dbPath))
                {
                    throw new Exception("Failed to export database.");
                }
            }
            else if (m_mySqlVerType == MySqlVersionTypes.MySQL55)
            {
                if (!this.MySqlManager.ExportDB55(m_dbPath))
                {
                    throw new Exception("Failed to export database.");
                }
            }
            this.ConvCommon.WriteLog("Exported database.");
        }

        private void MakeInfoFile()
        {
            m_infoFilePath = Path.Combine(m_zipDir, ConvCommon.InfoFileName);
            EasyXmlAccessor xml = new EasyXmlAccessor() { Section = "Main" };
            // The date is only shown to the user in the import confirmation.
            xml.SetValue("Date", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
            xml.SetValue("DMVer", m_dmVerStr);
            xml.SetValue("MySqlVer", m_mySqlVerStr);
            // Import compares this against its own limits to refuse archives from newer installs.
            xml.SetValue("CompatibleVer", m_compatibleVersion);
            xml.Write(m_infoFilePath);
        }

        private void MakeZipFile()
        {
            // File.Copy throws if the settings file is missing, which aborts the export.
            File.Copy(Path.Combine(ConvCommon.BasePath, ConvCommon.SettingFileName), Path.Combine(m_zipDir, ConvCommon.SettingFileName), true);
            CopyExportDir("Data");
            CopyExportDir("AndLog");
            CopyExportDir("Db");
            CopyExportDir("log");

            // CreateFromDirectory throws if the target exists, so an overwrite chosen in the
            // dialog is done by deleting first.
            if (File.Exists(m_exportPath))
            {
                File.Delete(m_exportPath);
            }
            // false keeps entries relative to the Zip folder, so DataBase.sql and info.xml sit at
            // the archive root where the importer looks.
            ZipFile.CreateFromDirectory(m_zipDir, m_exportPath, CompressionLevel.Optimal, false);
        }

        private void CopyExportDir(string dirName)
        {
            Utility.CopyDir(Path.Combine(ConvCommon.BasePath, dirName), Path.Combine(m_zipDir, dirName));
        }

        internal string GetSuccessMessage()
        {
            return string.Format("Succeeded to export.\r\nYou can import it to ABPM Data Manager Ver2.1.0 or later.\r\n\r\nFile: {0}", m_exportPath);
        }
    }
}

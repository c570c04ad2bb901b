using System;
using System.IO;

namespace ABPMDataConverter
{
    internal class ConvCommon
    {
        internal static readonly string BasePath = "C:\\DaldeTix";
        internal static readonly string InfoFileName = "info.xml";
        internal static readonly string TempDBFileName = "DataBase.sql";
        internal static readonly string SettingFileName = "ABPMDataManager.exe.Config";
        internal static readonly string MigrationFileFilter = "ABPM Data Converter Migration File (*.abpmdc)|*.abpmdc";
        /// <summary>
        /// Installs or archives whose compatible version exceeds this are refused, so at 0 any
        /// positive value is rejected.
        /// </summary>
        internal static int CompatibleVersionMax = 0;

        private string m_tempDir;

        internal string TempDir
        {
            get { return m_tempDir; }
        }

        public ConvCommon()
        {
            // A random name per instance keeps separate runs from sharing a temp folder.
            m_tempDir = Path.Combine(Path.GetTempPath(), "ABPM_DC_" + Path.GetRandomFileName());
        }

        internal void CreateTempDir()
        {
            if (!Directory.Exists(TempDir))
            {
                Directory.CreateDirectory(TempDir);
            }
        }

        internal void DeleteTempDir()
        {
            try
            {
                // Moves the current directory out of the temp folder first, because Windows cannot
                // delete a directory that is a process's current directory. Failures are ignored.
                Utility.SetCurrentDir(Utility.GetStartUpPath());
                Directory.Delete(TempDir, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Daily log beside the executable. Write errors are swallowed so logging never aborts a
        /// migration.
        /// </summary>
        internal void WriteLog(string message)
        {
            try
            {
                DateTime now = DateTime.Now;
                string logPath = Path.Combine(Utility.GetStartUpPath(), "log_" + now.ToString("yyyyMMdd") + ".log");
                File.AppendAllText(logPath, now.ToString() + " - " + message + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}

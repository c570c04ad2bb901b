using System;

namespace ABPMDataConverter
{
    /// <summary>
    /// One AppLister, MySqlManager and ConvCommon are shared by exporter and importer, so both use
    /// the same temp folder and installed-program snapshot.
    /// </summary>
    internal class ConvMain
    {
        private AppLister AppLister;
        private MySqlManager MySqlManager;
        private DataExporter DataExporter;
        private DataImporter DataImporter;
        private ConvCommon ConvCommon;

        /// <summary>
        /// Must run before Export or Import; it creates the temp folder that Term deletes.
        /// </summary>
        internal void Init()
        {
            this.ConvCommon = new ConvCommon();
            this.ConvCommon.CreateTempDir();

            this.AppLister = new AppLister();

            this.MySqlManager = new MySqlManager();
            this.MySqlManager.AppLister = this.AppLister;

            this.DataExporter = new DataExporter();
            this.DataExporter.AppLister = this.AppLister;
            this.DataExporter.MySqlManager = this.MySqlManager;
            this.DataExporter.ConvCommon = this.ConvCommon;

            this.DataImporter = new DataImporter();
            this.DataImporter.AppLister = this.AppLister;
            this.DataImporter.MySqlManager = this.MySqlManager;
            this.DataImporter.ConvCommon = this.ConvCommon;
        }

        /// <summary>
        /// Removes the whole temp folder, including dumps and the database backup.
        /// </summary>
        internal void Term()
        {
            this.ConvCommon.DeleteTempDir();
        }

        internal void Export()
        {
            try
            {
                // A false result means the user cancelled, and no message is shown.
                if (this.DataExporter.Export())
                {
                    Utility.Show(this.DataExporter.GetSuccessMessage());
                }
            }
            catch (Exception e)
            {
                Utility.Error(e.Message);
                this.ConvCommon.WriteLog("[Error] Failed to export: " + e.Message);
            }
        }

        internal void Import()
        {
            try
            {
                if (this.DataImporter.Import())
                {
                    Utility.Show(this.DataImporter.GetSuccessMessage());
                }
            }
            catch (Exception e)
            {
                Utility.Error(e.Message);
                this.ConvCommon.WriteLog("[Error] Failed to import: " + e.Message);
            }
        }
    }
}

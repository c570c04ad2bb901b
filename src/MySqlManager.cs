/*
 * Drives the MySQL programs and installers through cmd.exe, with one wrapper per server version:
 * dump and load the schema, upgrade the system tables, install a bundled package and start its
 * service, or stop the service and uninstall it. Each call blocks until cmd exits. Only the
 * exports report success; imports, upgrades, installs and uninstalls ignore the exit code.
 * AppLister must be set before any uninstall, which reads uninstall commands from it.
 */
using System.IO;

namespace ABPMDataConverter
{
    /// <summary>
    /// Runs each MySQL version's own programs through cmd.exe, as root. The password is left to the
    /// MySQL client's option files.
    /// </summary>
    internal class MySqlManager
    {
        /// <summary>
        /// With --databases the dump names the schema, so loading it recreates and selects that
        /// database.
        /// </summary>
        private const string SchemaName = "abpm";

        internal AppLister AppLister { get; set; }

        internal bool ExportDB55(string path)
        {
            return ExportDB("5.5", "--databases " + SchemaName, path);
        }

        internal bool ExportDB56(string path)
        {
            return ExportDB("5.6", "--databases " + SchemaName, path);
        }

        internal bool ExportDB57(string path)
        {
            return ExportDB("5.7", "--databases " + SchemaName, path);
        }

        internal bool ExportDB80(string path)
        {
            return ExportDB("8.0", "--databases " + SchemaName, path);
        }

        /// <summary>
        /// --all-databases dumps every schema on the 8.0 server, not only SchemaName.
        /// </summary>
        internal bool ExportWholeDB80(string path)
        {
            return ExportDB("8.0", "--all-databases", path);
        }

        internal void ImportDB56(string path)
        {
            ImportDB("5.6", path);
        }

        internal void ImportDB57(string path)
        {
            ImportDB("5.7", path);
        }

        internal void ImportDB80(string path)
        {
            ImportDB("8.0", path);
        }

        internal void UpgradeDB56()
        {
            UpgradeDB("5.6");
        }

        internal void UpgradeDB57()
        {
            UpgradeDB("5.7");
        }

        internal void UpgradeDB80()
        {
            UpgradeDB("8.0");
        }

        internal void InstallMySQL56()
        {
            InstallMySQL("mysql-5.6.51-winx64.msi", "MySQL56");
        }

        internal void InstallMySQL57()
        {
            InstallMySQL("mysql-5.7.40-winx64.msi", "MySQL57");
        }

        internal void InstallMySQL80()
        {
            InstallMySQL("mysql-8.0.31-winx64.msi", "MySQL80");
        }

        internal void UninstallMySQL56()
        {
            UninstallMySQL(MySqlVersionTypes.MySQL56, "MySQL56");
        }

        internal void UninstallMySQL57()
        {
            UninstallMySQL(MySqlVersionTypes.MySQL57, "MySQL57");
        }

        /// <summary>
        /// Besides the server, the 8.0 uninstall also removes the product whose uninstall command
        /// AppLister returns for MySQL Community.
        /// </summary>
        internal void UninstallMySQL80()
        {
            UninstallMySQL(MySqlVersionTypes.MySQL80, "MySQL80");
            UninstallProduct(this.AppLister.GetUninstallCommandMySqlCommunity());
        }

        private bool ExportDB(string version, string target, string path)
        {
            return RunMySqlProgram(version, "mysqldump", "-u root " + target + " --result-file=\"" + path + "\"");
        }

        private void ImportDB(string version, string path)
        {
            // The input redirection needs cmd, which feeds the dump file to mysql's standard
            // input.
            RunMySqlProgram(version, "mysql", "-u root < \"" + path + "\"");
        }

        private void UpgradeDB(string version)
        {
            RunMySqlProgram(version, "mysql_upgrade", "-u root");
        }

        private bool RunMySqlProgram(string version, string program, string args)
        {
            // For example, version "5.7" and program "mysqldump" give C:\Program Files\MySQL\MySQL
            // Server 5.7\bin\mysqldump.exe, so each version's own tools run.
            string programPath = "C:\\Program Files\\MySQL\\MySQL Server " + version + "\\bin\\" + program + ".exe";
            return Utility.RunCmd("/c \"" + programPath + "\" " + args);
        }

        private void InstallMySQL(string packageFileName, string serviceName)
        {
            string packagePath = Path.Combine(ConvCommon.BasePath, "Setup", packageFileName);
            // Quiet install with no UI from the Setup folder; the service is started only after
            // msiexec returns.
            Utility.RunCmd("/c msiexec /i \"" + packagePath + "\" /qn");
            Utility.RunCmd("/c net start " + serviceName);
        }

        /// <summary>
        /// Refreshes the installed-program snapshot first, because it predates the install.
        /// </summary>
        private void UninstallMySQL(MySqlVersionTypes version, string serviceName)
        {
            // The service is stopped before its product is removed.
            Utility.RunCmd("/c net stop " + serviceName);
            this.AppLister.Refresh();
            UninstallProduct(this.AppLister.GetUninstallCommandMySqlServer(version));
        }

        private void UninstallProduct(string productCode)
        {
            // An empty string means there is nothing to remove, so msiexec is not run.
            if (productCode != "")
            {
                Utility.RunCmd("/c msiexec /x " + productCode + " /qn");
            }
        }
    }
}

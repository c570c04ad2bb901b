namespace ABPMDataConverter
{
    /// <summary>
    /// One uninstall registry entry; missing values become empty strings.
    /// </summary>
    internal class AppInfo
    {
        internal string Name { get; set; }

        internal string Version { get; set; }

        internal string UninstallString { get; set; }

        public override string ToString()
        {
            return Name + ", " + Version + ", " + UninstallString;
        }
    }
}

namespace Update
{
    internal class InstallerComWrapper
    {
        /// <summary>
        /// Null until TryCreate succeeds; Update and InstallModules silently do nothing while it is
        /// null.
        /// </summary>
        private static InstallerCom.IInstallerCom installerCom;

        /// <summary>
        /// Tries to create the COM object factory. This is the key to determining if we want to use COM or
        /// invoke the installer.
        /// </summary>
        /// <returns>True when an instance of the COM object could be created, otherwise false.</returns>
        internal static bool TryCreate()
        {
            try
            {
                installerCom = new InstallerCom.InstallerComClass();
            }
            catch
            {
                // Any failure to create the COM object, of whatever exception type, means the
                // caller falls back to launching the installer.
                return false;
            }

            return true;
        }

        internal static void Update(InstallerCom.UpdateMode mode)
        {
            if (installerCom == null)
                return;

            installerCom.Update(mode);
        }

        internal static void InstallModules(string modules)
        {
            // Blank or whitespace-only module lists are ignored rather than passed to the COM
            // object.
            if ((installerCom == null) || string.IsNullOrWhiteSpace(modules))
                return;

            installerCom.InstallModules(modules);
        }
    }
}

/*
 * Command-line entry point that either updates the application or installs the module named by the
 * first argument; with no arguments it does nothing.
 */
using System;
using InstallerCom;
using Telranix.SolneVo.PhotoStudio.Core.Services;

class Program
{
    private static void Main(string[] args)
    {
        if (args.Length == 0)
        {
            return;
        }

        bool updateMode = string.Equals(args[0], "--update", StringComparison.InvariantCulture);
        UpdateMode mode = UpdateMode.Any;

        // The second argument is parsed case-insensitively, and only when exactly two arguments
        // are given.
        if (args.Length == 2)
            Enum.TryParse(args[1], true, out mode);

        InstallerService installer = new InstallerService();

        if (updateMode)
        {
            installer.UpdateApplication(mode);
            return;
        }

        // Any first argument other than "--update" is taken as a module to install.
        installer.InstallModules(new string[] { args[0] });
    }
}

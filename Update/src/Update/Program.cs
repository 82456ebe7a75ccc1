/*
 * Routes one command: a case-sensitive "--update" requests an update, any other first argument is
 * a module list; the COM object handles it when creatable, otherwise the installer executable gets
 * the matching switch.
 */
using System;

namespace Update
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
                return;

            bool isUpdateArg = string.Equals(args[0], "--update", StringComparison.InvariantCulture);
            var updateMode = default(InstallerCom.UpdateMode);

            // Without exactly two arguments, or when parsing fails, the mode stays at the enum's
            // default value; parsing ignores case.
            if (args.Length == 2)
                Enum.TryParse(args[1], true, out updateMode);

            if (InstallerComWrapper.TryCreate())
            {
                if (isUpdateArg)
                    InstallerComWrapper.Update(updateMode);
                else
                    InstallerComWrapper.InstallModules(args[0]);
            }
            else
            {
                InstallerService.Start(isUpdateArg ? $"/updateapp={(int)updateMode}" : $"/install-modules={args[0]}");
            }
        }
    }
}

// Stand-in for the installer's COM server "InstallerCom" (the product's installer, a host program
// that is not part of this repository). It lets Update.exe and PhotoStudio's InstallerService run
// and reports on standard output what it was asked to do; it installs nothing.
using System;

namespace InstallerCom
{
    public enum UpdateMode
    {
        Any,
        Restart,
        Resume
    }

    public interface IInstallerCom
    {
        void Update(UpdateMode mode);

        void InstallModules(string modules);
    }

    public class InstallerComClass : IInstallerCom
    {
        public void Update(UpdateMode mode) => Console.WriteLine($"InstallerCom: update {mode}");

        public void InstallModules(string modules) => Console.WriteLine($"InstallerCom: install modules {modules}");
    }
}

/*
 * Starts the product installer to update the application or to install named modules. The
 * constructor tries to create a COM installer object and falls back silently if that fails. Each
 * operation then runs through the COM object when it exists. Otherwise it launches the installer
 * executable elevated, with matching command-line arguments, and does nothing if neither is
 * available.
 */
using System.Diagnostics;
using System.IO;
using Telranix.SolneVo.Constants;
using InstallerCom;

namespace Telranix.SolneVo.PhotoStudio.Core.Services;
public class InstallerService : IInstallerService
{
    private readonly string _InstallerPath;
    private readonly IInstallerCom _pInstallerCom;

    public InstallerService()
    {
        _InstallerPath = Path.Combine(Installer.InstallationFolder, "solneVoPhotoStudio12Installer.exe");
        try
        {
            _pInstallerCom = new InstallerComClass();
        }
        catch 
        { 
        }
    }

    public void UpdateApplication(UpdateMode mode)
    {
        ExecuteInstaller(
            com => com.Update(mode),
            terminal => terminal.Arguments = $"/updateapp={(int)mode}"
        );
    }


    public void InstallModules(params string[] moduleNames)
    {
        // Module names are joined with commas on both paths, so InstallModules("a", "b") passes
        // "a,b" to COM or "/install-modules=a,b" to the executable.
        ExecuteInstaller(
            com => com.InstallModules(string.Join(",", moduleNames)),
            terminal => terminal.Arguments = "/install-modules=" + string.Join(",", moduleNames)
        );
    }


    private void ExecuteInstaller(System.Action<IInstallerCom> comAction, System.Action<ProcessStartInfo> terminalAction)
    {
        // execute by COM component
        if (_pInstallerCom != null)
        {
            comAction(_pInstallerCom);
        }
        // execute by exe file
        else if (File.Exists(_InstallerPath))
        {
            var processInfo = new ProcessStartInfo(_InstallerPath)
            {
                UseShellExecute = true,
                Verb = "runas"
            };

            terminalAction(processInfo);

            Process.Start(processInfo);
        }
    }
}

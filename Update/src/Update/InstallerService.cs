/*
 * Starts the installer executable from a fixed folder under the common application data directory,
 * passing the given string as a single argument (null becomes empty), and silently does nothing
 * when the executable is absent.
 */
using System.Diagnostics;
using System.IO;

namespace Update
{
    internal static class InstallerService
    {
        private const string InstallerFolder = @"solneVo Photo Studio 12\Installation";
        private const string InstallerName = "solneVoPhotoStudio12Installer.exe";

        internal static void Start(string @params)
        {
            string installerPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),InstallerFolder, InstallerName);
            if (!File.Exists(installerPath))
                return;

            var startInfo = new ProcessStartInfo(installerPath);
            startInfo.ArgumentList.Add(@params ?? string.Empty);
            Process.Start(startInfo);
        }
    }
}

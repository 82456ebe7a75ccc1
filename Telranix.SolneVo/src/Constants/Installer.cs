using System;
using System.IO;

namespace Telranix.SolneVo.Constants;

/// <summary>
/// Where the installer keeps its files: %ProgramData%\solneVo Photo Studio 12\Installation, which
/// holds the installer (solneVoPhotoStudio12Installer.exe, also started from there by Update.exe)
/// and its app-config.json and installer-config.json.
/// </summary>
public static class Installer
{
    public static string InstallationFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"solneVo Photo Studio 12\Installation");
}

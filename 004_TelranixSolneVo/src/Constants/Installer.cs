using System;

namespace Telranix.SolneVo.Constants;

/// <summary>
/// Where the application is installed: the folder of the running program, which also holds
/// app-config.json, installer-config.json and the installer.
/// </summary>
public static class Installer
{
    public static string InstallationFolder => AppContext.BaseDirectory;
}

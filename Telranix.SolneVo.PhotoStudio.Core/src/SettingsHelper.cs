/*
 * Migrates user settings to a new application version, then deletes per-user config directories
 * named for older versions. A boolean flag property on the main settings gates all of the work.
 * When it is set, the other settings are upgraded first, then the main settings, and then the flag
 * is cleared and saved. The location of the roaming-and-local user config file gives both the
 * version directory and its parent. The sibling directories under that parent are the ones scanned
 * for cleanup.
 */
using System.Configuration;
using System.IO;

namespace Telranix.SolneVo.PhotoStudio.Core;

public static class SettingsHelper
{
    /// <summary>
    /// This method upgrades all settings (and respective version directories) when a new Application version is run
    /// </summary>
    public static void UpgradeSettings(ApplicationSettingsBase mainSettings, ApplicationSettingsBase[] otherSettings, System.Version currentVersion, string upgradePropertyName = "UpgradeRequired")
    {
        var executablePath = Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath);
        var baseConfigPath = Directory.GetParent(executablePath).FullName;

        // The property must exist and hold a bool, or this line throws. Because the flag is saved
        // as false below, the upgrade and the cleanup run once per new version.
        if ((bool)mainSettings[upgradePropertyName])
        {
            if (otherSettings != null)
            {
                // Upgrade other settings targeted only at given modules
                foreach (var other in otherSettings)
                {
                    // These upgrades are not guarded, so an exception here propagates and skips
                    // the main upgrade, the flag reset and the cleanup.
                    other.Upgrade();
                }
            }
            try
            {
                mainSettings.Upgrade();
            }
            catch
            {
                // ignored
            }
            try
            {
                // If this save fails, the flag stays true on disk and the whole upgrade runs again
                // on the next launch.
                mainSettings[upgradePropertyName] = false;
                mainSettings.Save();
            }
            catch
            {
                // ignored
            }

            // Remove older configuration directories ignoring exceptions
            if (Directory.Exists(baseConfigPath))
            {
                foreach (var folder in Directory.GetDirectories(baseConfigPath))
                {
                    var folderName = Path.GetFileName(folder);
                    if (folderName != executablePath)
                    {
                        if (System.Version.TryParse(folderName, out var version))
                        {
                            if (version < currentVersion)
                            {
                                try
                                {
                                    Directory.Delete(folder, true);
                                }
                                catch
                                {
                                    // ignored
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

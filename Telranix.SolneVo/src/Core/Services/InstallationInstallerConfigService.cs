/*
 * Reads installer-config.json through the ConfigService base and exposes the installation ID,
 * installation date and whole days since installation. Values are cached once non-null, so a
 * missing file or value yields null and is looked up again on the next access.
 */
using System;

namespace Telranix.SolneVo.Core.Services;

public class InstallationInstallerConfigService : ConfigService<InstallerConfig>, IInstallationInstallerConfigService
{
    #region fields

    private InstallerConfig? _config;
    private Guid? _installationId;
    private DateTime? _installationDate;

    #endregion fields

    public InstallationInstallerConfigService() : base("installer-config.json")
    {
    }

    private InstallerConfig? GetInstallerConfig()
    {
        return _config ??= GetConfig();
    }
    
    #region IInstallationInstallerConfigService Members

    public Guid? InstallationId => _installationId ??= GetInstallerConfig()?.InstallationId;
    public DateTime? InstallationDate => _installationDate ??= GetInstallerConfig()?.InstallationDate;

    /// <summary>
    /// The difference is truncated toward zero, so 36 hours gives 1, and it is measured against
    /// local time.
    /// </summary>
    public int? DaysSinceInstallation => InstallationDate.HasValue
        ? (int)(DateTime.Now - InstallationDate.Value).TotalDays
        : null;

    #endregion IInstallationInstallerConfigService Members
}

using System.ComponentModel;
namespace Telranix.SolneVo.Core.Services
{
    /// <summary>
    /// Read from the registry value "Development mode": 0 production, 1 development, 2 the staging
    /// servers. DeveloppementMode is the name 013 reads the development value under.
    /// </summary>
    public enum ApplicationMode
    {
        Production,
        Development,
        Stage,
        DeveloppementMode = Development
    }
    /// <summary>
    /// Each value is nullable, so it can be absent.
    /// </summary>
    public interface IInstallationInstallerConfigService
    {
        System.Guid? InstallationId { get; }
        System.DateTime? InstallationDate { get; }
        int? DaysSinceInstallation { get; }
    }
    public enum ActivationType
    {
        Account,
        License
    }
    /// <summary>
    /// Retail and activation mode, plus flags that turn each prompt or feature on or off.
    /// </summary>
    public interface IInstallationAppConfigService
    {
        RetailType RetailType { get; }
        ActivationType ActivationType { get; }
        bool CreateAccountPopupOnFirstLaunch { get; }
        bool ExitPopup { get; }
        bool MiniMessage { get; }
        bool WatermarksForUnauthorizedUsers { get; }
        bool EmailCollector { get; }
        bool HideAccountIcon { get; }
        bool ActivatePopup { get; }
    }
}

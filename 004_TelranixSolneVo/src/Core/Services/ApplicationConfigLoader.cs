using System.ComponentModel;
namespace Telranix.SolneVo.Core.Services
{
    public enum ApplicationMode
    {
        Production,
        Development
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

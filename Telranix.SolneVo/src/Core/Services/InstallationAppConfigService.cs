/*
 * Exposes installation settings read from app-config.json. Each getter walks applicationSettings,
 * then immutable, then its BuildConfiguration, and caches each level in a field. A null at any
 * level falls back to a fixed default. A null result from reading is not cached, so the file is
 * read again on the next access.
 */
namespace Telranix.SolneVo.Core.Services;

public class InstallationAppConfigService : ConfigService<AppConfig>, IInstallationAppConfigService
{
	public InstallationAppConfigService() : base("app-config.json") { }

	private ApplicationSettings _appConfig;
	private Immutable _immutable;
	private BuildConfiguration _buildConfiguration;

	private ApplicationSettings GetAppConfig()
	{
		// When the file yields no applicationSettings, the field stays null and the next call
		// reads the file again.
		return _appConfig ??= ReadApplicationSettings();
	}

	private Immutable GetImmutable()
	{
		return _immutable ??= GetAppConfig()?.Immutable;
	}

	private BuildConfiguration GetBuildConfiguration()
	{
		return _buildConfiguration ??= GetImmutable()?.BuildConfiguration;
	}

	/// <summary>
	/// Nullable backing fields let a false or default result be cached as well. Once set, later
	/// edits to the file are not seen by this instance.
	/// </summary>
	public RetailType RetailType => _retailType ??= GetImmutable()?.RetailType ?? RetailType.Unspecified;
	/// <summary>
	/// Falls back to Account when the build configuration or its value is absent.
	/// </summary>
	public ActivationType ActivationType => _activationType ??= GetBuildConfiguration()?.ActivationType ?? ActivationType.Account;
	public bool CreateAccountPopupOnFirstLaunch => _createAccountPopupOnFirstLaunch ??= GetBuildConfiguration()?.CreateAccountPopupOnFirstLaunch ?? false;
	public bool ExitPopup => _exitPopup ??= GetBuildConfiguration()?.ExitPopup ?? false;
	public bool MiniMessage => _miniMessage ??= GetBuildConfiguration()?.MiniMessage ?? false;
	public bool WatermarksForUnauthorizedUsers => _watermarksForUnauthorizedUsers ??= GetBuildConfiguration()?.WatermarksForUnauthorizedUsers ?? false;
	public bool EmailCollector => _emailCollector ??= GetBuildConfiguration()?.EmailCollector ?? false;
	public bool HideAccountIcon => _hideAccountIcon ??= GetBuildConfiguration()?.HideAccountIcon ?? false;
	/// <summary>
	/// Unlike the other flags, this one defaults to true when the setting is missing.
	/// </summary>
	public bool ActivatePopup => _activatePopup ??= GetBuildConfiguration()?.ActivatePopup ?? true;

	private ApplicationSettings ReadApplicationSettings()
	{
		return GetConfig()?.ApplicationSettings;
	}

	#region Specific fields needed for caching
	private RetailType? _retailType;
	private ActivationType? _activationType;
	private bool? _createAccountPopupOnFirstLaunch;
	private bool? _exitPopup;
	private bool? _miniMessage;
	private bool? _watermarksForUnauthorizedUsers;
	private bool? _emailCollector;
	private bool? _hideAccountIcon;
	private bool? _activatePopup;
	#endregion

}

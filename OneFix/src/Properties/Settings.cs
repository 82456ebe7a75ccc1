using System.Configuration;

namespace OneFix.Properties
{
	/// <summary>
	/// User and application settings OneFix reads at start (App.Main) and in its dialogs, with the
	/// defaults a fresh install starts from.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>
		/// True until the settings of an earlier version have been migrated (App.Main calls
		/// Upgrade once, then clears it).
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("True")]
		public bool UpgradeRequired
		{
			get { return (bool)this["UpgradeRequired"]; }
			set { this["UpgradeRequired"] = value; }
		}

		/// <summary>
		/// Culture name of the user interface; empty keeps the system culture.
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string Language
		{
			get { return (string)this["Language"]; }
			set { this["Language"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("True")]
		public bool IsDpiAware
		{
			get { return (bool)this["IsDpiAware"]; }
			set { this["IsDpiAware"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("True")]
		public bool UseRichTooltips
		{
			get { return (bool)this["UseRichTooltips"]; }
			set { this["UseRichTooltips"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool IsProblemReportsEnabled
		{
			get { return (bool)this["IsProblemReportsEnabled"]; }
			set { this["IsProblemReportsEnabled"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool UseSensitivityLogging
		{
			get { return (bool)this["UseSensitivityLogging"]; }
			set { this["UseSensitivityLogging"] = value; }
		}

		[ApplicationScopedSetting]
		[DefaultSettingValue("OneFix")]
		public string AppName
		{
			get { return (string)this["AppName"]; }
		}

		/// <summary>
		/// Registry key (under HKEY_CURRENT_USER) holding the installer's values: base language and
		/// the peer-verification switch.
		/// </summary>
		[ApplicationScopedSetting]
		[DefaultSettingValue(@"Software\SolneVo\OneFix")]
		public string RegKey
		{
			get { return (string)this["RegKey"]; }
		}

		[ApplicationScopedSetting]
		[DefaultSettingValue("1.0.0.0")]
		public string Version
		{
			get { return (string)this["Version"]; }
		}
	}
}

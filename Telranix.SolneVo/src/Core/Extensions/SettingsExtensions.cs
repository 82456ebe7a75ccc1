/*
 * Reads and writes single application settings by key. Before any access, an unknown key is
 * registered at runtime as a user-scoped property backed by the local file provider, so keys not
 * declared in advance can still be read and saved.
 */
using System.Configuration;

namespace Telranix.SolneVo.Core.Extensions;

public static class SettingsExtensions
{
	public static string GetString(this SettingsBase settings, string key)
	{
		EnsureProperty<string>(settings, key);
		return settings[key] as string;
	}

	public static bool? GetBool(this SettingsBase settings, string key)
	{
		EnsureProperty<bool>(settings, key);
		// Returns null when the stored value is not a bool.
		return settings[key] as bool?;
	}

	public static void Save(this SettingsBase settings, string key, string value)
	{
		EnsureProperty<string>(settings, key);
		settings[key] = value;
		// Persists every setting in the collection immediately, not only this key.
		settings.Save();
	}

	public static void Save(this SettingsBase settings, string key, bool value)
	{
		EnsureProperty<bool>(settings, key);
		settings[key] = value;
		settings.Save();
	}

	private static void EnsureProperty<T>(this SettingsBase settings, string key)
	{
		// An existing property is kept as it is, even if its type differs from T.
		if (settings.Properties[key] != null)
		{
			return;
		}
		SettingsProperty settingsProperty = new SettingsProperty(key)
		{
			Provider = settings.Providers["LocalFileSettingsProvider"]
		};
		settingsProperty.Attributes.Add(typeof(UserScopedSettingAttribute), new UserScopedSettingAttribute());
		settingsProperty.PropertyType = typeof(T);
		SettingsProperty property = settingsProperty;
		settings.Properties.Add(property);
	}
}

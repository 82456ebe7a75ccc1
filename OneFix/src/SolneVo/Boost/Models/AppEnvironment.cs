using System;
using Microsoft.Win32;

namespace SolneVo.Boost.Models
{
	/// <summary>
	/// Values the installer leaves in the program's registry key (HKEY_CURRENT_USER, then
	/// HKEY_LOCAL_MACHINE).
	/// </summary>
	public static class AppEnvironment
	{
		/// <summary>
		/// True when the key holds a non-zero "VerifyPeer" value.
		/// </summary>
		public static bool GetVerifyPeer(string regKey)
		{
			object value = ReadValue(regKey, "VerifyPeer");
			if (value == null)
				return false;
			try
			{
				return Convert.ToInt32(value) != 0;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		/// <summary>
		/// The culture name chosen at install ("Language"); null when there is none.
		/// </summary>
		public static string GetRegistryBaseLanguage(string regKey)
		{
			string value = ReadValue(regKey, "Language") as string;
			return string.IsNullOrEmpty(value) ? null : value;
		}

		private static object ReadValue(string regKey, string name)
		{
			if (string.IsNullOrEmpty(regKey) || !OperatingSystem.IsWindows())
				return null;

			foreach (RegistryKey root in new[] { Registry.CurrentUser, Registry.LocalMachine })
			{
				using (RegistryKey key = root.OpenSubKey(regKey))
				{
					object value = key?.GetValue(name);
					if (value != null)
						return value;
				}
			}
			return null;
		}
	}
}

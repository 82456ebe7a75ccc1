using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace SolneVo.Boost.Helpers
{
	/// <summary>
	/// Requirements the program places on the system components it hosts.
	/// </summary>
	public static class VersionRequirement
	{
		private const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

		/// <summary>
		/// Asks the embedded web browser (the script host of the program's web pages) to run in the
		/// mode of the given version rather than the legacy one, by the per-user browser emulation
		/// value of this executable (major version * 1000).
		/// </summary>
		public static void InstallScriptHost(Version version)
		{
			try
			{
				string exeName = Path.GetFileName(Process.GetCurrentProcess().MainModule?.FileName ?? string.Empty);
				if (string.IsNullOrEmpty(exeName))
					return;

				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
				{
					key?.SetValue(exeName, version.Major * 1000, RegistryValueKind.DWord);
				}
			}
			catch (Exception)
			{
				// Without the value the browser keeps its default mode.
			}
		}
	}
}

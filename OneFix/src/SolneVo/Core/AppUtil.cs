using System;
using System.Diagnostics;
using System.IO;
using OneFix.Properties;

namespace SolneVo.Core
{
	/// <summary>
	/// Folders and shell calls of the program.
	/// </summary>
	public static class AppUtil
	{
		/// <summary>
		/// The program's configuration folder for this version:
		/// %LOCALAPPDATA%\SolneVo\&lt;AppName&gt;\&lt;Version&gt;. Each version has its own folder beside
		/// the others, which App.Main prunes after an update.
		/// </summary>
		public static string ConfigDirectory
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					"SolneVo", Settings.Default.AppName, Settings.Default.Version);
			}
		}

		/// <summary>
		/// The folder holding path (a trailing separator is ignored); null for a root.
		/// </summary>
		public static string GetParentDirectory(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			return Path.GetDirectoryName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
		}

		/// <summary>
		/// Opens url in the default browser.
		/// </summary>
		public static void OpenUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
				return;
			Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
		}
	}
}

using System;
using System.IO;

namespace SolneVo.Core
{
	/// <summary>
	/// Writes the start and stop of each session, with optional details, to SensitivityLog.txt in
	/// the configuration folder (when the UseSensitivityLogging setting is on).
	/// </summary>
	public static class SensitivityLogger
	{
		private static readonly object s_lock = new object();

		public static string LogPath
		{
			get { return Path.Combine(AppUtil.ConfigDirectory, "SensitivityLog.txt"); }
		}

		public static void LogApplicationStart(object details)
		{
			Log("ApplicationStart", details);
		}

		public static void LogApplicationStop(object details)
		{
			Log("ApplicationStop", details);
		}

		private static void Log(string entry, object details)
		{
			try
			{
				lock (s_lock)
				{
					Directory.CreateDirectory(AppUtil.ConfigDirectory);
					File.AppendAllText(LogPath, string.Format("{0:o}\t{1}\t{2}{3}", DateTime.Now, entry, details, Environment.NewLine));
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}
	}
}

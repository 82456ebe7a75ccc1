using System;
using System.IO;
using SolneVo.Core;

namespace SolneVo.Boost
{
	/// <summary>
	/// Prepares the program's own state before the shell is created: the configuration folder,
	/// the session marker App.OnExit removes, and the start entry of the sensitivity log.
	/// </summary>
	public class Bootstrap
	{
		public const string SessionMarkerName = "~sesion";

		/// <summary>
		/// True when the marker of an earlier session was still there, i.e. that session did not
		/// end through App.OnExit.
		/// </summary>
		public bool PreviousSessionEndedAbnormally { get; private set; }

		public void Init()
		{
			Directory.CreateDirectory(AppUtil.ConfigDirectory);

			string marker = Path.Combine(AppUtil.ConfigDirectory, SessionMarkerName);
			PreviousSessionEndedAbnormally = File.Exists(marker);
			File.WriteAllText(marker, DateTime.Now.ToString("o"));

			if (global::OneFix.Properties.Settings.Default.UseSensitivityLogging)
			{
				SensitivityLogger.LogApplicationStart(null);
			}
		}
	}
}

using System;
using System.IO;
using System.Text;
using SolneVo.Core;

namespace SolneVo.Boost.Helpers
{
	/// <summary>
	/// Writes crash and problem reports to the "CrashReports" folder of the configuration
	/// directory, one text file per report; the report options decide whether callers write them.
	/// </summary>
	public static class CrashReportHelper
	{
		public static string ReportDirectory
		{
			get { return Path.Combine(AppUtil.ConfigDirectory, "CrashReports"); }
		}

		public static void InsertCrashReport(string title, Exception exception)
		{
			InsertCrashReport(title, exception, false, null);
		}

		/// <summary>
		/// isDebug marks a report of a detected problem rather than an exception that stopped the
		/// program; details is added below the exception.
		/// </summary>
		public static void InsertCrashReport(string title, Exception exception, bool isDebug, string details)
		{
			try
			{
				Directory.CreateDirectory(ReportDirectory);

				var text = new StringBuilder();
				text.AppendLine(title);
				text.AppendLine(DateTime.Now.ToString("o"));
				text.AppendLine(isDebug ? "Debug" : "Crash");
				if (exception != null)
					text.AppendLine(exception.ToString());
				if (!string.IsNullOrEmpty(details))
					text.AppendLine(details);

				string fileName = string.Format("{0:yyyyMMdd-HHmmss-fff}-{1}.txt", DateTime.Now, Guid.NewGuid().ToString("N").Substring(0, 8));
				File.WriteAllText(Path.Combine(ReportDirectory, fileName), text.ToString());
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

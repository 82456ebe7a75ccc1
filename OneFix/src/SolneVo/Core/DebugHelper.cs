using System.Diagnostics;

namespace SolneVo.Core
{
	/// <summary>
	/// Diagnostic messages of the program, written to the attached trace listeners.
	/// </summary>
	public static class DebugHelper
	{
		public static void LogInfo(string message)
		{
			Trace.WriteLine(message, "Info");
		}
	}
}

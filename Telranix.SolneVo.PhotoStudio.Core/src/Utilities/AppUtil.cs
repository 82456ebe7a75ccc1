/*
 * Reports whether at least one process with the given executable name is currently running.
 */
using System.Diagnostics;

namespace Telranix.SolneVo.PhotoStudio.Core.Utilities
{
	public static class AppUtil
	{
		public static bool IsAppRunning()
		{
			return Process.GetProcessesByName("PhotoStudioIPS12").Length != 0;
		}
	}
}

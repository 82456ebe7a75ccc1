using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SolneVo.Boost.Helpers
{
	/// <summary>
	/// Tells whether the program runs packaged (Desktop Bridge / Store) or as a plain desktop
	/// program, through the process's package identity.
	/// </summary>
	public static class DesktopBridgeHelpers
	{
		private const long APPMODEL_ERROR_NO_PACKAGE = 15700L;

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

		private static bool? s_isRunningAsUwp;

		public static bool IsRunningAsUwp
		{
			get
			{
				if (s_isRunningAsUwp == null)
				{
					// Windows 7 and older have no package identity at all.
					if (!OperatingSystem.IsWindowsVersionAtLeast(6, 2))
					{
						s_isRunningAsUwp = false;
					}
					else
					{
						int length = 0;
						var sb = new StringBuilder(0);
						GetCurrentPackageFullName(ref length, sb);
						sb = new StringBuilder(length);
						int result = GetCurrentPackageFullName(ref length, sb);
						s_isRunningAsUwp = result != APPMODEL_ERROR_NO_PACKAGE;
					}
				}
				return s_isRunningAsUwp.Value;
			}
		}
	}
}

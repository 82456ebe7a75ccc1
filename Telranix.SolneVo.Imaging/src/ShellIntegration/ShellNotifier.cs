/*
 * Calls shell32's SHChangeNotify with fixed event and flag values and no items, sending the shell
 * a change notification.
 */
using System;
using System.Runtime.InteropServices;

namespace ShellIntegration
{
	internal class ShellNotifier
	{
		[DllImport("shell32.dll", EntryPoint = "SHChangeNotify")]
		private static extern void SHChangeNotify(uint eventId, uint flags, IntPtr item1, IntPtr item2);

		public static void NotifyAssociationChanged()
		{
			ShellNotifier.SHChangeNotify(134217728U, 8192U, IntPtr.Zero, IntPtr.Zero);
		}
	}
}

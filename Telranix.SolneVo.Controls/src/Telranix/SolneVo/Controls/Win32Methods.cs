using System;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Controls
{
    internal enum WindowMessage : uint
    {
        WM_SYSCOMMAND = 0x0112,
        WM_NCLBUTTONDOWN = 0x00A1,
    }

    internal enum SystemMetric
    {
        SM_MENUDROPALIGNMENT = 40,
    }

    /// <summary>
    /// user32 functions used for the custom window title bar.
    /// </summary>
    internal static class Win32Methods
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        public static extern uint TrackPopupMenuEx(IntPtr hmenu, uint fuFlags, int x, int y, IntPtr hwnd, IntPtr lptpm);

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric nIndex);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ReleaseCapture();
    }
}

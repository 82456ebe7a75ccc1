/*
 * Reads the pointer position through the Win32 GetCursorPos call and hands it back as a
 * System.Drawing.Point in screen coordinates.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.PhotoStudio.Controls.Helpers
{
    /// <summary>
    /// Pointer position in physical screen pixels, as ScreenPixelColorTracker reads pixels.
    /// </summary>
    public static class MouseHelper
    {
        /// <summary>
        /// Sequential layout keeps the two 32-bit ints in the X-then-Y order that the Win32 POINT
        /// structure uses.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out POINT lpPoint);

        public static Point GetMouseScreenPoistion()
        {
            GetCursorPos(out POINT point);
            return new Point(point.X, point.Y);
        }
    }
}

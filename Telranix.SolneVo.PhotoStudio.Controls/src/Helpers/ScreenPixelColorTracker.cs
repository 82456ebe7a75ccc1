/*
 * Reads the color of one screen pixel through GDI and returns it as a WPF color. A display device
 * context is created on the first lookup, reused for later ones, and released by Dispose. The last
 * raw pixel value and its converted color are cached, so a repeated value skips conversion.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace Telranix.SolneVo.PhotoStudio.Controls.Helpers
{
    public sealed class ScreenPixelColorTracker : IDisposable
    {
        /// <summary>
        /// Null until the first lookup; Dispose sets it back to null, so a later lookup creates a
        /// fresh context.
        /// </summary>
        private IntPtr? screenDeviceContext;

        /// <summary>
        /// Starts at 0, which matches the black cached below, so a first black pixel returns the
        /// initial color unchanged.
        /// </summary>
        private int lastDetectedColor;

        private Color lastDetectedMediaColor = Color.FromRgb(0, 0, 0);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateDC(string lpszDriver, string? lpszDevice, string? lpszOutput, IntPtr lpInitData);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern int GetPixel(IntPtr hdc, int nXPos, int nYPos);

        public Color GetPixelColorUnderMousePosition(Point mousePosition)
        {
            IntPtr valueOrDefault = screenDeviceContext.GetValueOrDefault();
            if (!screenDeviceContext.HasValue)
            {
                valueOrDefault = CreateDC("Display", null, null, IntPtr.Zero);
                screenDeviceContext = valueOrDefault;
            }

            int pixel = GetPixel(valueOrDefault, mousePosition.X, mousePosition.Y);
            if (lastDetectedColor != pixel)
            {
                lastDetectedColor = pixel;
                // GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red is the low byte:
                // 0x0000FF80 gives R=0x80, G=0xFF, B=0.
                Color color = (lastDetectedMediaColor = Color.FromRgb((byte)(pixel & 0xFF), (byte)((pixel & 0xFF00) >> 8), (byte)((pixel & 0xFF0000) >> 16)));
            }

            return lastDetectedMediaColor;
        }

        public void Dispose()
        {
            if (screenDeviceContext.HasValue)
            {
                DeleteDC(screenDeviceContext.Value);
                screenDeviceContext = null;
            }
        }
    }
}

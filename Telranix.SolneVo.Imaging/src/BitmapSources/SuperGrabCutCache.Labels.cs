using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public partial class SuperGrabCutCache
    {
        /// <summary>
        /// Replaces every byte of the size.Width x size.Height mask in place by its entry in table
        /// (one of the 256-entry label tables built by the static constructor).
        /// </summary>
        private unsafe void ComputeMaskLastStep(IntPtr buffer, int stride, Int32Size size, byte[] table)
        {
            for (int y = 0; y < size.Height; y++)
            {
                byte* p = (byte*)(buffer + y * stride);
                for (int x = 0; x < size.Width; x++)
                {
                    p[x] = table[p[x]];
                }
            }
        }
    }
}

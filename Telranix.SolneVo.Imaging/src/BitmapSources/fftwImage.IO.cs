using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public partial class fftwImage
    {
        #region M:Write(IntPtr,Int32)

        /// <summary>
        /// Reads Width floats from each row of a Gray32Float buffer with the given stride.
        /// </summary>
        public unsafe void Write(IntPtr buffer, int stride)
        {
            float* pTo = this.Buffer;

            for (int y = 0; y < Height; y++)
            {
                float* pFrom = (float*)(buffer + y * stride);

                for (int x = 0; x < Width; x++)
                    *pTo++ = *pFrom++;
            }
        }

        #endregion

        #region M:Copy(IntPtr,Int32)

        /// <summary>
        /// Writes the packed rows out to a Gray32Float buffer with the given stride.
        /// </summary>
        public unsafe void Copy(IntPtr buffer, int stride)
        {
            float* pFrom = this.Buffer;

            for (int y = 0; y < Height; y++)
            {
                float* pTo = (float*)(buffer + y * stride);

                for (int x = 0; x < Width; x++)
                    *pTo++ = *pFrom++;
            }
        }

        #endregion

        #region M:WriteAndPadSpatialShift

        /// <summary>
        /// Fills the image with padValue, then writes the Gray32Float source moved by (shiftX,
        /// shiftY). Pixels moved past an edge wrap around to the other side, as the FFT sees the
        /// image as periodic; a kernel shifted by minus half its size gets its centre on (0, 0).
        /// </summary>
        public unsafe void WriteAndPadSpatialShift(BitmapSource src, int shiftX, int shiftY, float padValue)
        {
            Clear(padValue);

            int width = src.PixelWidth;
            int height = src.PixelHeight;
            float[] pixels = new float[width * height];
            src.CopyPixels(new Int32Rect(0, 0, width, height), pixels, width * 4, 0);

            float* pTo = this.Buffer;

            for (int y = 0; y < height; y++)
            {
                int ty = ((y + shiftY) % Height + Height) % Height;

                for (int x = 0; x < width; x++)
                {
                    int tx = ((x + shiftX) % Width + Width) % Width;
                    pTo[ty * Width + tx] = pixels[y * width + x];
                }
            }
        }

        #endregion
    }
}

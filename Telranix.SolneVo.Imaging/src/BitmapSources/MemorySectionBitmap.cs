/*
 * Buffered bitmap whose pixel memory comes from a MemorySectionBuffer; Section exposes that
 * buffer's section handle.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class MemorySectionBitmap : BufferedBitmap
    {
        protected MemorySectionBitmap()
        {
        }

        /// <summary>
        /// The defaults give 16-byte alignment and no padding of width or height.
        /// </summary>
        public MemorySectionBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int alignment = 16, int widthAlignment = 1, int heightAlignment = 1)
            : base(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, alignment, widthAlignment, heightAlignment)
        {
        }

        protected override IBitmapBuffer Allocate(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment)
        {
            // Only row alignment reaches the buffer; widthAlignment and heightAlignment are not
            // passed on.
            return new MemorySectionBuffer(pixelWidth, pixelHeight, bytesPerPixel, alignment);
        }

        /// <summary>
        /// The cast relies on Allocate having created the buffer, so _buffer is a
        /// MemorySectionBuffer.
        /// </summary>
        public System.IntPtr Section => ((MemorySectionBuffer)_buffer).Section;

        public new MemorySectionBitmap Clone()
        {
            return (MemorySectionBitmap)base.Clone();
        }

        // Clone the source's current value.
        public new MemorySectionBitmap CloneCurrentValue()
        {
            return (MemorySectionBitmap)base.CloneCurrentValue();
        }
    }
}

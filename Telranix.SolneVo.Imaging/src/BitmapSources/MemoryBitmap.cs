/*
 * Buffered bitmap backed by aligned memory; its constructors either allocate an empty buffer or
 * copy a source, optionally padding width and height up to whole tiles and keeping border pixels
 * around the image. One constructor lays the buffer out itself from tile, border and alignment,
 * while the others pass those values to the base class, and Allocate supplies an
 * AlignedMemoryBuffer. Every constructor takes a sequential id from a static total and raises a
 * static live count that the finalizer lowers.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class MemoryBitmap : BufferedBitmap
    {
        /// <summary>
        /// Live instances: raised by each constructor, lowered by the finalizer.
        /// </summary>
        private static int _memoryBitmapCount;
        /// <summary>
        /// Ids are pre-incremented from this total, so the first bitmap gets 1.
        /// </summary>
        private static int _memoryBitmapTotalCount;
        private int _memoryBitmapId;

        private int _entireImageSize;
        private int _startOffset;

        private Int32Size _tile;
        private Int32Size _border;

        protected MemoryBitmap()
        {
            _memoryBitmapId = ++_memoryBitmapTotalCount;
            _memoryBitmapCount++;
        }

        public MemoryBitmap(int pixelWidth, int pixelHeight, PixelFormat pixelFormat, int alignment, Int32Size tile, Int32Size border)
        {
            _memoryBitmapCount++;

            _memoryBitmapId = ++_memoryBitmapTotalCount;

            // Tile width and height must be non-zero, because they are divisors in the size
            // arithmetic below.
            Tile = tile;

            Border = border;

            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _dpiX = 96;
            _dpiY = 96;
            _pixelFormat = pixelFormat;
            _palette = null;
            _metadata = null;
            // Bits round up to whole bytes: 24 bpp gives 3, 1 bpp gives 1.
            _bytesPerPixel = (_pixelFormat.BitsPerPixel + 7) / 8;

            // Left border bytes rounded up to the alignment: a 2-pixel border at 4 bytes per pixel
            // with alignment 64 gives 64.
            var borderSize = (Border.Width * _bytesPerPixel + alignment - 1) / alignment * alignment;
            // Row stride: the width rounded up to whole tiles plus the border, in bytes and
            // aligned, plus the left border block. With width 100, tile 16, border 2, 4 bytes and
            // alignment 64: 112+2=114 pixels, 456 bytes, aligned to 512, plus 64 gives 576.
            var widthAlignedBufferSize = ((((pixelWidth + Tile.Width - 1) / Tile.Width * Tile.Width) + Border.Width) * _bytesPerPixel + alignment - 1) / alignment * alignment + borderSize;
            // Rows: the height rounded up to whole tiles plus a border above and below; height
            // 100, tile 16 and border 2 give 112+4=116.
            var heightAlignedBufferSize = (pixelHeight + Tile.Height - 1) / Tile.Height * Tile.Height + (Border.Height * 2);
            var bufferSize = widthAlignedBufferSize * heightAlignedBufferSize;
            // Offset of the first image pixel, past the top border rows and the left border block:
            // 2*576+64=1216 in the example above.
            _startOffset = Border.Height * widthAlignedBufferSize + borderSize;

            // The total size and the row stride go to the buffer.
            _buffer = new AlignedMemoryBuffer(bufferSize, widthAlignedBufferSize, alignment);
        }

        public MemoryBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int alignment = 64)
            : base(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, alignment)
        {
            _memoryBitmapCount++;

            _memoryBitmapId = ++_memoryBitmapTotalCount;
        }

        /// <summary>
        /// An empty bitmap whose buffer width and height are rounded up to whole tiles.
        /// </summary>
        public MemoryBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int alignment, Int32Size tile)
            : base(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, alignment, tile.Width, tile.Height)
        {
            _memoryBitmapCount++;

            _memoryBitmapId = ++_memoryBitmapTotalCount;

            Tile = tile;
        }

        public MemoryBitmap(BitmapSource source, Int32Rect sourceRect, int alignment) : base(source, sourceRect, alignment)

        {
            _memoryBitmapCount++;

            _memoryBitmapId = ++_memoryBitmapTotalCount;
        }

        public MemoryBitmap(BitmapSource source, int alignment = 64) : base(source, Int32Rect.Empty, alignment)
        {
            _memoryBitmapCount++;

            _memoryBitmapId = ++_memoryBitmapTotalCount;
        }

        /// <summary>
        /// Copies the whole source; the buffer width and height are rounded up to whole tiles.
        /// </summary>
        public MemoryBitmap(BitmapSource source, int alignment, Int32Size tile) : this(source, Int32Rect.Empty, alignment, tile, default(Int32Size))
        {
        }

        /// <summary>
        /// Copies sourceRect (Empty for the whole source); the buffer width and height are rounded
        /// up to whole tiles.
        /// </summary>
        public MemoryBitmap(BitmapSource source, Int32Rect sourceRect, int alignment, Int32Size tile, Int32Size border) : base(source, sourceRect, alignment, tile.Width, tile.Height)
        {
            _memoryBitmapCount++;

            _memoryBitmapId = ++_memoryBitmapTotalCount;

            Tile = tile;

            Border = border;
        }

        ~MemoryBitmap()
        {
            _memoryBitmapCount--;
        }

        // Clone the source's current value.
        public new MemoryBitmap CloneCurrentValue()
        {
            return (MemoryBitmap)base.CloneCurrentValue();
        }

        public Int32Size Tile
        {
            get => _tile;
            set => _tile = value;
        }

        public Int32Size Border
        {
            get => _border;
            set => _border = value;
        }

        protected override IBitmapBuffer Allocate(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment)
        {
            return new AlignedMemoryBuffer(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment);
        }

        public new MemoryBitmap Clone()
        {
            return (MemoryBitmap)base.Clone();
        }
    }
}

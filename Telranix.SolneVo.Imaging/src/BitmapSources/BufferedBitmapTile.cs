/*
 * Holds one tile of a larger image in a BufferedBitmap that is created on Load and dropped on
 * Unload. The store spans SourceRectWithOverlap, so a tile can carry a margin around its own
 * SourceRect. Buffer, BufferSize, BufferStride and every WritePixels overload go straight to the
 * store and need the tile loaded, while CopyPixels returns without writing when it is not. Load
 * and Unload must alternate, because a second call of either throws.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class BufferedBitmapTile : IBitmapTile
    {
        /// <summary>
        /// Null while the tile is unloaded; IsLoaded and the checks in Load and Unload all test
        /// this field.
        /// </summary>
        private BufferedBitmap? _source;
        private readonly Int32Rect _sourceRect;
        private readonly Int32Rect _sourceRectWithOverlap;
        private readonly PixelFormat _pixelFormat;
        private readonly BitmapPalette _palette;
        private int _offsetX;
        private int _offsetY;

        public BufferedBitmapTile(Int32Rect sourceRect, PixelFormat pixelFormat, BitmapPalette palette)
        {
            _palette = palette;
            _sourceRect = sourceRect;
            _sourceRectWithOverlap = sourceRect;
            _pixelFormat = pixelFormat;

            _offsetX = _offsetY = 0;
        }

        public BufferedBitmapTile(Int32Rect sourceRect, Int32Rect sourceRectWithOverlap, PixelFormat pixelFormat, BitmapPalette palette)
        {
            _palette = palette;
            _sourceRect = sourceRect;
            _sourceRectWithOverlap = sourceRectWithOverlap;
            _pixelFormat = pixelFormat;

            // Position of the tile's own area inside the overlapping store: SourceRect X 256 with
            // overlap X 240 gives _offsetX 16.
            _offsetX = sourceRect.X - sourceRectWithOverlap.X;
            _offsetY = sourceRect.Y - sourceRectWithOverlap.Y;
        }

        public Int32Rect SourceRect => _sourceRect;

        public Int32Rect SourceRectWithOverlap => _sourceRectWithOverlap;

        public IntPtr Buffer => _source!.Buffer;

        public int BufferSize => _source!.BufferSize;

        public int BufferStride => _source!.Stride;

        public bool IsLoaded => _source != null;

        public void Load(bool init = false)
        {
            if (_source != null)
                throw new InvalidOperationException("Tile already loaded");

            // The store is sized to the overlap rect, not to SourceRect, at 96 dpi.
            _source = new BufferedBitmap(_sourceRectWithOverlap.Width, _sourceRectWithOverlap.Height, 96, 96, _pixelFormat, _palette, 16, 1, 1);
        }

        public void Unload()
        {
            if (_source == null)
                throw new InvalidOperationException("Tile not loaded");

            _source = null;
        }

        public void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // An unloaded tile leaves the caller's buffer as it was instead of throwing.
            if (!IsLoaded)
                return;

            _source!.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        public void WritePixels(Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY)
        {
            _source!.WritePixels(sourceRect, source, destinationX, destinationY);
        }

        public void WritePixels(Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
        {
            _source!.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
        }

        public void WritePixels(Int32Rect sourceRect, IBitmapTile source, int destinationX, int destinationY)
        {
            // Copies from the other tile's raw buffer, so that tile must be loaded too, and
            // sourceRect is read in that tile's buffer coordinates.
            _source!.WritePixels(sourceRect, source.Buffer, source.BufferSize, source.BufferStride, destinationX, destinationY);
        }
    }
}

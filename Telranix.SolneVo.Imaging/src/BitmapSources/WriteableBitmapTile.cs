/*
 * Holds one tile of a larger image as a WPF WriteableBitmap that is created on Load and dropped on
 * Unload. The bitmap spans SourceRectWithOverlap, so a tile can carry a margin around its own
 * SourceRect. Its back buffer is exposed through Buffer, BufferStride and BufferSize for
 * tile-to-tile copies. Writes go straight to the bitmap and need the tile loaded, while CopyPixels
 * returns quietly on an unloaded tile, and Load and Unload must alternate or they throw.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class WriteableBitmapTile : IBitmapTile
    {
        /// <summary>
        /// Null while unloaded; Buffer, BufferStride, BufferSize and the WritePixels overloads
        /// dereference it, so they need the tile loaded.
        /// </summary>
        private WriteableBitmap _source;
        private readonly Int32Rect _sourceRect;
        private readonly Int32Rect _sourceRectWithOverlap;
        private readonly PixelFormat _pixelFormat;
        private readonly BitmapPalette _palette;
        private int _offsetX;
        private int _offsetY;

        public WriteableBitmapTile(Int32Rect sourceRect, PixelFormat pixelFormat, BitmapPalette palette)
        {
            _palette = palette;
            _sourceRect = sourceRect;
            _sourceRectWithOverlap = sourceRect;
            _pixelFormat = pixelFormat;

            _offsetX = _offsetY = 0;
        }

        public WriteableBitmapTile(Int32Rect sourceRect, Int32Rect sourceRectWithOverlap, PixelFormat pixelFormat, BitmapPalette palette)
        {
            _palette = palette;
            _sourceRect = sourceRect;
            _sourceRectWithOverlap = sourceRectWithOverlap;
            _pixelFormat = pixelFormat;

            // Offset of SourceRect inside the overlap bitmap: SourceRect X 256 with overlap X 240
            // gives 16, and equal rects give 0, as in the first constructor.
            _offsetX = sourceRect.X - sourceRectWithOverlap.X;
            _offsetY = sourceRect.Y - sourceRectWithOverlap.Y;
        }

        public Int32Rect SourceRect => _sourceRect;

        public WriteableBitmap? Source => _source;

        public Int32Rect SourceRectWithOverlap => _sourceRectWithOverlap;

        public IntPtr Buffer => _source.BackBuffer;

        public int BufferStride => _source.BackBufferStride;

        /// <summary>
        /// Size of the whole back buffer, row padding included: stride times rows.
        /// </summary>
        public int BufferSize => _source.BackBufferStride * _source.PixelHeight;

        public bool IsLoaded => _source != null;

        public void Load(bool init = false)
        {
            if (_source != null)
                throw new InvalidOperationException("Tile already loaded");

            _source = new WriteableBitmap(_sourceRectWithOverlap.Width, _sourceRectWithOverlap.Height, 96, 96, _pixelFormat, _palette);

            // init sets the whole buffer to zero bytes; the lock, the full dirty rect and the
            // unlock let WPF pick up the change.
            if (init)
            {
                // Fill empty pixels
                _source.Lock();
                MemoryUtil.ZeroMemory(_source.BackBuffer, _source.BackBufferStride * _source.PixelHeight);
                _source.AddDirtyRect(_source.Bounds());
                _source.Unlock();
            }
        }

        public void Unload()
        {
            if (_source == null)
                throw new InvalidOperationException("Tile not loaded");

            // Dropping the reference leaves freeing the bitmap to the garbage collector.
            _source = null;
        }

        public void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            if (!IsLoaded)
                return;

            _source.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }
        
        public void WritePixels(Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY)
        {
            _source.WritePixels(sourceRect, source, destinationX, destinationY);
        }

        public void WritePixels(Int32Rect sourceRect, IBitmapTile source, int destinationX, int destinationY)
        {
            // Copies from the other tile's raw buffer through the WriteableBitmap pointer
            // overload, so that tile must be loaded as well.
            _source.WritePixels(sourceRect, source.Buffer, source.BufferSize, source.BufferStride, destinationX, destinationY);
        }

        public void WritePixels(Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
        {
            _source.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
        }
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public partial class IppMemoryBitmap
{
    /// <summary>
    /// Copies the whole source, with no border.
    /// </summary>
    public IppMemoryBitmap(BitmapSource source)
        : this(source, source.Bounds(), 0)
    {
    }

    /// <summary>
    /// Address of pixel (x, y) in the internal image.
    /// </summary>
    public IntPtr BufferAt(int x, int y) => InternalImage2[x, y];

    /// <summary>
    /// Writes sourceRect of the source at the same position in this bitmap.
    /// </summary>
    public bool WritePixels(BitmapSource bitmapSource, Int32Rect sourceRect)
    {
        return WritePixels(bitmapSource, sourceRect, sourceRect.X, sourceRect.Y);
    }

    /// <summary>
    /// Writes sourceRect of the source at (destinationX, destinationY), tile by tile, the tiles
    /// running in parallel under options.
    /// </summary>
    public void WritePixelsTiled(BitmapSource bitmapSource, Int32Rect sourceRect, int destinationX, int destinationY, int tileWidth, int tileHeight, ParallelOptions options = null)
    {
        WriteTiles(bitmapSource, sourceRect, destinationX, destinationY, tileWidth, tileHeight, options, false);
    }

    /// <summary>
    /// Same as WritePixelsTiled, raising WriteProgress with the fraction (0 to 1) of tiles written
    /// after each tile.
    /// </summary>
    public void WritePixelsProgress(BitmapSource bitmapSource, Int32Rect sourceRect, int destinationX, int destinationY, int tileWidth, int tileHeight, ParallelOptions options = null)
    {
        WriteTiles(bitmapSource, sourceRect, destinationX, destinationY, tileWidth, tileHeight, options, true);
    }

    private void WriteTiles(BitmapSource bitmapSource, Int32Rect sourceRect, int destinationX, int destinationY, int tileWidth, int tileHeight, ParallelOptions options, bool reportProgress)
    {
        if (sourceRect == default(Int32Rect) || sourceRect.IsEmpty)
        {
            sourceRect = bitmapSource.Bounds();
        }

        var columns = (sourceRect.Width + tileWidth - 1) / tileWidth;
        var rows = (sourceRect.Height + tileHeight - 1) / tileHeight;
        var total = columns * rows;
        var done = 0;
        Parallel.For(0, total, options ?? new ParallelOptions(), i =>
        {
            var x = i % columns * tileWidth;
            var y = i / columns * tileHeight;
            var tile = new Int32Rect(sourceRect.X + x, sourceRect.Y + y, System.Math.Min(tileWidth, sourceRect.Width - x), System.Math.Min(tileHeight, sourceRect.Height - y));
            WritePixels(bitmapSource, tile, destinationX + x, destinationY + y);
            if (reportProgress)
            {
                WriteProgress?.Invoke(this, new WriteProgressEventArgs((double)Interlocked.Increment(ref done) / total));
            }
        });
    }
}

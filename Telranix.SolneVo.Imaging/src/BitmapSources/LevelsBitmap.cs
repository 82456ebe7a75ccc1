/*
 * A chained bitmap that first lets the base class copy pixels from its source, then applies a
 * min/max levels adjustment in place to the caller's buffer. The adjustment uses an SSE2 routine
 * for 128-bit float RGBA pixels. The bounds are stored as floats and carried over when the bitmap
 * is cloned.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class LevelsBitmap : ChainedBitmap
{
    float _min;
    float _max;

    protected LevelsBitmap()
    {
    }

    public LevelsBitmap(BitmapSource source, double min, double max) : base(source)
    {
        _min = (float)min;
        _max = (float)max;
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, System.IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        var size = sourceRect.Size();
        // The routine must run after the base copy because it rewrites the buffer that was just
        // filled, covering the size of sourceRect.
        SSE.ImageLevels_Rgba128F_SSE2(buffer, stride, ref size, _min, _max);
    }

    #region Unsupported chainable methods
    public new LevelsBitmap Clone()
    {
        return (LevelsBitmap)base.Clone();
    }

    public new LevelsBitmap CloneCurrentValue()
    {
        return (LevelsBitmap)base.CloneCurrentValue();
    }

    #endregion

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        // The cast assumes the clone source is a LevelsBitmap, so that its bounds can be copied.
        var p = (LevelsBitmap)sourceBitmap;

        _min = p._min;
        _max = p._max;
    }
}

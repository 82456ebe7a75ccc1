/*
 * Wraps a source bitmap so that every pixel copy runs an edge-enhancement filter over the
 * requested region. The nine settings are plain properties read afresh on each CopyPixelsCore
 * call, so changing one affects the next copy without rebuilding the object. CopyCore carries all
 * nine settings to a copy after the base class has copied its own state, and the typed Clone
 * methods cast the base result.
 */
using Telranix.SolneVo.Imaging.Filters;
using Telranix.SolneVo.Imaging.Primitives;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class EdgeEnhancedBitmap : ChainedBitmap
{
    public bool ShowEdge
    {
       get;
        set;
    }

    public bool IsNormalizeContrast
    {
        get;
        set;
    }

    public float LowThreshold
    {
        get;
        set;
    }

    public float HighThreshold
    {
        get;
        set;
    }

    public float GaussianKernelRadius
    {
        get;
        set;
    }

    public int GaussianKernelWidth
    {
        get;
        set;
    }

    public float BlurSharpen
    {
        get;
        set;
    }

    public float BlurRadius
    {
        get;
        set;
    }

    public float Contrast
    {
        get;
        set;
    }

    public EdgeEnhancedBitmap(BitmapSource source, bool showEdge, bool isNormalizeContrast = false, float lowThreshold = 2.5f, float highThreshold = 7.5f, float gaussianKernelRadius = 2f, int gaussianKernelWidth = 16, float blurSharpen = 3f, float blurRadius = 5f, float contrast = 0f) : base(source)
    {
        ShowEdge = showEdge;
        IsNormalizeContrast = isNormalizeContrast;
        LowThreshold = lowThreshold;
        HighThreshold = highThreshold;
        GaussianKernelRadius = gaussianKernelRadius;
        GaussianKernelWidth = gaussianKernelWidth;
        BlurSharpen = blurSharpen;
        BlurRadius = blurRadius;
        Contrast = contrast;
    }

    /// <summary>
    /// Only the two 128-bit float formats pass the check, and any other format throws before the
    /// source is read. The region is read from Source, processed as a whole, then copied into the
    /// caller's buffer with the caller's stride.
    /// </summary>
    protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        if (Format != System.Windows.Media.PixelFormats.Rgba128Float && Format != System.Windows.Media.PixelFormats.Rgb128Float)
        {
            throw new System.NotSupportedException("PixelFormat not supported");
        }
        BitmapData input = BitmapData.CreateFromBitmapSource(Source, sourceRect);
        EdgeEnhancement edgeEnhancement = new(input);
        BitmapData bitmapData = edgeEnhancement.Process(ShowEdge, IsNormalizeContrast, LowThreshold, HighThreshold, GaussianKernelRadius, GaussianKernelWidth, BlurSharpen, BlurRadius, Contrast);
        bitmapData.CopyTo(buffer, bufferSize, stride);
    }

    /// <summary>
    /// Hides the base Clone so callers get the derived type without a cast of their own; the cast
    /// here is checked at run time.
    /// </summary>
    public new EdgeEnhancedBitmap Clone()
    {
        return (EdgeEnhancedBitmap)base.Clone();
    }

    public new EdgeEnhancedBitmap CloneCurrentValue()
    {
        return (EdgeEnhancedBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        // The cast throws InvalidCastException if sourceBitmap is not an EdgeEnhancedBitmap.
        EdgeEnhancedBitmap edgeEnhancedBitmap = (EdgeEnhancedBitmap)sourceBitmap;
        ShowEdge = edgeEnhancedBitmap.ShowEdge;
        IsNormalizeContrast = edgeEnhancedBitmap.IsNormalizeContrast;
        LowThreshold = edgeEnhancedBitmap.LowThreshold;
        HighThreshold = edgeEnhancedBitmap.HighThreshold;
        GaussianKernelRadius = edgeEnhancedBitmap.GaussianKernelRadius;
        GaussianKernelWidth = edgeEnhancedBitmap.GaussianKernelWidth;
        BlurSharpen = edgeEnhancedBitmap.BlurSharpen;
        BlurRadius = edgeEnhancedBitmap.BlurRadius;
        Contrast = edgeEnhancedBitmap.Contrast;
    }
}

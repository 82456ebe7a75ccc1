/*
 * Builds the tone curve that reshapes a GrabCut foreground mask before it is overlaid on a source
 * bitmap, and reports the output pixel format. EdgeFunc applies four steps in order: a contrast
 * stretch around 0.5, a clamp to [0, 1], a power curve and an opacity blend toward 1. The
 * ApplyGrabCutBitmap constructor bakes the same steps into a lookup. With is16bit set, that lookup
 * is a 256-entry dng_1d_table filled from EdgeFunc; otherwise it is a 256-entry byte array. The
 * steps run only when a guided-filter radius is set and some parameter differs from its neutral
 * value.
 */
using System;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.BitmapSources;

/// <summary>
/// Edge tweak function (curve).
/// </summary>
public class EdgeFunc : dng_1d_function
{
    public double _edgeContrast;
    public double _edgeShift;
    public double _overlayOpacity;
    
    public EdgeFunc(double edgeContrast, double edgeShift, double overlayOpacity)
    {
        // Stores the slope, not the raw argument: edgeContrast 0 gives slope 1 and leaves values
        // unchanged, while 1 doubles each value's distance from 0.5.
        _edgeContrast = 1.0 + edgeContrast;
        // The exponent is 10^-edgeShift, so shift 0 gives 1 and changes nothing, and shift 1 gives
        // 0.1, lifting 0.25 to about 0.87.
        _edgeShift = Math.Pow(10, -edgeShift);
        _overlayOpacity = overlayOpacity;
    }

    public override double Evaluate(double x)
    {
        // Contrast
        x -= 0.5;
        x *= _edgeContrast;
        x += 0.5;
        
        // Clamp.
        x = x.Clamp(0, 1);
        
        // Shift.
        x = Math.Pow(x, _edgeShift);
        
        // Opacity.
        if (_overlayOpacity < 1.0)
        {
            // The weight t falls to zero as x reaches 1 and grows with opacity; this step is
            // skipped at opacity 1 or above.
            double t = (1.0 - x) * _overlayOpacity;
            x = MathHelper.Lerp(1.0, x, t);
        }
        
        return x;
    }
}

/// <summary>
/// Apply GrabCut a Foreground mask on bitmap..
/// Source bitmap usually is a zoomed in source.
/// </summary>
public class ApplyGrabCutBitmap : ChainedBitmap
{
    #region Fields
    private SuperGrabCutCache _cache;
    private System.Windows.Media.PixelFormat _format;
    
    private int _guidedFilterRadius;
    private int _epsilonVarianceScale;
    private float _epsilon;
    private int _contrastIterations;
    private bool _16int;
    
    /// <summary>
    /// Byte lookup indexed by 8-bit mask value; it stays null in the 16-bit path, or when every
    /// parameter is neutral.
    /// </summary>
    public byte[] _edgeContrast;
    /// <summary>
    /// The EdgeFunc curve for the 16-bit path; it is null whenever the byte lookup is used.
    /// </summary>
    private dng_1d_table _16intEdgeContrastTable;
    #endregion
    
    #region Ctor
    public ApplyGrabCutBitmap(
        System.Windows.Media.Imaging.BitmapSource source,
        SuperGrabCutCache cache,
        double edgeContrast,
        double edgeShift,
        double overlayOpacity,
        bool is16bit,
        int guidedFilterRadius,
        double epsilon = 0.01
        ) : base(source)
    {
        _contrastIterations = 1;
        
        _cache = cache;
        _guidedFilterRadius = guidedFilterRadius;
        _epsilon = (float)epsilon;
        _16int = is16bit;
        
        // Build edge contrast table.
        
        if (_guidedFilterRadius > 0
            && (!edgeContrast.IsZero()
                || !edgeShift.IsZero()
                || !overlayOpacity.IsOne()))
        {
            if (_16int)
            {
                EdgeFunc func = new EdgeFunc(edgeContrast, edgeShift, overlayOpacity);
                {
                    _16intEdgeContrastTable = new dng_1d_table(256);
                    _16intEdgeContrastTable.Initialize(func, false);
                }
            }
            else
            {
                // Compute temporary float value.
                double[] temp = new double[256];
                {
                    // Starts from the identity ramp, mapping 0..255 to 0..1, so each later step
                    // composes onto the previous one in the same order as EdgeFunc.Evaluate.
                    for (int i = 0; i < 256; i++)
                    {
                        temp[i] = (i / 255.0);
                    }
                }

                if (_guidedFilterRadius > 0
                    && !edgeContrast.IsZero())
                {
                    // With edgeContrast 1, i = 192 gives 0.753. Centering and doubling turn that
                    // into 0.506, recentering gives 1.006, and the clamp brings it to 1.
                    for (int i = 0; i < 256; i++)
                    {
                        temp[i] -= 0.5;
                        temp[i] *= 1.0 + edgeContrast;
                        temp[i] += 0.5;
                        temp[i] = temp[i].Clamp(0, 1);
                    }
                }

                if (_guidedFilterRadius > 0
                    && !edgeShift.IsZero())
                {
                    double e = Math.Pow(10, -edgeShift);
                    for (int i = 0; i < 256; i++)
                    {
                        temp[i] = Math.Pow(temp[i], e);
                    }
                }

                if (!overlayOpacity.IsOne())
                {
                    for (int i = 0; i < 256; i++)
                    {
                        double t = (1.0 - temp[i]) * overlayOpacity;
                        temp[i] = MathHelper.Lerp(1.0, temp[i], t);
                    }
                }
                
                _edgeContrast = new byte[256];
                for (int i = 0; i < 256; i++)
                {
                    // Adding 0.5 before the cast rounds to nearest, so 0.5 becomes 128 rather than
                    // 127.
                    _edgeContrast[i] = (byte)((temp[i] * 255.0) + 0.5);
                }
            }
        }
        else
        {
            // Without a radius, contrast and shift are ignored and only the opacity blend is baked
            // in; at opacity 1 no table is made.
            if (!overlayOpacity.IsOne())
            {
                _edgeContrast = new byte[256];
                for (int i = 0; i < 256; i++)
                {
                    double temp = (i / 255.0);
                    {
                        double t = (1.0 - temp) * overlayOpacity;
                        temp = MathHelper.Lerp(1.0, temp, t);
                    } 
                    _edgeContrast[i] = (byte)((temp * 255.0) + 0.5);
                }
            }
        }

        // Picks an output format with the source's channel depth: 1, 2 or 4 bytes per channel map
        // to Bgra32, Rgba64 or Rgba128Float.
        switch (source.Format.BytesPerChannel())
        {
            case 1:
                _format = System.Windows.Media.PixelFormats.Bgra32;
                break;
            case 2:
                _format = System.Windows.Media.PixelFormats.Rgba64;
                break;
            case 4:
                _format = System.Windows.Media.PixelFormats.Rgba128Float;
                break;
        }
    }
    #endregion

    public override System.Windows.Media.PixelFormat Format => _format;
}

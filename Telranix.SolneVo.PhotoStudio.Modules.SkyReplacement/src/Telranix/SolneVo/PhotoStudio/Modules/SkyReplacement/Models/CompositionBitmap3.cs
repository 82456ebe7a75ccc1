/*
 * Holds the settings for compositing a source bitmap with an alpha bitmap and two IppImage inputs
 * over a chosen background, as a cancellable chained bitmap. Each constructor fixes one
 * BackgroundMode: a solid colour (Transparent when that colour equals Colors.Transparent), a blur
 * with radius and noise, or another bitmap. The mode alone decides the output pixel format. The
 * sky offset and the per-channel scale properties are plain settings that can be changed after
 * construction. Offsets start at zero and scales at 1.0.
 */
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;

public class CompositionBitmap3 : CancellableChainedBitmap
{
    private Color _color;

    private double _blurRadius;

    private double _noise;

    private BitmapSource _alpha;

    private BitmapSource _background;

    private BackgroundMode _backgroundMode;

    private IppImage _F;

    private IppImage _B;

    public event FastMultiLevelForegroundEstimationProgressEventHandler Progress;

    private int _skyOffsetX;

    private int _skyOffsetY;

    /// <summary>
    /// Each constructor sets all three scale fields to 1.0, so they have no effect on the values
    /// until a caller sets them.
    /// </summary>
    private double _fgdScaleR;

    private double _fgdScaleG;

    private double _fgdScaleB;

    public int SkyOffsetX
    {
        get
        {
            return _skyOffsetX;
        }
        set
        {
            _skyOffsetX = value;
        }
    }

    public int SkyOffsetY
    {
        get
        {
            return _skyOffsetY;
        }
        set
        {
            _skyOffsetY = value;
        }
    }

    public double FgdScaleR
    {
        get
        {
            return _fgdScaleR;
        }
        set
        {
            _fgdScaleR = value;
        }
    }

    public double FgdScaleG
    {
        get
        {
            return _fgdScaleG;
        }
        set
        {
            _fgdScaleG = value;
        }
    }

    public double FgdScaleB
    {
        get
        {
            return _fgdScaleB;
        }
        set
        {
            _fgdScaleB = value;
        }
    }

    /// <summary>
    /// The mode test is exact colour equality with Colors.Transparent, so a colour with zero alpha
    /// but different RGB channels, such as all channels zero, still selects SolidColor.
    /// </summary>
    public CompositionBitmap3(BitmapSource source, BitmapSource alpha, IppImage F, IppImage B, Color background, CancellationToken token)
        : base(source, token)
    {
        _fgdScaleR = 1.0;
        _fgdScaleG = 1.0;
        _fgdScaleB = 1.0;
        _alpha = alpha;
        _F = F;
        _B = B;
        _color = background;
        _backgroundMode = ((background == Colors.Transparent) ? BackgroundMode.Transparent : BackgroundMode.SolidColor);
    }

    /// <summary>
    /// Blur mode leaves _color at its default and _background null; only the radius and noise
    /// describe the background here.
    /// </summary>
    public CompositionBitmap3(BitmapSource source, BitmapSource alpha, IppImage F, IppImage B, double blurRadius, double noise, CancellationToken token)
        : base(source, token)
    {
        _fgdScaleR = 1.0;
        _fgdScaleG = 1.0;
        _fgdScaleB = 1.0;
        _alpha = alpha;
        _F = F;
        _B = B;
        _blurRadius = blurRadius;
        _noise = noise;
        _backgroundMode = BackgroundMode.Blur;
    }

    /// <summary>
    /// Image mode keeps the background bitmap; _color and the blur settings stay at their defaults.
    /// </summary>
    public CompositionBitmap3(BitmapSource source, BitmapSource alpha, IppImage F, IppImage B, BitmapSource background, CancellationToken token)
        : base(source, token)
    {
        _fgdScaleR = 1.0;
        _fgdScaleG = 1.0;
        _fgdScaleB = 1.0;
        _alpha = alpha;
        _F = F;
        _B = B;
        _background = background;
        _backgroundMode = BackgroundMode.Image;
    }

    public override PixelFormat Format
    {
        get
        {
            // Only the transparent mode needs an alpha channel, so it reports 4-byte Bgra32; the
            // other modes report 3-byte Rgb24.
            if (_backgroundMode != BackgroundMode.Transparent)
            {
                return PixelFormats.Rgb24;
            }
            return PixelFormats.Bgra32;
        }
    }
}

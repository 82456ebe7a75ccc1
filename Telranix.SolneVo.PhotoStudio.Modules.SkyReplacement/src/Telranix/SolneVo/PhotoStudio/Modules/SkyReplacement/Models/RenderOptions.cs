/*
 * Carries the options for one render: the intent, the output pixel format and colour context, the
 * original pixel size, overlay flags and hover indices, a lazily computed airlight colour, and the
 * image metadata.
 */
using System;
using System.Windows.Media;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;

public class RenderOptions
{
    /// <summary>
    /// Defaults to a full-size render with texts drawn, Bgr32 output and the sRGB colour context,
    /// and the watermark stays off.
    /// </summary>
    public RenderOptions()
    {
        RenderIntent = RenderIntent.FullSize;
        DrawTexts    = true;

        DestinationFormat       = PixelFormats.Bgr32;
        DestinationColorContext = ColorContextHelper.sRgbColorContext;
    }


    /// <summary>
    /// Uses the same defaults and also records the original pixel size, which the parameterless
    /// constructor leaves at zero.
    /// </summary>
    public RenderOptions(int width, int height)
    {
        RenderIntent = RenderIntent.FullSize;
        DrawTexts    = true;

        OriginalPixelWidth  = width;
        OriginalPixelHeight = height;

        DestinationFormat       = PixelFormats.Bgr32;
        DestinationColorContext = ColorContextHelper.sRgbColorContext;
    }

    public RenderIntent RenderIntent { get; set; }

    public int OriginalPixelWidth { get; set; }

    public int OriginalPixelHeight { get; set; }

    public PixelFormat DestinationFormat { get; set; }

    public ColorContext DestinationColorContext { get; set; }

    public bool DrawWatermark { get; set; }

    public bool DrawTexts { get; set; }

    public int HoverGraduatedFilter { get; set; }

    public int HoverRadialFilter { get; set; }

    public int HoverPaintFilter { get; set; }

    public Lazy<Color> AirlightEstimation { get; set; }

    public ImageProperties Metadata { get; set; }
}

using System;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Helpers;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;

/// <summary>
/// Options for one render pass. The constructor defaults to a full-size render with texts drawn,
/// into Bgr32 pixels tagged with the sRGB color context.
/// </summary>
public class RenderOptions
{
    #region Properties
    /// <summary>
    /// Width and height are stored as given, with no check for zero or negative values.
    /// </summary>
    public RenderOptions(int width, int height)
    {
        // Watermark drawing stays off until a caller turns it on.
        RenderIntent = RenderIntent.FullSize;
        DrawTexts = true;
        OriginalPixelWidth = width;
        OriginalPixelHeight = height;
        DestinationFormat = PixelFormats.Bgr32;
        DestinationColorContext = ColorContextHelper.sRgbColorContext;
    }

    /// <summary>
    /// Indicates the render context expected
    /// </summary>
    public RenderIntent RenderIntent { get; set; }

    /// <summary>
    /// Original width in pixels
    /// </summary>
    public int OriginalPixelWidth { get; set; }

    /// <summary>
    /// Original height in pixels
    /// </summary>
    public int OriginalPixelHeight { get; set; }

    /// <summary>
    /// Pixel Format expected for the destination image
    /// </summary>
    public PixelFormat DestinationFormat { get; set; }

    /// <summary>
    /// ColorContext expected for the destination image
    /// </summary>
    public ColorContext DestinationColorContext { get; set; }

    /// <summary>
    /// Indicate if the watermark should be rendered or not.
    /// </summary>
    public bool DrawWatermark { get; set; }

    /// <summary>
    /// Indicate if texts should be rendered or not.
    /// </summary>
    public bool DrawTexts { get; set; }

    /// <summary>
    /// Indicate if an hover state exists for the graduated filter (or -1)
    /// </summary>
    public int HoverGraduatedFilter { get; set; }

    /// <summary>
    /// Indicate if an hover state exists for the radial filter (or -1)
    /// </summary>
    public int HoverRadialFilter { get; set; }

    /// <summary>
    /// Indicate if an hover state exists for the paint filter (or -1)
    /// </summary>
    public int HoverPaintFilter { get; set; }

    /// <summary>
    /// The estimated airlight color.
    /// </summary>
    public Lazy<Color> AirlightEstimation { get; set; }

    /// <summary>
    /// The image metadata
    /// </summary>
    public ImageProperties? Metadata { get; set; }

    #endregion


}

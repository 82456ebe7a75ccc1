/*
 * Contract for the WPF bitmap operations used in background editing: masking, recoloring, blurring
 * or replacing the background, rotating, flipping and resizing, smoothing a mask and changing its
 * contrast, exposure and temperature changes, gradient and solid fills, alpha channels and
 * watermarks. Of its twenty-six methods, twenty-one return a BitmapSource, two return a bool and
 * three return a WriteableBitmap.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface IImageProcessor
{
    bool HasMaskedPixels(BitmapSource mask);
    /// <summary>
    /// The mask argument is optional and is null when omitted, as it also is in BlurBackground,
    /// RemoveBackground and ChangeBackgroundAndResizeItBefore.
    /// </summary>
    BitmapSource ChangeBackgroundToColor(BitmapSource source, Color color, BitmapSource mask = null);
    BitmapSource BlurBackground(BitmapSource source, int blur, int grain, BitmapSource mask = null);
    BitmapSource RemoveBackground(BitmapSource source, BitmapSource mask = null);
    BitmapSource Rotate(BitmapSource source, ImageRotate rotate);
    /// <summary>
    /// ImageSymmetry is a flags enum, so UpDown and LeftRight can be passed together in one call.
    /// </summary>
    BitmapSource Flip(BitmapSource source, ImageSymmetry symmetry);
    /// <summary>
    /// smoothingPixels is a byte, so it lies between 0 and 255, and the source image is passed in
    /// along with the mask.
    /// </summary>
    BitmapSource SmoothMask(BitmapSource mask, byte smoothingPixels, BitmapSource source);
    BitmapSource ChangeMaskContrast(BitmapSource source, byte contrastPercent);
    BitmapSource Resize(BitmapSource source, int height, int width);
    BitmapSource ConvertLinearGradientToImage(Color startColor, Color endColor, double angle, int width, int height);
    BitmapSource ConvertRadialGradientToImage(Color startColor, Color endColor, double angle, int width, int height);
    BitmapSource ChangeExposure(BitmapSource source, double exposure);
    /// <summary>
    /// Unlike contrastPercent and scalePercent, which are bytes, temperaturePercent is signed and
    /// ranges from -128 to 127.
    /// </summary>
    BitmapSource ChangeTemperature(BitmapSource source, sbyte temperaturePercent);
    BitmapSource Scale(BitmapSource source, byte scalePercent);
    BitmapSource GetMaskBySelection(BitmapSource source, BitmapSource selection);
    /// <summary>
    /// Two overloads: one takes a separate alpha bitmap, and the other takes only the source.
    /// </summary>
    WriteableBitmap AddAlphaChannel(WriteableBitmap source, BitmapSource alpha);
    WriteableBitmap AddAlphaChannel(WriteableBitmap source);
    WriteableBitmap CreateBitmapWithColorPalette(int width, int height);
    BitmapSource Copy(BitmapSource source);
    BitmapSource ApplyWatermark(BitmapSource source, BitmapSource watermark);
    BitmapSource ChangeBackgroundAndResizeItBefore(BitmapSource source, BitmapSource background, BitmapSource mask = null);
    bool HasSingleColor(BitmapSource source);
    BitmapSource ResizeProportionally(BitmapSource source, int width);
    BitmapSource FillCanvasToColor(Color color, int width, int height);
    BitmapSource Blur(BitmapSource source, int blur);
    BitmapSource Grain(BitmapSource source, int grain);
}

/*
 * Contract that builds a result image from a source together with either a user-defined selection
 * or a mask, both applied with ImageSettings, and that adds a watermark.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface IImageService
{
    BitmapSource SetupByUserDefinedSelection(BitmapSource source, BitmapSource selection, ImageSettings settings);
    BitmapSource SetupByMask(BitmapSource source, BitmapSource mask, ImageSettings settings);
    BitmapSource SetupWatermark(BitmapSource source);
}

/*
 * Contract that takes a WPF BitmapSource and returns the background mask for it as an
 * IppMemoryBitmap.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface IArtificialIntelligenceService
{
    IppMemoryBitmap GetBackgroundImageMask(BitmapSource source);
}

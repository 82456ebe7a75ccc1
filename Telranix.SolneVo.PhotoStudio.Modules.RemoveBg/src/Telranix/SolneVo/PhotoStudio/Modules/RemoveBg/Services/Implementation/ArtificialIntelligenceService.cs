using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class ArtificialIntelligenceService : IArtificialIntelligenceService
    {
        public IppMemoryBitmap GetBackgroundImageMask(BitmapSource source)
        {
            IppMemoryBitmap backgroundMask;

            // For Bgra32 input the alpha channel is used as the mask as it stands. Any other
            // format goes through CutoutHelper to compute the mask.
            if (source.Format == System.Windows.Media.PixelFormats.Bgra32)
            {
                backgroundMask = new IppMemoryBitmap(source.PixelWidth,
                        source.PixelHeight,
                        System.Windows.Media.PixelFormats.Gray8,
                        0);
                source.CopyChannelPixels(System.Windows.Media.Channel.Alpha,
                                                       backgroundMask.Buffer,
                                                       backgroundMask.BufferSize,
                                                       backgroundMask.Stride);
            }
            else
            {
                // An IppMemoryBitmap is passed on directly. Any other BitmapSource is first copied
                // into one.
                // The mask must keep the source size, so it is not cropped; only the copy made
                // here is disposed.
                if (source is IppMemoryBitmap sourceIpp)
                {
                    backgroundMask = CutoutHelper.GetMask(sourceIpp, true, false, true, false, true);
                }
                else
                {
                    backgroundMask = CutoutHelper.GetMask(new IppMemoryBitmap(source), true, false, true, true, true);
                }
            }

            // The mask is frozen before it is returned so that it can be read from threads other
            // than the one that created it.
            backgroundMask.Freeze();

            return backgroundMask;
        }
    }
}

/*
 * Holds a SkyBitmap and a SkyMaskBitmap beside the chained source; the constructor only stores
 * them and passes the source to ChainedBitmap.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Telranix.SolneVo.Imaging
{
    public class SkyReplacedBitmap : ChainedBitmap
    {
        private SkyBitmap sky;
        private SkyMaskBitmap skyMask;

        public SkyReplacedBitmap(BitmapSource source, SkyBitmap sky, SkyMaskBitmap skyMask) : base(source)
        {
            this.sky = sky;
            this.skyMask = skyMask;
        }
    }
}

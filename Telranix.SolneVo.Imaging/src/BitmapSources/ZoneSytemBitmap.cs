/*
 * Passes a BitmapSource to the ChainedBitmap base constructor and adds no behavior of its own.
 */
using Telranix.SolneVo.Imaging.BitmapSources;

using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class ZoneSytemBitmap : ChainedBitmap
    {
        public ZoneSytemBitmap(BitmapSource source)
            : base(source)
        {
        }
    }
}

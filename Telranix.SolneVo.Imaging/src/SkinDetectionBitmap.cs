/*
 * Adds no behaviour of its own; the constructor only passes the source to ChainedBitmap.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class SkinDetectionBitmap : ChainedBitmap
    {
        public SkinDetectionBitmap(BitmapSource source) : base(source) { }
    }
}

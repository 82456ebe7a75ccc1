/*
 * Adds no behaviour to ChainedBitmap: the public constructor forwards the source to the base, and
 * the protected one builds without a source.
 */
using System.Windows;
using Telranix.SolneVo.Imaging;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class DiscardColorDataBitmap : ChainedBitmap
    {
        protected DiscardColorDataBitmap()
        {
        }

        public DiscardColorDataBitmap(System.Windows.Media.Imaging.BitmapSource source) : base(source)
        {
        }
    }
}

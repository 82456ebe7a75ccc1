/*
 * Chains a source bitmap and keeps a filter kernel, holding the caller's array by reference rather
 * than copying it.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class FilterSeparableBitmap : ChainedBitmap
    {
        private float[] _kernel;

        public FilterSeparableBitmap(BitmapSource source, float[] kernel)
            : base(source)
        {
            _kernel = kernel;
        }
    }
}

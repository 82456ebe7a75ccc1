/*
 * A chained bitmap over a source that keeps a ParametricMaskInput and a dng_1d_table passed to the
 * public constructor, while the protected constructor leaves both unset.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class LuminosityMaskBitmap : ChainedBitmap
    {
        protected LuminosityMaskBitmap()
        {
        }
        public LuminosityMaskBitmap(BitmapSource source, ParametricMaskInput input, dng_1d_table table) : base(source)
        {
            _input = input;
            _table = table;
        }
		#region data
		private ParametricMaskInput _input;
		private dng_1d_table _table;
        #endregion
    }
}

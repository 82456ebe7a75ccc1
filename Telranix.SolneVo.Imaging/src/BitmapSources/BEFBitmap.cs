/*
 * Wraps a source bitmap in the chain and overrides only the reported pixel format, which is always
 * Bgra32.
 */
namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class BEFBitmap : ChainedBitmap
	{
		protected BEFBitmap()
		{
		}

		public BEFBitmap(System.Windows.Media.Imaging.BitmapSource source)
			: base(source)
		{
		}

		public override System.Windows.Media.PixelFormat Format
		{
			get
			{
				return System.Windows.Media.PixelFormats.Bgra32;
			}
		}
	}
}

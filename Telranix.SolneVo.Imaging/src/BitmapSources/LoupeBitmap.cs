/*
 * A chained bitmap that reports a fixed output size instead of its source's size and keeps a
 * position and a single-byte background value given at construction.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class LoupeBitmap : ChainedBitmap
    {
		#region ctor
		public LoupeBitmap(BitmapSource source, Point position, Int32Size size, byte backgroundColor) : base(source)
		{
            _position = position;
            _backgroundColor = backgroundColor;
            // PixelWidth and PixelHeight come from this size rather than from the source, so a
            // source of any dimensions reports the requested loupe size.
            _outputWidth = size.Width;
            _outputHeight = size.Height;
		}
		#endregion

        // --- from ChainedBitmap ---

        public override int PixelWidth
        {
            get { return _outputWidth; }
        }

        public override int PixelHeight
        {
            get { return _outputHeight; }
        }
        private byte _backgroundColor;
		private int _outputWidth;
		private int _outputHeight;
		private Point _position;
    }
}

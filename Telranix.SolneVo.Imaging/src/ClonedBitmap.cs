/*
 * Stores a chained source bitmap, the top-left corner and size of a rectangle in that source, and
 * a separate destination corner built from two integers.
 */
using System.Windows;
using System.Windows.Media.Imaging;


namespace Telranix.SolneVo.Imaging
{
    public class ClonedBitmap : ChainedBitmap
    {
        #region Fields

        Int32Point _topLeft;
        Int32Point _destinationTopLeft;
        Int32Size _size;

        #endregion

        #region Constructor

        public ClonedBitmap(BitmapSource source, Int32Rect srcRect, int destinationX, int destinationY)
            : base(source)
        {
            // The rectangle is kept as separate corner and size values rather than as one
            // Int32Rect.
            _topLeft = srcRect.TopLeft();
            _destinationTopLeft = new Int32Point(destinationX, destinationY);
            _size = srcRect.Size();
        }

        #endregion
    }
}

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Provides a bitmap that overlays a source with another source (typically a watermark), blending them using alpha channels.
    /// </summary>
    public class OverlayBitmap : ChainedBitmap
    {
        #region Data Members

        /// <summary>
        /// The overlay that is applied above the source
        /// </summary>
        private BitmapSource m_watermark;

        /// <summary>
        /// The x coordinate of the watermark, relatively to the source
        /// </summary>
        private int m_destinationX;

        /// <summary>
        /// The y coordinate of the watermark, relatively to the source
        /// </summary>
        private int m_destinationY;

        /// <summary>
        /// The color that is used with the overlay
        /// </summary>
        private Color m_color;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiate a new <see cref="OverlayBitmap"/>
        /// </summary>
        protected OverlayBitmap()
        {
        }

        /// <summary>
        /// Instantiate a new <see cref="OverlayBitmap"/>
        /// </summary>
        /// <param name="source">Represents the main source</param>
        /// <param name="watermark">Represents the watermark source. It must contain a valid alpha channel</param>
        /// <param name="destinationX">Represents the x coordinate of the watermark relatively to the main source</param>
        /// <param name="destinationY">Represents the y coordinate of the watermark relatively to the main source</param>
        public OverlayBitmap(BitmapSource source, BitmapSource watermark, int destinationX, int destinationY, Color color)
            : base(source)
        {
            // The watermark, position and colour are stored without validation. The watermark is
            // expected to carry an alpha channel.
            m_watermark = watermark;
            m_destinationX = destinationX;
            m_destinationY = destinationY;
            m_color = color;
        }

        #endregion
    }
}

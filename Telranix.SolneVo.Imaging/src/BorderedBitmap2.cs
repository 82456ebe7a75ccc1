using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Provides a specialized converter that adds borders to the source
    /// </summary>
    public class BorderedBitmap2 : ChainedBitmap
    {
        /// <summary>
        /// The <see cref="Color"/> that is used as the value of the border
        /// </summary>
        private Color m_borderValue;

        /// <summary>
        /// The <see cref="IppiBorderType"/> that determines how the border will be painted
        /// </summary>
        private IppiBorderType m_borderType;

        /// <summary>
        /// The size of the border
        /// </summary>
        private Int32Thickness m_borderSize;

        /// <summary>
        /// The border settings are stored without validation. Only the reported size is affected in
        /// this class.
        /// </summary>
        public BorderedBitmap2(BitmapSource source, Int32Thickness borderSize, IppiBorderType borderType, Color borderValue)
            : base(source)
        {
            m_borderType = borderType;
            m_borderValue = borderValue;
            m_borderSize = borderSize;
        }

        public override int PixelWidth
        {
            // The reported width is the source width plus the border's Width. For example, a
            // 100-pixel source with a border Width of 10 reports 110.
            get { return base.PixelWidth + m_borderSize.Width; }
        }

        public override int PixelHeight
        {
            get { return base.PixelHeight + m_borderSize.Height; }
        }
    }
}

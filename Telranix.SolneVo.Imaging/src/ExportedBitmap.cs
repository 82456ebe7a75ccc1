using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices.ComTypes;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Provides a specialized bitmap that is used to write other images
    /// </summary>
    public class ExportedBitmap : ChainedBitmap
    {
        #region Data Members

        /// <summary>
        /// The width of the tiles
        /// </summary>
        private int m_tileWidth;

        /// <summary>
        /// The height of the tiles
        /// </summary>
        private int m_tileHeight;

        /// <summary>
        /// The destination image
        /// </summary>
        private IppImage m_destinationImage;

        /// <summary>
        /// The number of pixels of a tile
        /// </summary>
        private int m_pixelSurface;

        #endregion

        #region Events

        public event TypedEventHandler<ExportedBitmap, ProgressEventArgs> ProgressPercentageChanged;

        #endregion

        #region Constructors

        public ExportedBitmap(BitmapSource source, int tileWidth, int tileHeight)
            : base(source)
        {
            m_tileWidth = tileWidth;
            m_tileHeight = tileHeight;

            // Pixels per tile. For example, 256 × 256 gives 65536. The multiplication is
            // unchecked.
            m_pixelSurface = tileWidth * tileHeight;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Delegates unchanged to the chained source.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        #endregion
    }
}

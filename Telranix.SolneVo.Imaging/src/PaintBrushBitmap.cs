using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Provides a bitmap that is build with chunk and update in real time
    /// In order to re-create the whole image, the user can create a ResizedBitmap from the base image
    /// </summary>
    public class PaintBrushBitmap : CustomBitmap
    {
        #region CachedTile

        /// <summary>
        /// Provides information about a tile that is cached
        /// </summary>
        public class CachedTile
        {
            #region Data Members

            /// <summary>
            /// Whether the tile is visible
            /// </summary>
            private bool m_isVisible;

            /// <summary>
            /// Whether the tile needs to be recalculated
            /// </summary>
            private bool m_isDirty;

            /// <summary>
            /// The computed value of the tile
            /// </summary>
            private float? m_value;

            #endregion

            #region Constructors

            /// <summary>
            /// Creates a new instance of the <see cref="CachedTile"/> class
            /// </summary>
            public CachedTile()
            {
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets or sets a <see cref="bool"/> value that determines whether the tile is visible
            /// </summary>
            public bool IsVisible
            {
                get { return m_isVisible; }
                set { m_isVisible = value; }
            }

            /// <summary>
            /// Gets or sets a <see cref="bool"/> value that determines whether the tile needs to be recalculated
            /// </summary>
            public bool IsDirty
            {
                get { return m_isDirty; }
                set { m_isDirty = value; }
            }

            /// <summary>
            /// Gets or sets a <see cref="Nullable{T}"/> value that determines the computed value of the tile
            /// </summary>
            public float? Value
            {
                get { return m_value; }
                set { m_value = value; }
            }

            #endregion
        };

        #endregion

        #region Data Members

        /// <summary>
        /// The <see cref="object"/> being used to synchronize access to this class
        /// </summary>
        private readonly object m_syncLock = new object();

        /// <summary>
        /// The width of the image
        /// </summary>
        private int m_pixelWidth;

        /// <summary>
        /// The height of the image
        /// </summary>
        private int m_pixelHeigth;

        /// <summary>
        /// The format of the image
        /// </summary>
        private PixelFormat m_format;

        /// <summary>
        /// The width of the tiles
        /// </summary>
        private int m_tileWidth;

        /// <summary>
        /// The height of the tiles
        /// </summary>
        private int m_tileHeight;

        /// <summary>
        /// The number of horizontal tiles
        /// </summary>
        private int m_numHTiles;

        /// <summary>
        /// The number of vertical tiles
        /// </summary>
        private int m_numVTiles;

        /// <summary>
        /// The size of the cache that saves information about the tiles
        /// </summary>
        private int m_cacheSize;

        /// <summary>
        /// The stride of rows according to <see cref="m_tileWidth"/> and <see cref="m_format"/>
        /// </summary>
        private int m_rowBackBufferPitch;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a new instance of the <see cref="PaintBrushBitmap"/> class
        /// </summary>
        public PaintBrushBitmap(int pixelWidth, int pixelHeiht, PixelFormat format, int tileWidth, int tileHeight, int cacheSize = 0)
        {
            // The arguments are stored as given. Nothing here checks for zero, negative or
            // mismatched sizes.
            m_pixelWidth = pixelWidth;
            m_pixelHeigth = pixelHeiht;
            m_format = format;
            m_tileWidth = tileWidth;
            m_tileHeight = tileHeight;
            m_cacheSize = cacheSize;

            // Ceiling division, so a partial tile at the edge still counts. For example, 1000
            // pixels with 256-pixel tiles gives (1000 + 255) / 256 = 4 tiles. A tile size of zero
            // throws DivideByZeroException.
            m_numHTiles = (m_pixelWidth + m_tileWidth - 1) / m_tileWidth;
            m_numVTiles = (m_pixelHeigth + m_tileHeight - 1) / m_tileHeight;
            // Bytes in one row of a single tile, not of the whole image. For example, 256 pixels
            // at 4 bytes per pixel gives 1024.
            m_rowBackBufferPitch = m_tileWidth * format.BytesPerPixel();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Walks every tile that the requested rectangle touches, row by row and then column by
        /// column.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            int tileLeft = sourceRect.X / TileWidth;
            // Subtracting 1 keeps an edge that falls exactly on a tile boundary from pulling in
            // the next tile. For example, X = 0 and width 256 with 256-pixel tiles gives 255 / 256
            // = 0.
            int tileRight = (sourceRect.Right() - 1) / TileWidth;
            int tileTop = sourceRect.Y / TileHeight;
            int tileBottom = (sourceRect.Bottom() - 1) / TileHeight;
            for (int row = tileTop; row <= tileBottom; ++row)
            {
                for (int col = tileLeft; col <= tileRight; ++col)
                {

                }
            }
        }

        #endregion

        #region Properties

        public override PixelFormat Format
        {
            get { return m_format; }
        }

        public override int PixelWidth
        {
            get { return m_pixelWidth; }
        }

        public override int PixelHeight
        {
            get { return m_pixelHeigth; }
        }

        /// <summary>
        /// Gets the number of pixels of a tile
        /// </summary>
        public int TileWidth
        {
            get { return m_tileWidth; }
        }

        /// <summary>
        /// Gets the number of pixels that make up the height of a tile
        /// </summary>
        public int TileHeight
        {
            get { return m_tileHeight; }
        }

        #endregion
    }
}

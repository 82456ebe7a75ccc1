/*
 * Keeps a lazily filled grid of IppImage tiles over a source bitmap, so regions can be taken from
 * the source and overwritten tile by tile. The constructor sizes the grid, folding a too-small
 * last row or column into the others, and allocates only the slot array. EnsureTiles creates just
 * the tiles a rectangle touches, and WritePixels calls it before copying bytes in. GetTiles maps a
 * pixel rect to a range of tile indices, and GetTileRect maps an index back to pixels, clipped at
 * the image edge. Disposing releases every tile that was created.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class TileCopyBitmap : ChainedBitmap
    {
        private int _numTilesX;
        private int _numTilesY;
        private int _tileWidth;
        private int _tileHeight;
        /// <summary>
        /// Indexed [x, y]; a slot stays null until EnsureTiles fills it.
        /// </summary>
        private IppImage?[,] _tiles;

        protected TileCopyBitmap()
        {
        }

        public int TileCountX => _numTilesX;

        public int TileCountY => _numTilesY;

        public int TileWidth => _tileWidth;

        public int TileHeight => _tileHeight;
        
        public void GetTiles(Int32Rect sourceRect, out int startX, out int startY, out int endX, out int endY)
        {
            // Inclusive index range: a rect at X 300 that is 300 wide, over 256-pixel tiles, has
            // Right() 600 and gives tiles 1 to 2. Division truncates toward zero, so an empty rect
            // at X 0 still yields tile 0.
            startX = sourceRect.X / _tileWidth;
            endX = (sourceRect.Right() - 1) / _tileWidth;
            startY = sourceRect.Y / _tileHeight;
            endY = (sourceRect.Bottom() - 1) / _tileHeight;
        }

        public Int32Rect GetTiles(Int32Rect sourceRect)
        {
            int startX = sourceRect.X / _tileWidth;
            int endX = (sourceRect.Right() - 1) / _tileWidth;
            int startY = sourceRect.Y / _tileHeight;
            int endY = (sourceRect.Bottom() - 1) / _tileHeight;
            // Same range packed into a rect of tile indices, with width and height as tile counts.
            return new Int32Rect(startX, startY, endX - startX + 1, endY - startY + 1);
        }

        /// <summary>
        /// Null for a tile that EnsureTiles has not yet created.
        /// </summary>
        public IppImage? GetTile(int tx, int ty) => _tiles[tx, ty];
        
        public Int32Rect GetTileRect(int tx, int ty)
        {
            // Tiles in the last row or column are cut to the image: a width of 1050 with 263-pixel
            // tiles leaves the fourth tile 261 wide.
            return new Int32Rect(tx * _tileWidth, ty * _tileHeight, _tileWidth, _tileHeight).Intersect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
        }

        public TileCopyBitmap(BitmapSource source, int desiredTileWidth, int desiredTileHeight)
            : base(source)
        {
            // Align the tiles
            int colLastTileWidth = (source.PixelWidth) % desiredTileWidth;
            int colNbTiles = (source.PixelWidth + desiredTileWidth - 1) / desiredTileWidth;

            int rowLastTileHeight = (source.PixelHeight) % desiredTileHeight;
            int rowNbTiles = (source.PixelHeight + desiredTileHeight - 1) / desiredTileHeight;

            // Avoid too small tiles
            if (colNbTiles > 1 && colLastTileWidth > 0 && colLastTileWidth < desiredTileWidth/2)
            {
                colNbTiles--;
                desiredTileWidth = (source.PixelWidth + colNbTiles - 1) / colNbTiles;
            }

            if (rowNbTiles > 1 && rowLastTileHeight > 0 && rowLastTileHeight < desiredTileHeight/2)
            {
                rowNbTiles--;
                desiredTileHeight = (source.PixelHeight + rowNbTiles - 1) / rowNbTiles;
            }

            _tileWidth = desiredTileWidth;
            _tileHeight = desiredTileHeight;
            _numTilesX = colNbTiles;
            _numTilesY = rowNbTiles;

            // Only the slot array is allocated here; no pixel memory exists until EnsureTiles
            // runs.
            _tiles = new IppImage[_numTilesX, _numTilesY];
        }
        
        public void EnsureTiles(Int32Rect sourceRect, bool initFromSource=true)
        {
            // The rect must lie inside the image, since indices past the grid fall outside the
            // array.
            int startX = sourceRect.X / _tileWidth;
            int endX = (sourceRect.Right() - 1) / _tileWidth;
            int startY = sourceRect.Y / _tileHeight;
            int endY = (sourceRect.Bottom() - 1) / _tileHeight;

            Int32Rect sourceRectBounds = new Int32Rect(0, 0, PixelWidth, PixelHeight);

            for (int y = startY; y <= endY; y++)
            {
                for (int x = startX; x <= endX; x++)
                {
                    // Existing tiles are kept unchanged, so initFromSource only affects tiles
                    // created in this call.
                    if (_tiles[x, y] == null)
                    {
                        Int32Rect tileRect = new Int32Rect(x*_tileWidth, y*_tileHeight, _tileWidth, _tileHeight);
                        tileRect = tileRect.Intersect(sourceRectBounds);

                        // With initFromSource the tile starts as a copy of that part of the
                        // source. Otherwise it is a new image of the tile's size in the source's
                        // format, with no padding.
                        if (initFromSource)
                            _tiles[x, y] = IppImage.Create(Source, tileRect);
                        else
                            _tiles[x, y] = new IppImage(
                                tileRect.Width,
                                tileRect.Height,
                                IPP.GetIppFormat(Source.Format),
                                new Int32Thickness(),
                                Source.Format.IsRGB());
                    }
                }
            }
        }
        
        /// <summary>
        /// Copies sourceRect of a buffer into the tiles with its top-left corner at
        /// (destinationX, destinationY); the tiles it reaches are first created from the source.
        /// </summary>
        public unsafe void WritePixels(Int32Rect sourceRect, IntPtr sourceBuffer, int sourceStride, int destinationX, int destinationY)
        {
            Int32Rect destinationRect = new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
            EnsureTiles(destinationRect);
            // Whole bytes per pixel, used in every offset below.
            int bytesPerPixel = Format.BitsPerPixel / 8;
            GetTiles(destinationRect, out int startX, out int startY, out int endX, out int endY);
            for (int ty = startY; ty <= endY; ty++)
            {
                for (int tx = startX; tx <= endX; tx++)
                {
                    Int32Rect tileRect = GetTileRect(tx, ty);
                    // part is the piece of the destination that lies in this tile, in image
                    // coordinates.
                    Int32Rect part = tileRect.Intersect(destinationRect);
                    if (!part.HasArea)
                        continue;
                    IppImage tile = _tiles[tx, ty]!;
                    int rowBytes = part.Width * bytesPerPixel;
                    for (int row = 0; row < part.Height; row++)
                    {
                        // The source offset moves as far as part has moved from the destination
                        // corner. Writing 100 pixels at X 200 over 256-pixel tiles puts 56 in tile
                        // 0 and 44 in tile 1, and tile 1's share is read from sourceRect.X + 56
                        // and written at its column 0.
                        byte* src = (byte*)sourceBuffer + (sourceRect.Y + part.Y - destinationY + row) * sourceStride + (sourceRect.X + part.X - destinationX) * bytesPerPixel;
                        // Tile rows are addressed with the tile's own stride, relative to its
                        // top-left pixel.
                        byte* dst = (byte*)tile.DangerousGetHandle() + (part.Y - tileRect.Y + row) * tile.Stride + (part.X - tileRect.X) * bytesPerPixel;
                        // sourceBuffer must hold every row of sourceRect at sourceStride, because
                        // its length is not checked here.
                        Buffer.MemoryCopy(src, dst, rowBytes, rowBytes);
                    }
                }
            }
        }

        protected override void DisposeManagedResources()
        {
            // Slots that were never created are null and skipped by the null check, and dropping
            // the array afterwards leaves no way to reach the tiles.
            _tiles.Cast<object>().ForEach(t => ((IppImage)t)?.Dispose());
            _tiles = null!;
        }
    }
}

/*
 * Divides the source into a grid of square tiles, each with a slot for its own pyramid. It also
 * converts between pyramid levels, scales, per-level tile sizes and the range of tiles a rectangle
 * touches. Tiles are created empty, with Pyramid starting null.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class TilePyramidBitmap : ChainedBitmap
    {
        public class Tile
        {
            public IppImage[] Pyramid;
        }

        private int _tileCountX;
        private int _tileCountY;

        private Tile[,] _tiles;

        private int _maxPyramidLevel;

        private int _tileSize;

        public TilePyramidBitmap(BitmapSource source, int tileSize = 256, int overlap = 0)
            : base(source)
        {
            _tileSize = tileSize;

            _tileCountX = (source.PixelWidth + tileSize - 1) / tileSize;
            _tileCountY = (source.PixelHeight + tileSize - 1) / tileSize;

            _tiles = new Tile[_tileCountX, _tileCountY];

            for (int x = 0; x < _tileCountX; ++x)
            {
                for (int y = 0; y < _tileCountY; ++y)
                {
                    _tiles[x, y] = new Tile();
                }
            }

            // Rounded log2 of the tile size, 8 for 256, which is the level at which a tile shrinks
            // to one pixel.
            _maxPyramidLevel = (int)Math.Round(Math.Log(tileSize) / Math.Log(2));
        }

        public double ScaleAtLevel(int level)
        {
            return Math.Pow(0.5, level);
        }

        public int LevelAtScale(double scale)
        {
            // The logarithm is truncated toward zero, so a scale of 0.3 (log2 about -1.74) gives
            // -1.
            return (int)Math.Log(scale, 2);
        }

        public int TileSizeAtLevel(int level)
        {
            // Halves once per level: 256 at level 2 is 64. From level 9 on it is 0, and
            // GetVisibleTiles then divides by zero.
            return _tileSize >> level;
        }

        public Int32Rect GetVisibleTiles(Int32Rect sourceRect, int level)
        {
            int offset = TileSizeAtLevel(level);

            int x1 = sourceRect.X / offset;
            int y1 = sourceRect.Y / offset;
            // The last covered pixel is Right() - 1, so a rectangle ending exactly on a tile edge
            // does not pull in the next tile. X = 100 with Right() 300 at tile size 256 gives
            // columns 0 to 1, width 2.
            int x2 = (sourceRect.Right() - 1) / offset;
            int y2 = (sourceRect.Bottom() - 1) / offset;

            return new Int32Rect(x1, y1, x2 - x1 + 1, y2 - y1 + 1);
        }
    }
}

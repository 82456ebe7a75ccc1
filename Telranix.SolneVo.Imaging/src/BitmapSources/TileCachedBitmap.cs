/*
 * Works out a tile grid for an image. The static helper and the constructor both split width and
 * height into tiles of about a desired size and fold a small last tile into the others. The
 * constructor keeps the grid along with the parallel flag. CopyCore carries these values over
 * during cloning, so Clone and CloneCurrentValue return a copy with the same grid.
 */
using Telranix.SolneVo.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class TileCachedBitmap : ChainedBitmap
    {
        private int _numTilesX;
        private int _numTilesY;
        private int _tileWidth;
        private int _tileHeight;
        private bool _isParallel;
        private int _progressPercentage;

        public event TypedEventHandler<TileCachedBitmap, int>? ProgressPercentageChanged;

        protected TileCachedBitmap() { }

        public static bool TrySubdivise(
            Int32Size size,
            int desiredTileWidth,
            int desiredTileHeight,
            out int tileWidth,
            out int tileHeight,
            out int tileCountX,
            out int tileCountY)
        {
            // Align the tiles
            int colLastTileWidth = (size.Width) % desiredTileWidth;
            // Ceiling division: 1000 pixels at 256 give 4 tiles, the last one 232 wide. A size of
            // 0 gives 0 tiles and a false result.
            tileCountX = (size.Width + desiredTileWidth - 1) / desiredTileWidth;

            int rowLastTileHeight = (size.Height) % desiredTileHeight;
            // Heights follow the same rule as widths. Both desired sizes must be above zero
            // because they are divisors.
            tileCountY = (size.Height + desiredTileHeight - 1) / desiredTileHeight;

            // Avoid too small tiles
            if (tileCountX > 1 && colLastTileWidth > 0 && colLastTileWidth < desiredTileWidth / 2)
            {
                // A last tile under half the desired width is merged away. For example, 1050
                // pixels at 256 first give 5 tiles with a 26-pixel last one, so the count drops to
                // 4 and the width becomes ceil(1050/4) = 263, which covers up to 1052.
                tileCountX--;
                desiredTileWidth = (size.Width + tileCountX - 1) / tileCountX;
            }

            if (tileCountY > 1 && rowLastTileHeight > 0 && rowLastTileHeight < desiredTileHeight / 2)
            {
                tileCountY--;
                desiredTileHeight = (size.Height + tileCountY - 1) / tileCountY;
            }

            // Give actual values to output
            tileWidth = desiredTileWidth;
            tileHeight = desiredTileHeight;

            // Determine if we actually need tiles
            return tileCountX * tileCountY > 1;
        }

        public TileCachedBitmap(BitmapSource source, int desiredTileWidth = 256, int desiredTileHeight = 256, bool isParallel = true)
            : base(source)
        {
            _isParallel = isParallel;

            // Align the tiles
            int colLastTileWidth = (source.PixelWidth) % desiredTileWidth;
            // Same split as TrySubdivise, applied to the source's pixel size.
            int colTilesNum = (source.PixelWidth + desiredTileWidth - 1) / desiredTileWidth;

            int rowLastTileHeight = (source.PixelHeight) % desiredTileHeight;
            int rowTilesNum = (source.PixelHeight + desiredTileHeight - 1) / desiredTileHeight;

            // Avoid too small tiles
            if (colTilesNum > 1 && colLastTileWidth > 0 && colLastTileWidth < desiredTileWidth / 2)
            {
                colTilesNum--;
                desiredTileWidth = (source.PixelWidth + colTilesNum - 1) / colTilesNum;
                colLastTileWidth = (source.PixelWidth) % desiredTileWidth;
            }

            if (rowTilesNum > 1 && rowLastTileHeight > 0 && rowLastTileHeight < desiredTileHeight / 2)
            {
                rowTilesNum--;
                desiredTileHeight = (source.PixelHeight + rowTilesNum - 1) / rowTilesNum;
                rowLastTileHeight = (source.PixelHeight) % desiredTileHeight;
            }

            // The grid is fixed here, and only CopyCore replaces it later.
            _tileWidth = desiredTileWidth;
            _tileHeight = desiredTileHeight;
            _numTilesX = colTilesNum;
            _numTilesY = rowTilesNum;
        }

        public new TileCachedBitmap Clone()
        {
            // The cast depends on the base clone creating a TileCachedBitmap and throws otherwise.
            return (TileCachedBitmap)base.Clone();
        }


        public new TileCachedBitmap CloneCurrentValue()
        {
            return (TileCachedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            // Base state is copied first, then the grid and the parallel flag; sourceBitmap must
            // be a TileCachedBitmap or the cast throws.
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            TileCachedBitmap sourceTileCachedBitmap = (TileCachedBitmap)sourceBitmap;
            _numTilesX = sourceTileCachedBitmap._numTilesX;
            _numTilesY = sourceTileCachedBitmap._numTilesY;
            _tileWidth = sourceTileCachedBitmap._tileWidth;
            _tileHeight = sourceTileCachedBitmap._tileHeight;
            _isParallel = sourceTileCachedBitmap._isParallel;
        }
    }
}

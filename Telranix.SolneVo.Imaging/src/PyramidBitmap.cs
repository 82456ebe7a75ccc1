/*
 * Splits the source into a grid of square tiles and offers a helper that crops two images to their
 * shared region after one is shifted. The tile array is only sized here, so every slot starts
 * null.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class PyramidBitmap : ChainedBitmap
    {
        int _tileCountX;
        int _tileCountY;
        int _tileWidth;
        int _tileHeight;
        int _overlap;

        IppImage[,] _tiles;

        public PyramidBitmap(BitmapSource source, int tileSize = 256, int tileOverlap = 8)
              : base(source)
        {
            // Ceiling division counts a partial edge tile: 1000 px with 256-px tiles gives (1000 +
            // 255) / 256 = 4.
            _tileCountX = (PixelWidth + tileSize - 1) / tileSize;
            _tileCountY = (PixelHeight + tileSize - 1) / tileSize;
            _tileWidth = tileSize;
            _tileHeight = tileSize;
            _overlap = tileOverlap;

            _tiles = new IppImage[_tileCountX, _tileCountY];
        }

        public IppImage[] Overlap(IppImage image1, IppImage image2, int tx, int ty, bool copyPixels = true)
        {
            Int32Rect bounds1 = image1.BoundsWithBorder;
            Int32Rect bounds2 = image2.BoundsWithBorder;
            // image2's bounds, borders included, are moved by (tx, ty) into image1's coordinates.
            // image2 is then cropped at that rectangle shifted back, so both crops cover the same
            // pixels. No overlap returns null.
            Int32Rect overlap = bounds1.Intersect(bounds2.Offset(tx, ty));

            if (overlap.IsEmpty)
            {
                return null;
            }

            return new[]
            {
                IppImage.Crop(image1, overlap, copyPixels),
                IppImage.Crop(image2, overlap.Offset(-tx, -ty), copyPixels)
            };
        }
    }
}

/*
 * Creates WriteableBitmapTile instances whose bitmap covers exactly the requested rect, with no
 * overlap, for code that takes an IBitmapTileFactory.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class WriteableBitmapTileFactory : IBitmapTileFactory<WriteableBitmapTile>
    {
        public WriteableBitmapTile Create(Int32Rect rect, PixelFormat pixelFormat, BitmapPalette palette)
        {
            return new WriteableBitmapTile(rect, pixelFormat, palette);
        }
    }
}

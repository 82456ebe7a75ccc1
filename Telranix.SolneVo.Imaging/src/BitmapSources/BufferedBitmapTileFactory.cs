/*
 * Creates BufferedBitmapTile instances with no overlap, so each store covers exactly the requested
 * rect, for code that takes an IBitmapTileFactory.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class BufferedBitmapTileFactory : IBitmapTileFactory<BufferedBitmapTile>
    {
        public BufferedBitmapTile Create(Int32Rect rect, PixelFormat pixelFormat, BitmapPalette palette)
        {
            return new BufferedBitmapTile(rect, pixelFormat, palette);
        }
    }
}

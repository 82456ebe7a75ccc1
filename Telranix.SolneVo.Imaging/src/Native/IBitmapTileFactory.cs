using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Creates the tiles of a TiledBitmap.
/// </summary>
public interface IBitmapTileFactory<T> where T : IBitmapTile
{
    T Create(Int32Rect rect, PixelFormat pixelFormat, BitmapPalette palette);
}

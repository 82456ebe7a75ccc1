/*
 * Copies a bitmap source into a MemoryBitmap, using widthAlignment and heightAlignment as the tile
 * size the buffer pads to.
 */
using System.Runtime.InteropServices.ComTypes;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public static class MemoryBitmapExtensions
    {
        public static MemoryBitmap AsMemoryBitmap(this System.Windows.Media.Imaging.BitmapSource source, int alignment = 16, int widthAlignment = 1, int heightAlignment = 1)
        {
            return new MemoryBitmap(source, alignment, new Int32Size(widthAlignment, heightAlignment));
        }
    }
}

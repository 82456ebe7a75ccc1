/*
 * Holds a cell size and two byte levels for a checkerboard, 128 and 255 by default, stored in
 * order c0 then c1 in a two-element array.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class CheckerboardBitmap : ChainedBitmap
    {
        protected CheckerboardBitmap()
        {
        }

        public CheckerboardBitmap(BitmapSource source, int size, byte c0 = 128, byte c1 = 255) : base(source)
        {
            m_Size = size;
            m_Colors = new byte[] { c0, c1 };
        }

        private int m_Size;
        private byte[] m_Colors;
    }
}

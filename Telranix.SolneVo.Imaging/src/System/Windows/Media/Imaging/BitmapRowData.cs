/*
 * Pairs a row index with that row's pixel array; both are plain read-write values, with no checks
 * on the index range or the array's length.
 */
namespace System.Windows.Media.Imaging
{
    public class BitmapRowData
    {
        private int _index;
        private Array _pixels;

        public BitmapRowData(int y, Array pixels)
        {
            Index = y;
            Pixels = pixels;
        }

        public int Index
        {
            get => _index;
            set => _index = value;
        }
        public Array Pixels
        {
            get => _pixels;
            set => _pixels = value;
        }

    }
}

/*
 * A mutable holder for one WriteableBitmap reference, which is null until Bitmap is set.
 */
using System.Windows.Media.Imaging;

namespace RemoveBg.Internal
{
    internal class WriteableBitmapHolder
    {
        private WriteableBitmap _bitmap;

        public WriteableBitmap Bitmap
        {
            get => _bitmap;
            set => _bitmap = value;
        }
    }
}

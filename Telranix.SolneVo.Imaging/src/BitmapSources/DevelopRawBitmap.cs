/*
 * Wraps a source bitmap in the chain and reports Rgb48 as its pixel format whatever the source's
 * format is, while pixel copies are passed straight through to the base class.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class DevelopRawBitmap : ChainedBitmap
    {
        private System.Windows.Media.PixelFormat _format;

        public DevelopRawBitmap(BitmapSource source)
            : base(source)
        {
            // Set only here, so Format reports Rgb48 for the object's whole lifetime.
            _format = System.Windows.Media.PixelFormats.Rgb48; //no matter what uses this must receive this
        }

        public override System.Windows.Media.PixelFormat Format
        {
            get
            {
                return _format;
            }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }
    }
}

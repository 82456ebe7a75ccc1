/*
 * Converts a source bitmap's pixels to a chosen format through IPP when they are copied, instead
 * of through WPF's conversion. It first skips past stacked conversion wrappers to the nearest
 * underlying source. It copies directly when that source already has the target format.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class IppFormatConvertedBitmap : ChainedBitmap
    {
        private PixelFormat _pixelFormat;

        public IppFormatConvertedBitmap(BitmapSource source, PixelFormat format)
            : base(source)
        {
            _pixelFormat = format;
        }

        public override PixelFormat Format
        {
            get { return _pixelFormat; }
        }

        public override string ToString()
        {
            return String.Format("IppFormatConvertedBitmap ({0} to {1})", Source.Format.ToString(), this.Format.ToString());
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            BitmapSource mySource = Source;

            // Nested conversions are collapsed. Every IppFormatConvertedBitmap is skipped. A
            // FormatConvertedBitmap is skipped unless its own source is palettized or CMYK; in
            // that case its WPF conversion is kept and used as the input.
            while (mySource is IppFormatConvertedBitmap || mySource is FormatConvertedBitmap)
            {
                var convertedBitmap = mySource as IppFormatConvertedBitmap;
                if (convertedBitmap != null)
                {
                    mySource = convertedBitmap.Source;
                    continue;
                }
                else
                {
                    var testBitmap = mySource as FormatConvertedBitmap;
                    if (testBitmap.Source.Format.IsPalettized() || testBitmap.Source.Format.IsCMYK())
                        break;

                    mySource = testBitmap.Source;
                }
            }

            if (mySource.Format == _pixelFormat)
            {
                mySource.CopyPixels(sourceRect, buffer, bufferSize, stride);
                return;
            }

            // The target format is passed in IPP's terms, along with whether IsRGB reports it as
            // an RGB format.
            mySource.ConvertPixels(sourceRect, buffer, bufferSize, stride, IPP.GetIppFormat(_pixelFormat), _pixelFormat.IsRGB());
        }

        new public IppFormatConvertedBitmap Clone()
        {
            return (IppFormatConvertedBitmap) base.Clone();
        }

        new public IppFormatConvertedBitmap CloneCurrentValue()
        {
            return (IppFormatConvertedBitmap) base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var customSource = (IppFormatConvertedBitmap) sourceBitmap;
            // _pixelFormat is private to this class, so the base copy cannot carry it. Without
            // this line, a copy made through CopyCore would lose the target format.
            _pixelFormat = customSource._pixelFormat;
        }
    }
}

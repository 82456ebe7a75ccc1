/*
 * Fills every requested region with one constant color and computes the pixels on demand instead
 * of reading a source. The constructor fixes size, format and color and sets 96 DPI. For Indexed8
 * it also builds a one-entry palette. CopyPixelsCore packs the color to match the format. Indexed8
 * gets palette index 0. Single-channel formats get a luma-weighted gray. Three- and four-channel
 * formats get per-channel values at 8-bit, 16-bit or float depth, with R and B swapped for BGR
 * layouts. CopyCore copies every field, so a clone produces the same image.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Telranix.SolneVo.Imaging
{
    public class ColoredBitmap : CustomBitmap
    {
        protected int _pixelWidth;
        protected int _pixelHeight;
        protected double _dpiX;
        protected double _dpiY;
        protected PixelFormat _pixelFormat;
        protected Color _color;

        BitmapPalette _palette;

        /// <summary>
        /// Leaves every field at its default until something assigns it, such as CopyCore.
        /// </summary>
        protected ColoredBitmap()
        {
        }

        public ColoredBitmap(int pixelWidth, int pixelHeight, Color color, PixelFormat destinationFormat)
        {
            _dpiX = 96d;
            _dpiY = 96f;

            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _pixelFormat = destinationFormat;

            _color = color;

            if (destinationFormat == PixelFormats.Indexed8)
            {
                _palette = new BitmapPalette(new List<Color> { _color });
            }
        }


        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            // The buffer holds only the requested rectangle, so the fill starts at the buffer's
            // origin and uses the rectangle's size.
            var rect = sourceRect.OffsetTo(0, 0);

            if (Format == PixelFormats.Indexed8)
            {
                // This fills every pixel with palette index 0.
                IPP.Set_8u_C1R(0, buffer, stride, rect);
                return;
            }

            // Channel and byte counts not handled below, such as two channels, leave the buffer
            // unwritten.
            int channels = Format.ChannelCount();
            int bytesPerChannel = Format.BytesPerChannel();
            bool isBGR = Format.IsBgr();

            // The weights 0.299, 0.587 and 0.114 are the Rec. 601 luma weights. Pure red gives
            // gray 0.299, which becomes 8-bit 77 after adding 0.5 and truncating.
            if (channels == 1)
            {
                // convert color to equivalent grayscale
                float gray = (_color.R * 0.299f + _color.G * 0.587f + _color.B * 0.114f) / 255f;

                if (bytesPerChannel == 1)
                {
                    IPP.Set_8u_C1R((byte)(gray * 255d + 0.5), buffer, stride, rect);
                }
                else if (bytesPerChannel == 2)
                {
                    IPP.Set_16u_C1R((ushort)(gray * 65535d + 0.5), buffer, stride, rect);
                }
                else if (bytesPerChannel == 4)
                {
                    // The float path stores gray as is, in the range 0 to 1.
                    IPP.Set_32f_C1R(gray, buffer, stride, rect);
                }
            }
            else if (channels == 3)
            {
                if (bytesPerChannel == 1)
                {
                    byte r = isBGR ? _color.B : _color.R;
                    byte g = _color.G;
                    byte b = isBGR ? _color.R : _color.B;

                    IPP.Set_8u_C3R(new byte[] { r, g, b }, buffer, stride, rect);
                }
                else if (bytesPerChannel == 2)
                {
                    // Multiplying by 257 maps 0–255 onto the full 0–65535 range, since 255 × 257 =
                    // 65535.
                    ushort r = (ushort)((isBGR ? _color.B : _color.R) * 257);
                    ushort g = (ushort)(_color.G * 257);
                    ushort b = (ushort)((isBGR ? _color.R : _color.B) * 257);

                    IPP.Set_16u_C3R(new ushort[] { r, g, b }, buffer, stride, rect);
                }
                else if (bytesPerChannel == 4)
                {
                    float r = (isBGR ? _color.B : _color.R) / 255f;
                    float g = _color.G / 255f;
                    float b = (isBGR ? _color.R : _color.B) / 255f;

                    IPP.Set_32f_C3R(new float[] { r, g, b }, buffer, stride, rect);
                }
            }
            else if (channels == 4)
            {
                // Only the four-channel paths write alpha, taken from _color.A. The three-channel
                // paths drop it.
                if (bytesPerChannel == 1)
                {
                    byte r = isBGR ? _color.B : _color.R;
                    byte g = _color.G;
                    byte b = isBGR ? _color.R : _color.B;
                    byte a = _color.A;

                    IPP.Set_8u_C4R(new byte[] { r, g, b, a }, buffer, stride, rect);
                }
                else if (bytesPerChannel == 2)
                {
                    ushort r = (ushort)((isBGR ? _color.B : _color.R) * 257);
                    ushort g = (ushort)(_color.G * 257);
                    ushort b = (ushort)((isBGR ? _color.R : _color.B) * 257);
                    ushort a = (ushort)(_color.A * 257);

                    IPP.Set_16u_C4R(new ushort[] { r, g, b, a }, buffer, stride, rect);
                }
                else if (bytesPerChannel == 4)
                {
                    float r = (isBGR ? _color.B : _color.R) / 255f;
                    float g = _color.G / 255f;
                    float b = (isBGR ? _color.R : _color.B) / 255f;
                    float a = _color.A / 255f;

                    IPP.Set_32f_C4R(new float[] { r, g, b, a }, buffer, stride, rect);
                }
            }
        }


        #region Freezable

        /// <summary>
        /// All state is set at construction and copied here, so a clone fills the same image.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The cast throws InvalidCastException if the source is not a ColoredBitmap. The
            // palette reference is shared with the clone.
            ColoredBitmap source = (ColoredBitmap)sourceBitmap;
            _pixelWidth = source._pixelWidth;
            _pixelHeight = source._pixelHeight;
            _dpiX = source._dpiX;
            _dpiY = source._dpiY;
            _pixelFormat = source._pixelFormat;
            _color = source._color;
            _palette = source._palette;
        }

        /// <summary>
        /// Reports that freezing succeeds in every case, whether only checking or actually
        /// freezing.
        /// </summary>
        protected override bool FreezeCore(bool isChecking)
        {
            return true;
        }

        #endregion

        #region BitmapSource

        /// <summary>
        /// Pixels are computed when requested, so there is never a pending download.
        /// </summary>
        public override bool IsDownloading => false;
        public override int PixelWidth => _pixelWidth;
        public override int PixelHeight => _pixelHeight;
        public override double DpiX => _dpiX;
        public override double DpiY => _dpiY;
        public override PixelFormat Format => _pixelFormat;
        public override BitmapPalette Palette => _palette;
        #endregion
    }
}

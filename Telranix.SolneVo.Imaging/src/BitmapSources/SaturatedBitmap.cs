/*
 * Fills the buffer with the source pixels through the base copy, then works out the channel count,
 * bytes per channel, bytes per pixel and alpha for the format, and the tile rectangle placed at
 * the origin.
 */
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class SaturatedBitmap : ChainedBitmap
    {
        public SaturatedBitmap(BitmapSource source)
          : base(source) { }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            int channelCount = Format.ChannelCount();
            int bytesPerChannel = Format.BytesPerChannel();
            int bytesPerPixel = channelCount * bytesPerChannel;
            bool hasAlpha = Format.HasAlpha();

            // The buffer holds only the requested tile, so the rectangle keeps its size but starts
            // at (0, 0).
            Int32Rect workRectInImage = sourceRect.OffsetTo(0, 0);


        }
    }
}

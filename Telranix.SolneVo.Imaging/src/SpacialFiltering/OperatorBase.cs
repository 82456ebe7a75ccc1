/*
 * Base for image operators that work in place. It raises progress events, blends bytes by a mask
 * weight, and walks a rectangle of the pixel buffer with FilterPixels, letting a subclass callback
 * change each pixel. Subclasses implement one FilterInPlace overload per mask type.
 * GetFiltredImage runs these on the result of sourceData.Clone() and returns it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    public abstract class OperatorBase
    {
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        /// <summary>
        /// Entry b + 256·a holds round(a·b/255), the product of two bytes scaled back to 0..255;
        /// for example, a = b = 128 gives 64.
        /// </summary>
        protected readonly byte[] Blend;
        public OperatorBase()
        {
            Blend = new byte[256 * 256];
            for (var a = 0; a < 256; a++)
            {
                for (var b = 0; b < 256; b++)
                {
                    Blend[b + (a << 8)] =
                        (byte)Math.Round((b * a) / 255d);
                }
            }
        }
        public byte DoBlend(byte a, byte b, byte mask)
        {
            // Moves linearly from a toward b by mask/255. Mask 0 returns a, mask 255 returns b,
            // and a=100, b=200, mask=128 give 150.
            return (byte)Math.Round(a + ((b - a) * (mask / 255d)));
        }
        protected void RaiseProgressChanged(int percentComplete)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(percentComplete));
        }
        /// <summary>
        /// Changes one pixel in place (3 bytes, or 4 with alpha).
        /// </summary>
        protected unsafe delegate void PixelFilter(byte* pixel);

        /// <summary>
        /// Runs filter on every pixel of the region. With a mask (one byte per region pixel, read
        /// from maskBuffer with maskStride; IntPtr.Zero for none) each changed byte is blended with
        /// the original by the mask weight, and pixels of weight 0 are skipped.
        /// </summary>
        protected unsafe void FilterPixels(SourceData sourceData, Int32Rect? regionOfInterest, IntPtr maskBuffer, int maskStride, PixelFilter filter)
        {
            int stride = ((BitmapSource)sourceData).BufferStride();
            int bytesPerPixel = sourceData.Format.BytesPerPixel();
            Int32Rect roi = regionOfInterest ?? new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
            int pixelStep = sourceData.Format.HasAlpha() ? 4 : 3;
            // Four stack bytes, enough for the largest pixelStep, hold the pixel before filtering;
            // they are allocated once, outside the loops.
            byte* original = stackalloc byte[4];
            for (int y = 0; y < roi.Height; y++)
            {
                // Each image row starts at the region's left edge, but the mask row is taken from
                // y alone, so mask coordinates are relative to the region.
                byte* pixel = (byte*)sourceData.Buffer + (roi.Y + y) * stride + roi.X * bytesPerPixel;
                byte* mask = maskBuffer == IntPtr.Zero ? null : (byte*)maskBuffer + y * maskStride;
                // The pointer advances by the format's full pixel size, while pixelStep limits how
                // many bytes are saved and blended.
                for (int x = 0; x < roi.Width; x++, pixel += bytesPerPixel)
                {
                    if (mask == null)
                    {
                        filter(pixel);
                        continue;
                    }
                    byte weight = mask[x];
                    // Weight 0 would blend back to the original, so the filter is not called for
                    // that pixel.
                    if (weight == 0)
                    {
                        continue;
                    }
                    for (int c = 0; c < pixelStep; c++)
                    {
                        original[c] = pixel[c];
                    }
                    filter(pixel);
                    for (int c = 0; c < pixelStep; c++)
                    {
                        pixel[c] = DoBlend(original[c], pixel[c], weight);
                    }
                }
            }
        }

        public abstract void FilterInPlace(SourceData sourceData, System.Windows.Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask);
        public SourceData GetFiltredImage(SourceData sourceData, System.Windows.Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
        {
            // The operator works on the clone, and that clone is what the method returns.
            SourceData filtredPixelData = sourceData.Clone();
            FilterInPlace(filtredPixelData, regionOfInterest, binaryMask);
            return filtredPixelData;
        }
        public abstract void FilterInPlace(SourceData sourceData, System.Windows.Int32Rect? regionOfInterest, AdjustmentsMask binaryMask);
        public SourceData GetFiltredImage(SourceData sourceData, System.Windows.Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
        {
            SourceData filtredPixelData = sourceData.Clone();
            FilterInPlace(filtredPixelData, regionOfInterest, binaryMask);
            return filtredPixelData;
        }
    }
}

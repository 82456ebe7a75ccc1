/*
 * Blurs a rectangle of an image in place with a Gaussian kernel, optionally weighted by one of two
 * mask types. A normalized one-dimensional kernel is built from Sigma. The rectangle's rows, plus
 * a margin above and below, are blurred horizontally into a float buffer, and that buffer is then
 * blurred vertically into bytes. FilterPixels writes the result back, blending by the mask where
 * one is given.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    public partial class GaussianBlurFilter : SpacialFilteringOperator
    {
        public GaussianBlurFilter()
        {
            Sigma = 2.0;
        }

        /// <summary>
        /// Standard deviation of the blur in pixels; the kernel reaches 3 sigma on each side.
        /// </summary>
        public double Sigma { get; set; }

        public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
        {
            // A missing mask becomes IntPtr.Zero with stride 0, which FilterPixels treats as no
            // mask.
            Blur(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.Stride ?? 0);
        }

        public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
        {
            Blur(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.BufferStride ?? 0);
        }

        /// <summary>
        /// Separable blur of the region's colour channels and alpha. Neighbours outside the region
        /// are read from the image, and the image edge is repeated.
        /// </summary>
        private unsafe void Blur(SourceData sourceData, Int32Rect? regionOfInterest, IntPtr maskBuffer, int maskStride)
        {
            int width = sourceData.PixelWidth;
            int height = sourceData.PixelHeight;
            int stride = ((BitmapSource)sourceData).BufferStride();
            int bytesPerPixel = sourceData.Format.BytesPerPixel();
            // Only the first three or four bytes of each pixel are blurred, while bytesPerPixel
            // still sets the step between pixels.
            int channels = sourceData.Format.HasAlpha() ? 4 : 3;
            Int32Rect roi = regionOfInterest ?? new Int32Rect(0, 0, width, height);
            // A non-positive Sigma or an empty region leaves the image unchanged.
            if (Sigma <= 0.0 || roi.Width <= 0 || roi.Height <= 0)
            {
                return;
            }

            // Sigma 2.0 gives radius 6 and a 13-tap kernel, and Sigma 0.4 gives radius 2.
            int radius = (int)Math.Ceiling(3.0 * Sigma);
            float[] kernel = new float[2 * radius + 1];
            float sum = 0f;
            for (int i = -radius; i <= radius; i++)
            {
                kernel[i + radius] = (float)Math.Exp(-i * i / (2.0 * Sigma * Sigma));
                sum += kernel[i + radius];
            }
            // Dividing by the sum makes the weights add up to 1, so flat areas keep their value.
            for (int i = 0; i < kernel.Length; i++)
            {
                kernel[i] /= sum;
            }

            // Horizontal pass over the rows the vertical pass needs.
            int top = Math.Max(0, roi.Y - radius);
            // The margin of radius rows is clipped to the image, and bottom is exclusive. For
            // example, roi.Y 0, height 10 and radius 6 buffer rows 0 to 15 when the image is at
            // least 16 rows tall.
            int bottom = Math.Min(height, roi.Y + roi.Height + radius);
            // The buffer holds one float per region column and channel for each buffered row.
            // Fractions are kept until the second pass, and the zeroed start lets += accumulate.
            float[] horizontal = new float[(bottom - top) * roi.Width * channels];
            byte* buffer = (byte*)sourceData.Buffer;
            for (int y = top; y < bottom; y++)
            {
                byte* row = buffer + y * stride;
                for (int x = 0; x < roi.Width; x++)
                {
                    int index = ((y - top) * roi.Width + x) * channels;
                    for (int k = -radius; k <= radius; k++)
                    {
                        // Columns beyond the image clamp to the first or last column, so the edge
                        // repeats. Columns outside the region but inside the image are read as
                        // they are.
                        int sx = Math.Min(width - 1, Math.Max(0, roi.X + x + k));
                        for (int c = 0; c < channels; c++)
                        {
                            horizontal[index + c] += row[sx * bytesPerPixel + c] * kernel[k + radius];
                        }
                    }
                }
            }

            byte[] blurred = new byte[roi.Width * roi.Height * channels];
            for (int y = 0; y < roi.Height; y++)
            {
                for (int x = 0; x < roi.Width; x++)
                {
                    for (int c = 0; c < channels; c++)
                    {
                        float value = 0f;
                        for (int k = -radius; k <= radius; k++)
                        {
                            // Rows clamp to the buffered range, which is cut short only at the
                            // image edge, so this repeats the top or bottom row there.
                            int sy = Math.Min(bottom - 1, Math.Max(top, roi.Y + y + k));
                            value += horizontal[((sy - top) * roi.Width + x) * channels + c] * kernel[k + radius];
                        }
                        // Adding 0.5 before the cast rounds to the nearest value, and the clamp
                        // keeps float error inside 0..255.
                        blurred[(y * roi.Width + x) * channels + c] = (byte)Math.Min(255f, Math.Max(0f, value + 0.5f));
                    }
                }
            }

            // The whole blur is computed from the unmodified image before any write, so written
            // pixels never feed into their neighbours.
            FilterPixels(sourceData, roi, maskBuffer, maskStride, pixel =>
            {
                // The pointer offset is turned back into image row and column, then into
                // region-relative ones. With stride 400 and 4 bytes per pixel, offset 1208 gives
                // row 3, column 2.
                long offset = pixel - buffer;
                int y = (int)(offset / stride) - roi.Y;
                int x = (int)(offset % stride) / bytesPerPixel - roi.X;
                int index = (y * roi.Width + x) * channels;
                for (int c = 0; c < channels; c++)
                {
                    pixel[c] = blurred[index + c];
                }
            });
        }
    }
}

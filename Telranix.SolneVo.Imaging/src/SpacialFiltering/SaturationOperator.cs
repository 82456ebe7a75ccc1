/*
 * Raises or lowers colour saturation in place by moving each of a pixel's first three bytes away
 * from or toward its luminance by the factor 1 + Intensity, clamped to 0..255. The region of
 * interest is walked row by row, and with a mask the adjusted colour is blended with the original
 * by each mask byte, skipping weight 0. The two overloads differ only in how the mask stride is
 * read.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    /// <summary>
    /// Change the saturation of a source.
    /// </summary>
    public class SaturationOperator : OperatorBase
    {
        /// <summary>
        /// Added to 1 to scale each channel's distance from luminance: 0 leaves the colour as it
        /// is, -1 turns it gray, and positive values saturate.
        /// </summary>
        public float Intensity { get; set; }


        /// <summary>
        /// The default 0.25 scales each channel's distance from luminance by 1.25.
        /// </summary>
        public SaturationOperator()
        {
            Intensity = 0.25f;
        }

        public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
        {
            byte* buffer = (byte*)sourceData.Buffer;
            int stride = ((BitmapSource)sourceData).BufferStride();
            int bytesPerPixel = sourceData.Format.BytesPerPixel();
            Int32Rect roi = regionOfInterest ?? new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
            byte* pixel = buffer + roi.X * bytesPerPixel + roi.Y * stride;
            // After a row the pointer has advanced roi.Width pixels; adding rowPadding lands it on
            // the region's start column one stride below.
            int rowPadding = stride - roi.Width * bytesPerPixel;
            // Steps one whole pixel at a time; only the first three bytes of a pixel are changed,
            // so alpha is preserved.
            int pixelStep = bytesPerPixel;

            if (binaryMask is not null)
            {
                for (int y = 0; y < roi.Height; y++)
                {
                    byte* mask = (byte*)binaryMask.Buffer + y * ((BitmapSource)binaryMask).BufferStride();
                    for (int x = 0; x < roi.Width; x++)
                    {
                        byte weight = *mask++;
                        if (weight != 0)
                        {
                            // Weights 0.11, 0.59 and 0.3 on bytes 0, 1 and 2, the same as
                            // GrayscaleOperator; the cast truncates the fraction.
                            byte luminance = (byte)(pixel[0] * 0.11 + pixel[1] * 0.59 + pixel[2] * 0.3);
                            // For bytes (100, 150, 200), luminance 159.5 truncates to 159, and
                            // with Intensity 0.25 the channels become 85.25, 147.75 and 210.25,
                            // stored as 85, 147 and 210. A channel of 250 against luminance 100
                            // would reach 287.5 and is clamped to 255.
                            float first = Math.Min(255f, Math.Max(0f, luminance + (pixel[0] - luminance) * (1f + Intensity)));
                            float second = Math.Min(255f, Math.Max(0f, luminance + (pixel[1] - luminance) * (1f + Intensity)));
                            float third = Math.Min(255f, Math.Max(0f, luminance + (pixel[2] - luminance) * (1f + Intensity)));
                            // Reached only for nonzero weights; DoBlend takes the original byte,
                            // the adjusted byte and the mask weight.
                            pixel[0] = DoBlend(pixel[0], (byte)first, weight);
                            pixel[1] = DoBlend(pixel[1], (byte)second, weight);
                            pixel[2] = DoBlend(pixel[2], (byte)third, weight);
                        }

                        pixel += pixelStep;
                    }

                    pixel += rowPadding;
                }

                // Returning here keeps the unmasked loop below from adjusting the region a second
                // time.
                return;
            }

            for (int y = 0; y < roi.Height; y++)
            {
                for (int x = 0; x < roi.Width; x++)
                {
                    byte luminance = (byte)(pixel[0] * 0.11 + pixel[1] * 0.59 + pixel[2] * 0.3);
                    float first = Math.Min(255f, Math.Max(0f, luminance + (pixel[0] - luminance) * (1f + Intensity)));
                    float second = Math.Min(255f, Math.Max(0f, luminance + (pixel[1] - luminance) * (1f + Intensity)));
                    float third = Math.Min(255f, Math.Max(0f, luminance + (pixel[2] - luminance) * (1f + Intensity)));
                    // The cast drops the fraction of the clamped value, which is never negative.
                    pixel[0] = (byte)first;
                    pixel[1] = (byte)second;
                    pixel[2] = (byte)third;
                    pixel += pixelStep;
                }

                pixel += rowPadding;
            }
        }

        public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
        {
            byte* buffer = (byte*)sourceData.Buffer;
            int stride = ((BitmapSource)sourceData).BufferStride();
            int bytesPerPixel = sourceData.Format.BytesPerPixel();
            Int32Rect roi = regionOfInterest ?? new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
            byte* pixel = buffer + roi.X * bytesPerPixel + roi.Y * stride;
            int rowPadding = stride - roi.Width * bytesPerPixel;
            int pixelStep = bytesPerPixel;

            if (binaryMask != null)
            {
                for (int y = 0; y < roi.Height; y++)
                {
                    // Same walk as the other overload, but AdjustmentsMask exposes its stride as a
                    // property instead of through the BitmapSource cast.
                    byte* mask = (byte*)binaryMask.Buffer + y * binaryMask.BufferStride;
                    for (int x = 0; x < roi.Width; x++)
                    {
                        byte weight = *mask++;
                        if (weight != 0)
                        {
                            byte luminance = (byte)(pixel[0] * 0.11 + pixel[1] * 0.59 + pixel[2] * 0.3);
                            float first = Math.Min(255f, Math.Max(0f, luminance + (pixel[0] - luminance) * (1f + Intensity)));
                            float second = Math.Min(255f, Math.Max(0f, luminance + (pixel[1] - luminance) * (1f + Intensity)));
                            float third = Math.Min(255f, Math.Max(0f, luminance + (pixel[2] - luminance) * (1f + Intensity)));
                            pixel[0] = DoBlend(pixel[0], (byte)first, weight);
                            pixel[1] = DoBlend(pixel[1], (byte)second, weight);
                            pixel[2] = DoBlend(pixel[2], (byte)third, weight);
                        }

                        pixel += pixelStep;
                    }

                    pixel += rowPadding;
                }

                return;
            }

            for (int y = 0; y < roi.Height; y++)
            {
                for (int x = 0; x < roi.Width; x++)
                {
                    byte luminance = (byte)(pixel[0] * 0.11 + pixel[1] * 0.59 + pixel[2] * 0.3);
                    float first = Math.Min(255f, Math.Max(0f, luminance + (pixel[0] - luminance) * (1f + Intensity)));
                    float second = Math.Min(255f, Math.Max(0f, luminance + (pixel[1] - luminance) * (1f + Intensity)));
                    float third = Math.Min(255f, Math.Max(0f, luminance + (pixel[2] - luminance) * (1f + Intensity)));
                    pixel[0] = (byte)first;
                    pixel[1] = (byte)second;
                    pixel[2] = (byte)third;
                    pixel += pixelStep;
                }

                pixel += rowPadding;
            }
        }
    }
}

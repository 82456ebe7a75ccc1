/*
 * Inverts the first three bytes of each pixel inside a region of interest, in place, as 255 minus
 * the value, using the whole image when no region is given. With a mask, the inverted colour is
 * blended with the original by each mask byte through DoBlend, and pixels with weight 0 are
 * skipped. The two overloads differ only in how the mask stride is read.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    /// <summary>
    /// Invert the pixel data of a source.
    /// </summary>
    public class InvertOperator : OperatorBase
    {
        public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
        {
            byte* buffer = (byte*)sourceData.Buffer;
            int stride = ((BitmapSource)sourceData).BufferStride();
            int bytesPerPixel = sourceData.Format.BytesPerPixel();
            Int32Rect roi = regionOfInterest ?? new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
            // Points at the region's top-left pixel; after a row the pointer has moved roi.Width
            // pixels, and adding rowPadding brings it to the next row's start column, one stride
            // in total. With stride 400, 4 bytes per pixel and a 50-pixel region, rowPadding is
            // 200.
            byte* pixel = buffer + roi.X * bytesPerPixel + roi.Y * stride;
            // Skips the bytes outside the region on each row, including any stride padding.
            int rowPadding = stride - roi.Width * bytesPerPixel;
            // Steps one whole pixel at a time, so only the first three bytes of each pixel
            // change.
            int pixelStep = bytesPerPixel;

            if (binaryMask is not null)
            {
                for (int y = 0; y < roi.Height; y++)
                {
                    // The mask is read from its own first row and column, so mask byte (x, y)
                    // governs image pixel (roi.X + x, roi.Y + y); the mask row pointer is
                    // recomputed from its stride on each row rather than advanced.
                    byte* mask = (byte*)binaryMask.Buffer + y * ((BitmapSource)binaryMask).BufferStride();
                    for (int x = 0; x < roi.Width; x++)
                    {
                        byte weight = *mask++;
                        if (weight != 0)
                        {
                            pixel[0] = DoBlend(pixel[0], (byte)(255 - pixel[0]), weight);
                            pixel[1] = DoBlend(pixel[1], (byte)(255 - pixel[1]), weight);
                            pixel[2] = DoBlend(pixel[2], (byte)(255 - pixel[2]), weight);
                        }

                        pixel += pixelStep;
                    }

                    pixel += rowPadding;
                }

                // Returning here keeps the unmasked loop below from inverting the region a second
                // time.
                return;
            }

            for (int y = 0; y < roi.Height; y++)
            {
                for (int x = 0; x < roi.Width; x++)
                {
                    // Inversion is its own inverse: 200 becomes 55, and 55 becomes 200 again.
                    pixel[0] = (byte)(255 - pixel[0]);
                    pixel[1] = (byte)(255 - pixel[1]);
                    pixel[2] = (byte)(255 - pixel[2]);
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
                    // property.
                    byte* mask = (byte*)binaryMask.Buffer + y * binaryMask.BufferStride;
                    for (int x = 0; x < roi.Width; x++)
                    {
                        byte weight = *mask++;
                        if (weight != 0)
                        {
                            pixel[0] = DoBlend(pixel[0], (byte)(255 - pixel[0]), weight);
                            pixel[1] = DoBlend(pixel[1], (byte)(255 - pixel[1]), weight);
                            pixel[2] = DoBlend(pixel[2], (byte)(255 - pixel[2]), weight);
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
                    pixel[0] = (byte)(255 - pixel[0]);
                    pixel[1] = (byte)(255 - pixel[1]);
                    pixel[2] = (byte)(255 - pixel[2]);
                    pixel += pixelStep;
                }

                pixel += rowPadding;
            }
        }
    }
}

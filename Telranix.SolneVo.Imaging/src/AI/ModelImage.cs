using System;
using System.IO;
using System.Linq;
using Microsoft.ML.OnnxRuntime;

namespace Telranix.SolneVo.Imaging.AI
{
    /// <summary>
    /// Shared pieces of the ONNX models: locating the model file, reading 8-bit pixels into planar
    /// float tensors and writing float planes back as 8-bit masks, with bilinear resampling.
    /// </summary>
    internal static class ModelImage
    {
        /// <summary>
        /// A directory gives the file defaultFileName in it, a file is taken as it is; a missing
        /// file throws FileNotFoundException.
        /// </summary>
        internal static string ResolveModelFile(string path, string defaultFileName)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            string file = Directory.Exists(path) ? Path.Combine(path, defaultFileName) : path;
            if (!File.Exists(file))
                throw new FileNotFoundException($"Model file '{file}' not found.", file);
            return file;
        }

        /// <summary>
        /// Bytes per pixel guessed from a row: the integer ratio of stride and width (1 to 4). Rows
        /// padded to 64 bytes make narrow images ambiguous, so a caller that knows its layout
        /// passes it instead.
        /// </summary>
        internal static int BytesPerPixel(int stride, int width)
        {
            return System.Math.Max(1, System.Math.Min(4, System.Math.Abs(stride) / System.Math.Max(1, width)));
        }

        /// <summary>
        /// Height and width the model's first input wants ([N, C, H, W]); free dimensions take the
        /// given defaults.
        /// </summary>
        internal static void GetInputSize(NodeMetadata input, int defaultWidth, int defaultHeight, out int width, out int height)
        {
            int[] dims = input.Dimensions;
            height = dims.Length >= 4 && dims[2] > 0 ? dims[2] : defaultHeight;
            width = dims.Length >= 4 && dims[3] > 0 ? dims[3] : defaultWidth;
        }

        /// <summary>
        /// Planar RGB (3 x height x width) in 0..1, resampled to width x height. For 3-byte pixels
        /// bgr tells the byte order; 4-byte pixels are BGRA; 1-byte pixels are gray.
        /// </summary>
        internal static unsafe float[] ReadRgb(IntPtr buffer, int stride, int bpp, int sourceWidth, int sourceHeight, bool bgr, int width, int height)
        {
            bool reversed = bpp == 4 || (bpp == 3 && bgr);
            float[] planes = new float[3 * width * height];
            int plane = width * height;
            for (int y = 0; y < height; y++)
            {
                double sy = System.Math.Max(0.0, (y + 0.5) * sourceHeight / height - 0.5);
                int y0 = System.Math.Min((int)sy, sourceHeight - 1);
                int y1 = System.Math.Min(y0 + 1, sourceHeight - 1);
                float fy = (float)(sy - y0);
                byte* row0 = (byte*)buffer + (long)y0 * stride;
                byte* row1 = (byte*)buffer + (long)y1 * stride;
                for (int x = 0; x < width; x++)
                {
                    double sx = System.Math.Max(0.0, (x + 0.5) * sourceWidth / width - 0.5);
                    int x0 = System.Math.Min((int)sx, sourceWidth - 1);
                    int x1 = System.Math.Min(x0 + 1, sourceWidth - 1);
                    float fx = (float)(sx - x0);
                    for (int c = 0; c < 3; c++)
                    {
                        int channel = bpp < 3 ? 0 : (reversed ? 2 - c : c);
                        float top = row0[x0 * bpp + channel] * (1 - fx) + row0[x1 * bpp + channel] * fx;
                        float bottom = row1[x0 * bpp + channel] * (1 - fx) + row1[x1 * bpp + channel] * fx;
                        planes[c * plane + y * width + x] = (top * (1 - fy) + bottom * fy) / 255f;
                    }
                }
            }
            return planes;
        }

        /// <summary>
        /// Normalizes planar RGB in place with the ImageNet mean and deviation.
        /// </summary>
        internal static void NormalizeImageNet(float[] planes)
        {
            float[] mean = { 0.485f, 0.456f, 0.406f };
            float[] std = { 0.229f, 0.224f, 0.225f };
            int plane = planes.Length / 3;
            for (int i = 0; i < planes.Length; i++)
            {
                int c = i / plane;
                planes[i] = (planes[i] - mean[c]) / std[c];
            }
        }

        /// <summary>
        /// Bilinear resampling of one float plane.
        /// </summary>
        internal static float[] Resize(float[] values, int sourceWidth, int sourceHeight, int width, int height)
        {
            if (sourceWidth == width && sourceHeight == height)
                return values;
            float[] result = new float[width * height];
            for (int y = 0; y < height; y++)
            {
                double sy = System.Math.Max(0.0, (y + 0.5) * sourceHeight / height - 0.5);
                int y0 = System.Math.Min((int)sy, sourceHeight - 1);
                int y1 = System.Math.Min(y0 + 1, sourceHeight - 1);
                float fy = (float)(sy - y0);
                for (int x = 0; x < width; x++)
                {
                    double sx = System.Math.Max(0.0, (x + 0.5) * sourceWidth / width - 0.5);
                    int x0 = System.Math.Min((int)sx, sourceWidth - 1);
                    int x1 = System.Math.Min(x0 + 1, sourceWidth - 1);
                    float fx = (float)(sx - x0);
                    float top = values[y0 * sourceWidth + x0] * (1 - fx) + values[y0 * sourceWidth + x1] * fx;
                    float bottom = values[y1 * sourceWidth + x0] * (1 - fx) + values[y1 * sourceWidth + x1] * fx;
                    result[y * width + x] = top * (1 - fy) + bottom * fy;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes values in 0..1 as an 8-bit plane.
        /// </summary>
        internal static unsafe void WriteMask(float[] values, int width, int height, IntPtr buffer, int stride)
        {
            for (int y = 0; y < height; y++)
            {
                byte* row = (byte*)buffer + (long)y * stride;
                for (int x = 0; x < width; x++)
                {
                    float v = values[y * width + x];
                    row[x] = (byte)System.Math.Round(System.Math.Max(0f, System.Math.Min(1f, v)) * 255f);
                }
            }
        }

        /// <summary>
        /// Stretches values to 0..1 between their minimum and maximum.
        /// </summary>
        internal static void NormalizeMinMax(float[] values)
        {
            float min = values.Min();
            float max = values.Max();
            float range = max - min;
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = range > 1e-6f ? (values[i] - min) / range : 0f;
            }
        }
    }
}

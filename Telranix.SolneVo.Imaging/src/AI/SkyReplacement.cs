/*
 * Runs a sky segmentation model with ONNX Runtime and writes an 8-bit foreground mask. The
 * constructor opens the session that every Segment call reuses, and Dispose releases it. Segment
 * scales the image to the model's input size, normalizes it and runs the model. It turns the
 * output into a per-pixel sky probability and resizes that to the image. It can then refine the
 * probabilities with a guided filter over the image's luminance, and finally inverts them so that
 * sky becomes 0 and foreground 255.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace Telranix.SolneVo.Imaging.AI
{
    /// <summary>
    /// The sky segmentation model, run with ONNX Runtime from "skyreplacement.model" in the models
    /// directory (or from the file given).
    /// </summary>
    public class SkyReplacement : IDisposable
    {
        public const string ModelFileName = "skyreplacement.model";

        public enum PostProcessing
        {
            /// <summary>The model's mask, resized to the image.</summary>
            NONE,
            /// <summary>The mask is also guided-filtered with the image so its edges follow the image's.</summary>
            Refine
        }

        /// <summary>
        /// Created once in the constructor and shared by every Segment call until Dispose.
        /// </summary>
        private readonly InferenceSession _session;

        public SkyReplacement(string modelPath)
        {
            _session = new InferenceSession(ModelImage.ResolveModelFile(modelPath, ModelFileName));
        }

        /// <summary>
        /// Segments src (8-bit RGB, or BGRA for 4-byte pixels) into the 8-bit foreground mask the
        /// sky module reads as alpha: 0 is sky, 255 foreground.
        /// </summary>
        public void Segment(IntPtr src, int srcStride, int width, int height, IntPtr mask, int maskStride, PostProcessing postProcessing)
        {
            // The model's first input decides the tensor name and, through GetInputSize, the size
            // the image is scaled to.
            var input = _session.InputMetadata.First();
            ModelImage.GetInputSize(input.Value, width, height, out int modelWidth, out int modelHeight);

            float[] planes = ModelImage.ReadRgb(src, srcStride, ModelImage.BytesPerPixel(srcStride, width), width, height, false, modelWidth, modelHeight);
            ModelImage.NormalizeImageNet(planes);
            var tensor = new DenseTensor<float>(planes, new[] { 1, 3, modelHeight, modelWidth });

            float[] sky;
            int outWidth, outHeight;
            using (var results = _session.Run(new List<NamedOnnxValue> { NamedOnnxValue.CreateFromTensor(input.Key, tensor) }))
            {
                var output = results.First().AsTensor<float>();
                outHeight = output.Dimensions[output.Rank - 2];
                outWidth = output.Dimensions[output.Rank - 1];
                // One output plane covers the spatial size only, so the flat output divided by it
                // gives the plane count: an output of 1x2x320x320 gives plane = 102400 and classes
                // = 2.
                int plane = outWidth * outHeight;
                float[] values = output.ToArray();
                int classes = values.Length / plane;
                sky = new float[plane];
                // A single plane whose values all lie in 0..1 is read as probabilities, any other as logits.
                bool logits = classes < 2 && values.Take(plane).Any(v => v < 0f || v > 1f);
                for (int i = 0; i < plane; i++)
                {
                    // For two classes, the sigmoid of (sky - other) equals the softmax of sky. For
                    // example, other = 1 and sky = 3 give 1 / (1 + e^-2), about 0.88.
                    if (classes >= 2)
                    {
                        // Two classes (other, sky): the softmax probability of sky.
                        sky[i] = 1f / (1f + (float)System.Math.Exp(values[i] - values[plane + i]));
                    }
                    else
                    {
                        float v = values[i];
                        // Logits go through a sigmoid; probabilities are kept as they are.
                        sky[i] = logits ? 1f / (1f + (float)System.Math.Exp(-v)) : v;
                    }
                }
            }

            // Probabilities are resized before refinement, so the guided filter and the mask both
            // work at the image's full size.
            sky = ModelImage.Resize(sky, outWidth, outHeight, width, height);
            if (postProcessing == PostProcessing.Refine)
            {
                // Read again at full size, without normalization, as three consecutive planes R, G
                // and B of width*height values each.
                float[] guide = ModelImage.ReadRgb(src, srcStride, ModelImage.BytesPerPixel(srcStride, width), width, height, false, width, height);
                float[] gray = new float[width * height];
                for (int i = 0; i < gray.Length; i++)
                {
                    // Rec. 601 luma weights turn the guide into a single gray plane.
                    gray[i] = 0.299f * guide[i] + 0.587f * guide[gray.Length + i] + 0.114f * guide[2 * gray.Length + i];
                }
                // The radius grows with the image: a 4000x3000 image gives 3000/64 = 46, and a
                // 100x80 image gives 1, raised to the minimum of 2.
                sky = GuidedFilter(gray, sky, width, height, System.Math.Max(2, System.Math.Min(width, height) / 64), 1e-3f);
            }
            for (int i = 0; i < sky.Length; i++)
            {
                // Turns sky probability into foreground, so full sky writes 0 and no sky writes
                // 255.
                sky[i] = 1f - sky[i];
            }
            ModelImage.WriteMask(sky, width, height, mask, maskStride);
        }

        /// <summary>
        /// He's guided filter of p with the gray guide I over (2r+1)² boxes.
        /// </summary>
        private static float[] GuidedFilter(float[] I, float[] p, int width, int height, int r, float eps)
        {
            // Fits q = a*I + b in every window. Where the guide is flat, var is near 0 and a goes
            // to 0, so q smooths toward the mean of p. Where the guide has edges, a follows the
            // guide and the mask's edges snap to them.
            int n = width * height;
            float[] Ip = new float[n];
            float[] II = new float[n];
            for (int i = 0; i < n; i++)
            {
                Ip[i] = I[i] * p[i];
                II[i] = I[i] * I[i];
            }
            float[] meanI = BoxMean(I, width, height, r);
            float[] meanP = BoxMean(p, width, height, r);
            float[] meanIp = BoxMean(Ip, width, height, r);
            float[] meanII = BoxMean(II, width, height, r);
            float[] a = new float[n];
            float[] b = new float[n];
            for (int i = 0; i < n; i++)
            {
                float cov = meanIp[i] - meanI[i] * meanP[i];
                float var = meanII[i] - meanI[i] * meanI[i];
                a[i] = cov / (var + eps);
                b[i] = meanP[i] - a[i] * meanI[i];
            }
            // Each pixel lies in many windows, so the coefficients are averaged before being
            // applied.
            float[] meanA = BoxMean(a, width, height, r);
            float[] meanB = BoxMean(b, width, height, r);
            float[] q = new float[n];
            for (int i = 0; i < n; i++)
            {
                q[i] = meanA[i] * I[i] + meanB[i];
            }
            return q;
        }

        private static float[] BoxMean(float[] values, int width, int height, int r)
        {
            // Integral image with one extra zero row and column, so lookups at x0 = 0 or y0 = 0
            // need no special case. Doubles keep the large running sums precise.
            double[] integral = new double[(width + 1) * (height + 1)];
            for (int y = 0; y < height; y++)
            {
                double rowSum = 0;
                for (int x = 0; x < width; x++)
                {
                    rowSum += values[y * width + x];
                    // Each cell is the cell above plus the current row's prefix sum.
                    integral[(y + 1) * (width + 1) + x + 1] = integral[y * (width + 1) + x + 1] + rowSum;
                }
            }
            float[] mean = new float[width * height];
            for (int y = 0; y < height; y++)
            {
                // Windows are clipped at the image edges and divided by the pixels they actually
                // hold. With r = 2 at corner (0,0), the window spans 0..3 on both axes, so 9
                // pixels are averaged instead of 25.
                int y0 = System.Math.Max(0, y - r), y1 = System.Math.Min(height, y + r + 1);
                for (int x = 0; x < width; x++)
                {
                    int x0 = System.Math.Max(0, x - r), x1 = System.Math.Min(width, x + r + 1);
                    double sum = integral[y1 * (width + 1) + x1] - integral[y0 * (width + 1) + x1] - integral[y1 * (width + 1) + x0] + integral[y0 * (width + 1) + x0];
                    mean[y * width + x] = (float)(sum / ((y1 - y0) * (x1 - x0)));
                }
            }
            return mean;
        }

        public void Dispose()
        {
            _session.Dispose();
        }
    }
}

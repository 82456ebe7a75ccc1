using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace Telranix.SolneVo.Imaging.AI
{
    /// <summary>
    /// The inpainting model of the erase tools (image and hole mask in, filled image out), run with
    /// ONNX Runtime from "inpainting.model" in the models directory (or from the file given). The
    /// model is loaded on the first Run, so a missing file fails that run, not the construction.
    /// </summary>
    public class ImageInpainting : IDisposable
    {
        public const string ModelFileName = "inpainting.model";

        private readonly string _modelPath;

        private readonly object _sync = new object();

        private InferenceSession _session;

        public ImageInpainting(string modelPath)
        {
            _modelPath = modelPath;
        }

        /// <summary>
        /// Fills the hole of the 8-bit RGB image (3 bytes per pixel, red first) into output (same
        /// layout and size). hole is one byte per pixel, non-zero inside the hole. Outside the hole
        /// output takes the image; inside, the model's colours. With blend the hole value is used as
        /// the weight of the model's colour (255 full, 128 half) instead.
        /// </summary>
        public unsafe void Run(int width, int height, IntPtr image, int imageStride, IntPtr hole, int holeStride, IntPtr output, int outputStride, bool blend)
        {
            lock (_sync)
            {
                if (_session == null)
                {
                    _session = new InferenceSession(ModelImage.ResolveModelFile(_modelPath, ModelFileName));
                }

                // The image input has 3 channels, the mask input 1; named inputs are matched by name.
                var inputs = _session.InputMetadata.ToList();
                var imageInput = inputs.FirstOrDefault(i => !IsMaskInput(i));
                var maskInput = inputs.FirstOrDefault(i => IsMaskInput(i));
                if (imageInput.Key == null || maskInput.Key == null)
                {
                    throw new InvalidOperationException("The inpainting model must take an image and a mask.");
                }
                ModelImage.GetInputSize(imageInput.Value, (width + 7) / 8 * 8, (height + 7) / 8 * 8, out int modelWidth, out int modelHeight);

                float[] planes = ModelImage.ReadRgb(image, imageStride, 3, width, height, false, modelWidth, modelHeight);
                float[] mask = new float[modelWidth * modelHeight];
                for (int y = 0; y < modelHeight; y++)
                {
                    byte* row = (byte*)hole + (long)System.Math.Min(height - 1, y * height / modelHeight) * holeStride;
                    for (int x = 0; x < modelWidth; x++)
                    {
                        mask[y * modelWidth + x] = row[System.Math.Min(width - 1, x * width / modelWidth)] != 0 ? 1f : 0f;
                    }
                }
                // The image is blanked inside the hole, as the model was trained.
                int plane = modelWidth * modelHeight;
                for (int i = 0; i < plane; i++)
                {
                    if (mask[i] != 0f)
                    {
                        planes[i] = planes[plane + i] = planes[2 * plane + i] = 0f;
                    }
                }

                var feeds = new List<NamedOnnxValue>
                {
                    NamedOnnxValue.CreateFromTensor(imageInput.Key, new DenseTensor<float>(planes, new[] { 1, 3, modelHeight, modelWidth })),
                    NamedOnnxValue.CreateFromTensor(maskInput.Key, new DenseTensor<float>(mask, new[] { 1, 1, modelHeight, modelWidth }))
                };
                using (var results = _session.Run(feeds))
                {
                    var result = results.First().AsTensor<float>();
                    int outHeight = result.Dimensions[result.Rank - 2];
                    int outWidth = result.Dimensions[result.Rank - 1];
                    int outPlane = outWidth * outHeight;
                    float[] values = result.ToArray();
                    // Models give either 0..1 or 0..255.
                    float scale = values.Max() > 1.5f ? 1f : 255f;
                    float[][] channels = new float[3][];
                    for (int c = 0; c < 3; c++)
                    {
                        float[] channel = new float[outPlane];
                        Array.Copy(values, c * outPlane, channel, 0, outPlane);
                        channels[c] = ModelImage.Resize(channel, outWidth, outHeight, width, height);
                    }

                    const int imageBpp = 3;
                    const int outputBpp = 3;
                    for (int y = 0; y < height; y++)
                    {
                        byte* src = (byte*)image + (long)y * imageStride;
                        byte* msk = (byte*)hole + (long)y * holeStride;
                        byte* dst = (byte*)output + (long)y * outputStride;
                        for (int x = 0; x < width; x++)
                        {
                            float weight = blend ? msk[x] / 255f : (msk[x] != 0 ? 1f : 0f);
                            for (int c = 0; c < 3; c++)
                            {
                                float filled = System.Math.Max(0f, System.Math.Min(255f, channels[c][y * width + x] * scale));
                                dst[x * outputBpp + c] = (byte)System.Math.Round(src[x * imageBpp + c] * (1f - weight) + filled * weight);
                            }
                        }
                    }
                }
            }
        }

        private static bool IsMaskInput(KeyValuePair<string, NodeMetadata> input)
        {
            int[] dims = input.Value.Dimensions;
            return input.Key.IndexOf("mask", StringComparison.OrdinalIgnoreCase) >= 0 || (dims.Length >= 4 && dims[1] == 1);
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _session?.Dispose();
                _session = null;
            }
        }
    }
}

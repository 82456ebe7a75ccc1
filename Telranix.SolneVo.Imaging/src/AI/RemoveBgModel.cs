using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace Telranix.SolneVo.Imaging.AI
{
    /// <summary>
    /// The salient-object segmentation model of background removal, run with ONNX Runtime from
    /// "removebg.model" in the models directory (or from the file given).
    /// </summary>
    public class RemoveBgModel : IDisposable
    {
        public const string ModelFileName = "removebg.model";

        private readonly InferenceSession _session;

        public RemoveBgModel(string modelPath)
        {
            _session = new InferenceSession(ModelImage.ResolveModelFile(modelPath, ModelFileName));
        }

        /// <summary>
        /// Segments src (8-bit RGB, or BGRA for 4-byte pixels) into the 8-bit mask dst of the same
        /// size: 255 is subject, 0 background.
        /// </summary>
        public void Segment(IntPtr src, int srcStride, IntPtr dst, int dstStride, int width, int height)
        {
            var input = _session.InputMetadata.First();
            ModelImage.GetInputSize(input.Value, width, height, out int modelWidth, out int modelHeight);

            float[] planes = ModelImage.ReadRgb(src, srcStride, ModelImage.BytesPerPixel(srcStride, width), width, height, false, modelWidth, modelHeight);
            ModelImage.NormalizeImageNet(planes);
            var tensor = new DenseTensor<float>(planes, new[] { 1, 3, modelHeight, modelWidth });

            using (var results = _session.Run(new List<NamedOnnxValue> { NamedOnnxValue.CreateFromTensor(input.Key, tensor) }))
            {
                var output = results.First().AsTensor<float>();
                int outHeight = output.Dimensions[output.Rank - 2];
                int outWidth = output.Dimensions[output.Rank - 1];
                float[] mask = output.ToArray().Take(outWidth * outHeight).ToArray();
                ModelImage.NormalizeMinMax(mask);
                ModelImage.WriteMask(ModelImage.Resize(mask, outWidth, outHeight, width, height), width, height, dst, dstStride);
            }
        }

        public void Dispose()
        {
            _session.Dispose();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace Telranix.SolneVo.Imaging.AI
{
    /// <summary>
    /// The second phase of object detection: a segmentation head, run with ONNX Runtime from the
    /// model file given, turns the first phase's outputs (masks, classes, boxes, scores) into one
    /// class-score vector and one mask per object.
    /// </summary>
    public class PhaseTwoObjectDetection : IDisposable
    {
        private readonly string _modelPath;

        private InferenceSession _session;

        private PhaseTwoObjectDetectionProgressDelegate _progress;

        public PhaseTwoObjectDetection(string modelPath)
        {
            _modelPath = modelPath;
        }

        public void SetProgressCallback(PhaseTwoObjectDetectionProgressDelegate progress)
        {
            _progress = progress;
        }

        /// <summary>
        /// Loads the model; a missing file throws FileNotFoundException.
        /// </summary>
        public void Load()
        {
            if (_session == null)
            {
                _session = new InferenceSession(ModelImage.ResolveModelFile(_modelPath, System.IO.Path.GetFileName(_modelPath)));
            }
            Report(PhaseTwoObjectDetectionProgress.PhaseTwoLoaded, 1, 1);
        }

        public void Unload()
        {
            _session?.Dispose();
            _session = null;
        }

        /// <summary>
        /// Runs the head on the first phase's outputs (mask features of queryCount x dimCount, then
        /// classes, boxes and scores, in the model's input order). For each object i below
        /// objectClasses.Length it writes the class logits (one float per DetectedObjectType) to objectClasses[i] and its
        /// mask, width x height bytes at maskStride (255 inside, 0 outside), to masks[i]. Objects the
        /// model does not give get an empty mask and logits of float.MinValue. Stops early when the
        /// progress callback asks to.
        /// </summary>
        public unsafe void Execute(int queryCount, int dimCount, float[] predMasks, float[] predClasses, float[] predBoxes, float[] predScores, IntPtr[] objectClasses, IntPtr[] masks, int width, int height, int maskStride)
        {
            if (_session == null)
            {
                throw new InvalidOperationException("The model is not loaded.");
            }
            if (Report(PhaseTwoObjectDetectionProgress.PhaseTwoExecuting, 0, 1))
            {
                return;
            }

            float[][] data = { predMasks, predClasses, predBoxes, predScores };
            var inputs = _session.InputMetadata.ToList();
            var feeds = new List<NamedOnnxValue>();
            for (int i = 0; i < inputs.Count && i < data.Length; i++)
            {
                int[] dims = ResolveDimensions(inputs[i].Value.Dimensions, data[i].Length, i == 0 ? new[] { queryCount, dimCount } : null);
                feeds.Add(NamedOnnxValue.CreateFromTensor(inputs[i].Key, new DenseTensor<float>(data[i], dims)));
            }

            float[] classValues = null, maskValues = null;
            int classCount = 0, maskWidth = 0, maskHeight = 0;
            using (var results = _session.Run(feeds))
            {
                // The masks are the largest output (objects x height x width); the class logits
                // are the next one, ending with the class dimension.
                var tensors = results.Select(r => r.AsTensor<float>()).OrderByDescending(t => t.Length).ToList();
                var maskTensor = tensors[0];
                maskHeight = maskTensor.Dimensions[maskTensor.Rank - 2];
                maskWidth = maskTensor.Dimensions[maskTensor.Rank - 1];
                maskValues = maskTensor.ToArray();
                if (tensors.Count > 1)
                {
                    classCount = tensors[1].Dimensions[tensors[1].Rank - 1];
                    classValues = tensors[1].ToArray();
                }
            }
            if (Report(PhaseTwoObjectDetectionProgress.PhaseTwoExecuted, 1, 1))
            {
                return;
            }

            int maskPlane = maskWidth * maskHeight;
            int objectCount = System.Math.Min(masks.Length, objectClasses.Length);
            // Each class buffer holds one float per DetectedObjectType value.
            int classCapacity = Enum.GetValues(typeof(DetectedObjectType)).Length;
            for (int i = 0; i < objectCount; i++)
            {
                float* classes = (float*)objectClasses[i];
                bool hasClasses = classValues != null && (i + 1) * classCount <= classValues.Length;
                for (int c = 0; c < classCapacity; c++)
                {
                    classes[c] = hasClasses && c < classCount ? classValues[i * classCount + c] : float.MinValue;
                }

                bool hasMask = maskValues != null && (i + 1) * maskPlane <= maskValues.Length;
                float[] mask = new float[width * height];
                if (hasMask)
                {
                    float[] plane = new float[maskPlane];
                    Array.Copy(maskValues, i * maskPlane, plane, 0, maskPlane);
                    mask = ModelImage.Resize(plane, maskWidth, maskHeight, width, height);
                }
                // Logits are positive inside, probabilities above one half; a mask whose values
                // all lie in 0..1 is read as probabilities, any other as logits.
                bool logits = hasMask && mask.Any(v => v > 1f || v < 0f);
                for (int y = 0; y < height; y++)
                {
                    byte* row = (byte*)masks[i] + (long)y * maskStride;
                    for (int x = 0; x < width; x++)
                    {
                        float v = mask[y * width + x];
                        bool inside = hasMask && (logits ? v > 0f : v > 0.5f);
                        row[x] = inside ? byte.MaxValue : (byte)0;
                    }
                }
                if (Report(PhaseTwoObjectDetectionProgress.PhaseTwoInterpolated, i + 1, objectCount))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The model's input shape with its free dimensions filled: the last ones from known, the
        /// rest from the data length.
        /// </summary>
        private static int[] ResolveDimensions(int[] dims, int length, int[] known)
        {
            int[] result = (int[])dims.Clone();
            if (known != null && result.Length >= known.Length)
            {
                for (int k = 0; k < known.Length; k++)
                {
                    if (result[result.Length - known.Length + k] <= 0)
                    {
                        result[result.Length - known.Length + k] = known[k];
                    }
                }
            }
            for (int d = 0; d < result.Length; d++)
            {
                if (result[d] <= 0)
                {
                    int product = result.Where((v, j) => j != d && v > 0).Aggregate(1, (a, v) => a * v);
                    result[d] = result.Skip(d + 1).Any(v => v <= 0) ? 1 : length / System.Math.Max(1, product);
                }
            }
            return result;
        }

        private bool Report(PhaseTwoObjectDetectionProgress status, int step, int stepCount)
        {
            return _progress != null && _progress(status, step, stepCount) != 0;
        }

        public void Dispose()
        {
            Unload();
        }
    }
}

using System;
using System.Threading.Tasks;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    /// <summary>
    /// PatchMatch inpainting: the hole of the image is rebuilt from patches of its known part,
    /// coarse to fine over an image pyramid, each level alternating nearest neighbour field
    /// searches (NNFOld2.Minimize) and reconstructions.
    /// </summary>
    public class Inpaint
    {
        private readonly IppImage _image;
        private readonly IppImage _mask;
        private readonly InpaintOptions _options;

        /// <summary>
        /// image is 8-bit RGB (3 bytes per pixel); mask is one byte per pixel, non-zero in the
        /// hole. Neither is changed.
        /// </summary>
        public Inpaint(IppImage image, IppImage mask, InpaintOptions options)
        {
            _image = image;
            _mask = mask;
            _options = options ?? new InpaintOptions();
        }

        /// <summary>
        /// The part of the image the fill takes its content from: the hole bounds grown on every
        /// side by their larger dimension (at least 32 pixels), clipped to the image. For example a
        /// 100 x 40 hole at (500, 300) in a 4000 x 3000 image gives (400, 200, 300, 240).
        /// </summary>
        public static Int32Rect GetSamplingRect(Int32Size imageSize, Int32Rect holeBounds)
        {
            int margin = Math.Max(32, Math.Max(holeBounds.Width, holeBounds.Height));
            return new Int32Rect(holeBounds.X - margin, holeBounds.Y - margin, holeBounds.Width + 2 * margin, holeBounds.Height + 2 * margin)
                .Intersect(new Int32Rect(0, 0, imageSize.Width, imageSize.Height));
        }

        /// <summary>
        /// Refines an image whose hole already holds a first fill (the AI inpainting result): the
        /// pyramid levels keep the filled pixels (DownScaleLaMa), so the search starts from that
        /// fill instead of peeling the hole in from its rim. Runs on a worker thread and returns a
        /// new image.
        /// </summary>
        public Task<IppImage> DoWorkAsyncLaMa()
        {
            return Task.Factory.StartNew(DoWorkLaMa, TaskCreationOptions.LongRunning);
        }

        private IppImage DoWorkLaMa()
        {
            var occlusion = _mask.Clone();
            InpaintHelper.Threshold(occlusion, 0);
            var occlusionBounds = InpaintHelper.GetOcclusionBounds(occlusion);
            if (occlusionBounds.IsEmpty)
            {
                occlusion.Dispose();
                return _image.Clone();
            }

            // The level count follows the hole thickness, as in InpaintHelper.BuildPyramids.
            int patchWidth = _options.PatchRadius * 2 + 1;
            int levels = (int)Math.Round(InpaintHelper.EstimateLevelCount(InpaintHelper.GetOcclusionSize(occlusion, occlusionBounds), patchWidth));
            var kernel = InpaintHelper.GetKernel(_options.PyramidKernel);
            var pyrImg = new IppImage[levels];
            var pyrOcc = new IppImage[levels];
            var pyrBox = new Int32Rect[levels];
            pyrImg[0] = _image.Clone();
            pyrOcc[0] = occlusion;
            pyrBox[0] = occlusionBounds;
            for (int level = 1; level < levels; level++)
            {
                InpaintHelper.DownScaleLaMa(pyrImg[level - 1], pyrOcc[level - 1], kernel, out pyrImg[level], out pyrOcc[level]);
                pyrBox[level] = InpaintHelper.GetOcclusionBounds(pyrOcc[level]);
            }

            NNFOld2 nnf = null;
            for (int level = levels - 1; level >= 0; level--)
            {
                if (nnf == null)
                {
                    nnf = new NNFOld2(pyrImg[level], pyrOcc[level], _options, pyrBox[level], null);
                    nnf.Randomize();
                }
                else
                {
                    nnf = nnf.Upscale(pyrImg[level], pyrOcc[level], pyrBox[level]);
                }

                for (int iteration = 0; iteration < _options.EMIters; iteration++)
                {
                    nnf.Minimize(_options.PMIters);
                    nnf.Image = Reconstruct(nnf, _options.ReconstructMethod);
                    nnf.Validate();
                }
            }

            var result = _options.FinalReconstructMethod == ReconstructMethod.Default ? nnf.Image : Reconstruct(nnf, _options.FinalReconstructMethod);
            for (int level = 1; level < levels; level++)
            {
                pyrImg[level].Dispose();
                pyrOcc[level].Dispose();
            }
            occlusion.Dispose();
            return result;
        }

        private static IppImage Reconstruct(NNFOld2 nnf, ReconstructMethod method)
        {
            switch (method)
            {
                case ReconstructMethod.Mean:
                    return nnf.ReconstructMean();
                case ReconstructMethod.MeanShift:
                    return nnf.ReconstructMeanShift();
                case ReconstructMethod.Histo:
                    return nnf.ReconstructHisto();
                case ReconstructMethod.BestPatch:
                    return nnf.ReconstructBest();
                default:
                    return nnf.ReconstructWeightedMean();
            }
        }
    }
}

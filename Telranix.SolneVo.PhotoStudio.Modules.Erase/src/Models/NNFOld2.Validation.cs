using System;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public partial class NNFOld2
    {
        /// <summary>
        /// Signature shared by the patch distance functions chosen in UpdateDistanceFunctionChoice:
        /// the distance between the patch at (ax, ay) and the patch at (bx, by), where the
        /// comparison may stop once maxDistance is exceeded.
        /// </summary>
        private delegate int DistanceFunc(int ax, int ay, int bx, int by, int maxDistance);

        /// <summary>
        /// Measures every stored match again against the current Image and Occlusion. A match that
        /// is now out of bounds, occluded or too far is replaced by a valid random one.
        /// </summary>
        public unsafe void Validate()
        {
            for (int y = 0; y < _NNFHeight; y++)
            {
                var nn = GetNN(0, y);
                for (int x = 0; x < _NNFWidth; x++)
                {
                    int bx = nn->X;
                    int by = nn->Y;
                    var distance = int.MaxValue;

                    FindBestMatchWhenKnownNNFNearby(x, y, ref bx, ref by, ref distance);

                    nn->X = (short)bx;
                    nn->Y = (short)by;
                    nn->D = distance;
                    nn += 1;
                }
            }
        }

        /// <summary>
        /// Seeds every entry with a random match among the positions of the inner bounds, then
        /// measures it; known patches keep themselves when known patches are used.
        /// </summary>
        public unsafe void Randomize()
        {
            for (int y = 0; y < _NNFHeight; y++)
            {
                var nn = GetNN(0, y);
                for (int x = 0; x < _NNFWidth; x++)
                {
                    GetRandomPosition(out int bx, out int by);
                    var distance = int.MaxValue;

                    FindBestMatchWhenKnownNNFNearby(x, y, ref bx, ref by, ref distance);

                    nn->X = (short)bx;
                    nn->Y = (short)by;
                    nn->D = distance;
                    nn += 1;
                }
            }
        }

        /// <summary>
        /// Copy of the top-left part of an NNF, for a level whose image is smaller than this one.
        /// </summary>
        private static IppImage CropNNF(IppImage nnf, Int32Size size)
        {
            return IppImage.Crop(nnf, new Int32Rect(0, 0, size.Width, size.Height));
        }

        /// <summary>
        /// Rebuilds the occluded pixels of the image (as ReconstructWeightedMean) and of the
        /// texture feature (4 bytes per pixel): each texture pixel is the mean of the values the
        /// overlapping patches' matches give it, weighted by the similarity of each match.
        /// </summary>
        private unsafe IppImage ReconstructWeightedMeanTexture(IppImage target, IppImage targetTexture, IppImage nnf, IppImage source,
                                                               IppImage sourceTexture, IppImage occlusion, Int32Rect bbox, int patchRadius,
                                                               bool partialComparison, bool trimPatch)
        {
            InpaintHelper.ReconstructWeightedMean(target, nnf, source, occlusion, bbox, patchRadius, partialComparison, trimPatch);

            int patchWidth = patchRadius * 2 + 1;
            // A trimmed NNF is indexed by the patch's top-left corner, an untrimmed one by its
            // center.
            int first = trimPatch ? 0 : -patchRadius;
            var sum = new double[4];
            for (int y = bbox.Y; y < bbox.Y + bbox.Height; y++)
            {
                for (int x = bbox.X; x < bbox.X + bbox.Width; x++)
                {
                    if (*(byte*)occlusion[x, y] == 0)
                    {
                        continue;
                    }

                    Array.Clear(sum, 0, 4);
                    double weightSum = 0;
                    for (int dy = 0; dy < patchWidth; dy++)
                    {
                        for (int dx = 0; dx < patchWidth; dx++)
                        {
                            // The patch at (ax, ay) covers (x, y) at offset (dx, dy).
                            int ax = x - first - dx;
                            int ay = y - first - dy;
                            if (ax < 0 || ay < 0 || ax >= nnf.Width || ay >= nnf.Height)
                            {
                                continue;
                            }

                            var match = (NearestMatch*)nnf[ax, ay];
                            if (match->D == int.MaxValue || match->D >= _nWeight)
                            {
                                continue;
                            }

                            int sx = match->X + first + dx;
                            int sy = match->Y + first + dy;
                            if (sx < 0 || sy < 0 || sx >= sourceTexture.Width || sy >= sourceTexture.Height)
                            {
                                continue;
                            }

                            double weight = InpaintHelper.Similarity[match->D * InpaintHelper.DScale / _nWeight];
                            byte* pixel = (byte*)sourceTexture[sx, sy];
                            for (int c = 0; c < 4; c++)
                            {
                                sum[c] += weight * pixel[c];
                            }
                            weightSum += weight;
                        }
                    }

                    if (weightSum > 0)
                    {
                        byte* result = (byte*)targetTexture[x, y];
                        for (int c = 0; c < 4; c++)
                        {
                            result[c] = (byte)Math.Min(255, (int)(sum[c] / weightSum + 0.5));
                        }
                    }
                }
            }

            return target;
        }
    }
}

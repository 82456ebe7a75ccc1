/*
 * Enlarges an image held as Float3 pixels by a scale factor, combining a smooth separable 5-tap
 * interpolation with an edge-aware reweighting of each target pixel's 5x5 source neighbourhood.
 * SolneVoResizeFilter keeps three tuning values and builds a fresh Enlarger for each Resize call.
 * The Enlarger walks the target in 512-pixel tiles: it copies a padded source patch, derives
 * gradients, curvatures, smoothness and selection weights from it, interpolates the patch and a
 * texture mask to target resolution, refines rows in parallel through RowWorker instances,
 * optionally adds grain, and clips the tile into Result. Tile buffers are shared fields reused
 * from tile to tile, so the steps run in that order and tiles run one after another. NoiseField
 * builds a 512x512 multi-octave noise grid from a fixed-seed PseudoRandom.
 */
using Telranix.SolneVo.Imaging.Primitives;
using System;
using System.Windows;
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    /// <summary>
    /// Stores the tuning values without checking them. The Enlarger clamps sharpness and flatness
    /// to 0..1 in SetupTables. Fractal noise is passed through unchanged, and only a positive value
    /// switches on grain and noise-driven weighting.
    /// </summary>
    public sealed class SolneVoResizeFilter
    {
        private float flatness;
        private float fractalNoise;
        private float sharpness;
        public SolneVoResizeFilter(float flatnessProperty, float fractalNoiseProperty, float sharpnessProperty)
        {
            flatness = flatnessProperty;
            fractalNoise = fractalNoiseProperty;
            sharpness = sharpnessProperty;
        }
        public float Flatness
        {
            get { return flatness; }
            set { flatness = value; }
        }
        public float FractalNoise
        {
            get { return fractalNoise; }
            set { fractalNoise = value; }
        }
        /// <summary>
        /// Constant 20 regardless of scale or tuning values; the enlarger sizes its kernels from
        /// the scale instead.
        /// </summary>
        public int KernelRadius
        {
            get { return 20; }
        }
        public float Sharpness
        {
            get { return sharpness; }
            set { sharpness = value; }
        }
        /// <summary>
        /// Target size is the source size times scaleFactor rounded up, so a 100x60 source at 2.5
        /// gives 250x150. Process runs the full pipeline over every 512 tile, and the returned
        /// BitmapData is the Enlarger's newly allocated Result.
        /// </summary>
        public BitmapData Resize(BitmapData source, double scaleFactor)
        {
            var enlarger = new Enlarger(source, scaleFactor, FractalNoise, Sharpness, Flatness);
            enlarger.Process();
            return enlarger.Result;
        }
        /// <summary>
        /// Result is sized to dstRoi, and ProcessRegion handles one tile starting at the region's
        /// position. At most the top-left 512x512 of the region is filled; the rest of Result stays
        /// at default pixels. This path runs only the smooth interpolation, with no weight
        /// computation, row refinement or grain.
        /// </summary>
        public BitmapData Resize(BitmapData source, Int32Rect dstRoi, double scaleX, double scaleY)
        {
            var enlarger = new Enlarger(source, dstRoi, scaleX, scaleY, FractalNoise, Sharpness, Flatness);
            enlarger.ProcessRegion(dstRoi);
            return enlarger.Result;
        }
        /// <summary>
        /// Copies row by row into new arrays of row 0's length, so every row must be at least as
        /// long as row 0. The in-place passes use the copy to read neighbours from values that have
        /// not yet been overwritten. Walking from the last row down gives the same result as
        /// walking forward.
        /// </summary>
        private static T[][] CloneJaggedArray<T>(T[][] source)
        {
            var rowCount = source.GetLength(0);
            var length = source[0].GetLength(0);
            var result = new T[rowCount][];
            for (var i = rowCount - 1; i > -1; i--)
            {
                var row = new T[length];
                Array.Copy(source[i], row, length);
                result[i] = row;
            }
            return result;
        }
        /// <summary>
        /// Allocates length1 rows of length2 elements each, filling from the last row down as
        /// length1 counts to zero; a length1 of zero gives an empty outer array.
        /// </summary>
        public static T[][] CreateJaggedRectArray<T>(int length1, int length2)
        {
            var rows = new T[length1][];
            while (--length1 > -1)
            {
                rows[length1] = new T[length2];
            }
            return rows;
        }
        /// <summary>
        /// Runs one resize for a fixed source and target size. The constructors precompute
        /// coordinate maps, weighting tables and per-coordinate kernels. The block-sized buffers
        /// are then reused for every tile, and RowWorker instances read them during refinement, so
        /// one Enlarger must not run two tiles at once.
        /// </summary>
        public sealed class Enlarger
        {
            /// <summary>
            /// Per source pixel of the current patch, holds 1/(0.5*variation+0.05), eroded and
            /// blurred, so flat areas score up to 20 and pixels near an edge score low.
            /// ComputeDerivatives replaces the grid on every tile, which is why the field is not
            /// readonly.
            /// </summary>
            private FloatGrid smoothnessMap;
            /// <summary>
            /// Per source pixel of the patch. It first holds a contrast-based weight in
            /// 0.0001..1.0001. That is then overwritten with the ridge-adjusted, exponentiated
            /// selection weight that RowWorker multiplies into each neighbour's weight.
            /// </summary>
            private readonly float[][] selectWeights;
            private readonly float[] distanceBoostTable;
            /// <summary>
            /// This table and the three others below are indexed by (1 - sharpness) * 6, with
            /// linear interpolation between neighbouring entries; each "Flat" table is then mixed
            /// in by the flatness value.
            /// </summary>
            private static readonly float[] DistanceExponents = new float[] { 6f, 5.5f, 5f, 4.5f, 4f, 3f, 2f };
            private static readonly float[] DistanceExponentsFlat = new float[] { 6f, 5f, 4.5f, 4f, 3f, 2f, 2f };
            private static readonly float[] DistanceGains = new float[] { 8f, 7.5f, 7f, 5f, 3f, 2f, 1f };
            private static readonly float[] DistanceGainsFlat = new float[] { 8f, 7f, 5f, 3f, 2f, 1f, 1f };
            /// <summary>
            /// Set to 1 - flatness by SetupTables and copied by each RowWorker; zero disables the
            /// gradient-based extrapolation of neighbours.
            /// </summary>
            private float detailAmount;
            private readonly float detailWeight;
            /// <summary>
            /// The 512x512 target tile. EnlargeBlock fills it with the smooth interpolation,
            /// RowWorkers blend refined values into it row by row, ApplyGrain perturbs it, and
            /// WriteBlock clips and copies the valid part to Result.
            /// </summary>
            private readonly Float3[][] outputBlock;
            /// <summary>
            /// blockX and blockY are the tile's origin in target coordinates. blockLeft and
            /// blockTop stay 0, while blockRight and blockBottom clip the tile to the remaining
            /// target size, e.g. 200 for the last tile column of a 712-wide target.
            /// </summary>
            private int blockX;
            private int blockY;
            private int blockRight;
            private int blockBottom;
            private int blockLeft;
            private int blockTop;
            /// <summary>
            /// Per-pixel derivatives of the source patch, filled by ComputeDerivatives; RowWorker
            /// reads 5x5 windows of them to extrapolate each neighbour toward the target position.
            /// </summary>
            private readonly Float3[][] gradientX;
            private readonly Float3[][] gradientXY;
            private readonly Float3[][] gradientY;
            private readonly Float3[][] laplacian;
            private readonly Float3[][] curvatureX;
            private readonly Float3[][] curvatureY;
            /// <summary>
            /// One 5-weight kernel per target column and per target row, applied to the five source
            /// pixels centred on the mapped source coordinate. The smooth kernels drive
            /// EnlargeBlock and EnlargeMask; the select kernels drive RowWorker.
            /// </summary>
            private readonly float[][] smoothKernelsX;
            private readonly float[][] smoothKernelsY;
            private readonly float noiseAmount;
            private readonly NoiseField noise;
            private BitmapData source;
            private readonly float inverseScaleX;
            private readonly float inverseScaleY;
            private readonly float[] reciprocalTable = new float[10000];
            private readonly float ridgeFactor;
            private readonly float textureBoost;
            internal readonly BitmapData Result;
            private readonly float scaleX;
            private readonly float scaleY;
            /// <summary>
            /// 1000 entries mapping a scaled dissimilarity score (score * 999, capped at 999) to a
            /// weight that falls from 1 toward 0; filled by SetupTables.
            /// </summary>
            private readonly float[] similarityTable;
            private readonly float[][] selectKernelsX;
            private readonly float[][] selectKernelsY;
            private float selectExponent;
            private readonly int blockSize;
            private readonly int sourceBlockWidth;
            private readonly int sourceBlockHeight;
            private readonly int targetWidth;
            private readonly int targetHeight;
            /// <summary>
            /// Indexed by target coordinate plus 552, holding the truncated source coordinate. At a
            /// scale of 2, targets 0 and 1 both map to 0, and target -1 also maps to 0 because the
            /// cast of -0.5 truncates toward zero.
            /// </summary>
            private readonly int[] targetToSourceX;
            private readonly int[] targetToSourceY;
            private static readonly float[] SelectExponents = new float[] { 16f, 6f, 4f, 2f, 1f, 0.5f, 0.1f };
            private static readonly float[] SelectExponentsFlat = new float[] { 12f, 5f, 2.5f, 1f, 0.5f, 0.1f, 0.01f };
            private static readonly float[] FalloffExponents = new float[] { 4f, 4f, 3.5f, 2.5f, 1.5f, 1.2f, 1f };
            private static readonly float[] FalloffExponentsFlat = new float[] { 4f, 3.5f, 2.5f, 1.5f, 1.2f, 1f, 1f };
            /// <summary>
            /// The padded source patch for the current tile, read by every derivative, weight and
            /// interpolation pass.
            /// </summary>
            private readonly Float3[][] sourceBlock;
            private int sourceOriginX;
            private int sourceOriginY;
            /// <summary>
            /// Per source pixel, a 0..1 texture measure from the first ComputeWeights pass, blurred
            /// once. EnlargeMask interpolates it into enlargedMask, whose value decides how
            /// strongly the refined colour replaces the smooth one.
            /// </summary>
            private readonly FloatGrid textureMask;
            private readonly float[][] enlargedMask;
            internal Enlarger(BitmapData data, Int32Rect dstRoi, double scaleX, double scaleY, float fractNoise = 0f, float sharpness = 0f, float flatness = 0f)
            {
                // The target is the region itself, so every per-target table below is sized to the
                // region rather than to the scaled source.
                targetWidth = dstRoi.Width;
                targetHeight = dstRoi.Height;
                this.scaleX = (float)scaleX;
                this.scaleY = (float)scaleY;
                inverseScaleX = (float)(1.0 / scaleX);
                inverseScaleY = (float)(1.0 / scaleY);
                source = data;
                Result = new BitmapData(new Float3[targetWidth * targetHeight], targetWidth, targetHeight);
                // The tables carry 552 extra entries on each side, so ToSourceX and ToSourceY
                // accept coordinates from -552 to the target size plus 551. Tile loops that run up
                // to 511 pixels past the target edge therefore stay inside the tables.
                targetToSourceX = new int[targetWidth + 1104];
                targetToSourceY = new int[targetHeight + 1104];
                for (var x = 0; x < targetWidth + 1104; x++)
                {
                    targetToSourceX[x] = (int)((x - 552) * inverseScaleX);
                }
                for (var y = 0; y < targetHeight + 1104; y++)
                {
                    targetToSourceY[y] = (int)((y - 552) * inverseScaleY);
                }
                similarityTable = new float[1000];
                distanceBoostTable = new float[1000];
                blockSize = 512;
                // The patch must hold the source span of one 512 tile plus a 9-pixel margin on
                // each side: a scale of 2 gives (int)256.5 + 18 = 274 source columns.
                sourceBlockWidth = (int)(inverseScaleX * blockSize + 0.5) + 18;
                sourceBlockHeight = (int)(inverseScaleY * blockSize + 0.5) + 18;
                sourceBlock = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                outputBlock = CreateJaggedRectArray<Float3>(blockSize, blockSize);
                selectWeights = CreateJaggedRectArray<float>(sourceBlockHeight, sourceBlockWidth);
                textureMask = new FloatGrid(sourceBlockWidth, sourceBlockHeight);
                smoothnessMap = new FloatGrid(sourceBlockWidth, sourceBlockHeight);
                enlargedMask = CreateJaggedRectArray<float>(blockSize, blockSize);
                gradientX = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                gradientY = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                curvatureX = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                curvatureY = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                gradientXY = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                laplacian = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                reciprocalTable[0] = 1e+006f;
                for (var i = 1; i < 10000; i++)
                {
                    reciprocalTable[i] = 9999f / i;
                }
                // Sized per target coordinate and filled by CreateKernels, which reads the
                // coordinate tables and so must run after they are complete.
                smoothKernelsX = new float[targetWidth][];
                smoothKernelsY = new float[targetHeight][];
                selectKernelsX = new float[targetWidth][];
                selectKernelsY = new float[targetHeight][];
                // detailAmount and selectExponent are overwritten by SetupTables below;
                // detailWeight, ridgeFactor and textureBoost keep these fixed values.
                detailAmount = 0f;
                selectExponent = 0.01f;
                detailWeight = 0.7f;
                ridgeFactor = 1f;
                textureBoost = 0.15f;
                noiseAmount = fractNoise;
                // The noise field is built even when fractNoise is zero; every reader checks
                // noiseAmount before using it.
                noise = new NoiseField((float)scaleX);
                // SetupTables fills the similarity and distance tables that RowWorker indexes;
                // CreateKernels needs the coordinate tables built above.
                SetupTables(sharpness, flatness);
                CreateKernels();
            }
            /// <summary>
            /// Uses the same buffers and tables as the region constructor. Here, though, the target
            /// size is the scaled source size rounded up, and one factor serves both axes: 101
            /// pixels at 1.5 gives ceil(151.5) = 152.
            /// </summary>
            internal Enlarger(BitmapData data, double scaleFactor, float fractNoise = 0f, float sharpness = 0f, float flatness = 0f)
            {
                targetWidth = (int)Math.Ceiling(data.Width * scaleFactor);
                targetHeight = (int)Math.Ceiling(data.Height * scaleFactor);
                scaleX = (float)scaleFactor;
                scaleY = (float)scaleFactor;
                inverseScaleX = (float)(1.0 / scaleFactor);
                inverseScaleY = (float)(1.0 / scaleFactor);
                source = data;
                Result = new BitmapData(new Float3[targetWidth * targetHeight], targetWidth, targetHeight);
                targetToSourceX = new int[targetWidth + 1104];
                targetToSourceY = new int[targetHeight + 1104];
                // Filled from the end, which yields the same values as a forward loop.
                for (var x = targetToSourceX.Length - 1; x > -1; x--)
                {
                    targetToSourceX[x] = (int)((x - 552) * inverseScaleX);
                }
                for (var y = targetToSourceY.Length - 1; y > -1; y--)
                {
                    targetToSourceY[y] = (int)((y - 552) * inverseScaleY);
                }
                similarityTable = new float[1000];
                distanceBoostTable = new float[1000];
                blockSize = 512;
                sourceBlockWidth = (int)(inverseScaleX * blockSize + 0.5) + 18;
                sourceBlockHeight = (int)(inverseScaleY * blockSize + 0.5) + 18;
                sourceBlock = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                outputBlock = CreateJaggedRectArray<Float3>(blockSize, blockSize);
                selectWeights = CreateJaggedRectArray<float>(sourceBlockHeight, sourceBlockWidth);
                textureMask = new FloatGrid(sourceBlockWidth, sourceBlockHeight);
                smoothnessMap = new FloatGrid(sourceBlockWidth, sourceBlockHeight);
                enlargedMask = CreateJaggedRectArray<float>(blockSize, blockSize);
                gradientX = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                gradientY = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                curvatureX = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                curvatureY = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                gradientXY = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                laplacian = CreateJaggedRectArray<Float3>(sourceBlockHeight, sourceBlockWidth);
                reciprocalTable[0] = 1e+006f;
                for (var i = 1; i < 10000; i++)
                {
                    reciprocalTable[i] = 9999f / i;
                }
                smoothKernelsX = new float[targetWidth][];
                smoothKernelsY = new float[targetHeight][];
                selectKernelsX = new float[targetWidth][];
                selectKernelsY = new float[targetHeight][];
                detailAmount = 0f;
                selectExponent = 0.01f;
                detailWeight = 0.7f;
                ridgeFactor = 1f;
                textureBoost = 0.15f;
                noiseAmount = fractNoise;
                noise = new NoiseField((float)scaleFactor);
                SetupTables(sharpness, flatness);
                CreateKernels();
            }
            /// <summary>
            /// Maps a target column to a source column through the padded table; valid for x from
            /// -552 to targetWidth + 551.
            /// </summary>
            private int ToSourceX(int x)
            {
                return targetToSourceX[x + 552];
            }
            private int ToSourceY(int y)
            {
                return targetToSourceY[y + 552];
            }
            /// <summary>
            /// Prepares one tile. The source origin is the tile's mapped source position, moved 9
            /// pixels up and left for the margin and shifted by the source's X and Y. At a scale of
            /// 2 and x = 512, ToSourceX gives 256, so sourceOriginX becomes 247 - source.X.
            /// </summary>
            private void BeginBlock(int x, int y)
            {
                Console.WriteLine($"BlockBegin({x}, {y})");
                blockX = x;
                blockY = y;
                sourceOriginX = ToSourceX(x) - 9 - source.X;
                sourceOriginY = ToSourceY(y) - 9 - source.Y;
                blockLeft = 0;
                // The block bounds are local to one 512 tile and clipped to the remaining target
                // extent, so later loops over blockLeft..blockRight stay inside the block buffers.
                blockRight = Math.Min(blockSize, targetWidth - x);
                blockTop = 0;
                blockBottom = Math.Min(blockSize, targetHeight - y);
            }
            /// <summary>
            /// Separable upscale of the source patch into outputBlock. Five horizontally
            /// interpolated rows sit in a ring, and each target row combines them with its vertical
            /// kernel. When the mapped source row advances, the ring rotates and one new row is
            /// interpolated. Adding one row per advance matches steps of at most one source row
            /// between target rows, which is what scales of 1 or more produce. All 512 rows and
            /// columns are computed, including those past blockRight and blockBottom.
            /// </summary>
            private void EnlargeBlock()
            {
                var rows = new Float3[5][];
                var sourceY = LocalSourceY(0);
                for (var i = 0; i < 5; i++)
                {
                    rows[i] = new Float3[blockSize];
                    EnlargeRow(sourceY + i - 2, rows[i]);
                }
                for (var y = 0; y < blockSize; y++)
                {
                    var targetY = y + blockY;
                    var currentY = LocalSourceY(y);
                    // Rows beyond the target reuse kernel 0 so the lookup stays in range; their
                    // output lies past blockBottom and is never copied to Result.
                    var kernel = smoothKernelsY[(targetY >= 0 && targetY < targetHeight) ? targetY : 0];
                    // The ring holds source rows centre-2 to centre+2; after the rotation, the
                    // oldest buffer is reused for the new bottom row.
                    if (currentY > sourceY)
                    {
                        sourceY = currentY;
                        var first = rows[0];
                        rows[0] = rows[1];
                        rows[1] = rows[2];
                        rows[2] = rows[3];
                        rows[3] = rows[4];
                        rows[4] = first;
                        EnlargeRow(sourceY + 2, rows[4]);
                    }
                    var target = outputBlock[y];
                    for (var x = 0; x < blockSize; x++)
                    {
                        // The vertical kernel weights the five horizontally interpolated rows into
                        // the final smooth value for this target row.
                        target[x] = rows[0][x] * kernel[0] + rows[1][x] * kernel[1] + rows[2][x] * kernel[2] + rows[3][x] * kernel[3] + rows[4][x] * kernel[4];
                    }
                }
            }
            /// <summary>
            /// Horizontal 5-tap pass over one patch row. The 9-pixel margin is what keeps center -
            /// 2 and center + 2 inside the patch; out-of-range target columns fall back to kernel
            /// 0.
            /// </summary>
            private void EnlargeRow(int sourceRow, Float3[] target)
            {
                var row = sourceBlock[sourceRow];
                for (var x = 0; x < blockSize; x++)
                {
                    var targetX = x + blockX;
                    float[] kernel;
                    if ((targetX >= 0) && (targetX < targetWidth))
                    {
                        kernel = smoothKernelsX[targetX];
                    }
                    else
                    {
                        kernel = smoothKernelsX[0];
                    }
                    var center = LocalSourceX(x);
                    target[x] = row[center - 2] * kernel[0] + row[center - 1] * kernel[1] + row[center] * kernel[2] + row[center + 1] * kernel[3] + row[center + 2] * kernel[4];
                }
            }
            /// <summary>
            /// Builds selection weights and the texture mask for the patch in two passes. The first
            /// pass turns the mean absolute central difference (three channels, two directions,
            /// divided by 6) and smoothness into a base weight and a texture value. The second pass
            /// reads a copy of the base weights, so neighbours see unmodified values. It subtracts
            /// a ridge response, raises the result to selectExponent and adds a texture term. The
            /// outermost patch pixels are not written by either pass.
            /// </summary>
            private void ComputeWeights()
            {
                ComputeDerivatives();
                float[][] weightsCopy;
                for (var y = 1; y < sourceBlockHeight - 1; y++)
                {
                    var sourceRow = sourceBlock[y];
                    var weightRow = selectWeights[y];
                    var smoothRow = smoothnessMap.Rows[y];
                    var textureRow = textureMask.Rows[y];
                    for (var x = 1; x < sourceBlockWidth - 1; x++)
                    {
                        var smooth = smoothRow[x];
                        var gradient = HorizontalGradient(sourceRow, x);
                        var contrast = Math.Abs(gradient.B) + Math.Abs(gradient.G) + Math.Abs(gradient.R);
                        gradient = VerticalGradient(sourceBlock, x, y);
                        contrast = (contrast + Math.Abs(gradient.B) + Math.Abs(gradient.G) + Math.Abs(gradient.R)) / 6f;
                        // Example: contrast 0.01 and smoothness 5 give a weight of 1 - 0.6 = 0.4,
                        // which becomes 0.4001 after the offset below. The texture value is (20 *
                        // 0.01 * 5.9)^2 - 0.7 = 1.3924 - 0.7 = 0.6924.
                        var weight = 1f - 12f * contrast * smooth;
                        if (weight < 0f)
                        {
                            weight = 0f;
                        }
                        else if (weight > 1f)
                        {
                            weight = 1f;
                        }
                        // Keeps every base weight at least 0.0001 even where contrast and
                        // smoothness drive it to zero.
                        weight += 0.0001f;
                        var texture = 20f * contrast * (smooth + 0.9f);
                        texture = texture * texture - 0.7f;
                        if (texture < 0f)
                        {
                            texture = 0f;
                        }
                        else if (texture > 1f)
                        {
                            texture = 1f;
                        }
                        weightRow[x] = weight;
                        textureRow[x] = texture;
                    }
                }
                weightsCopy = CloneJaggedArray(selectWeights);
                for (var y = 1; y < sourceBlockHeight - 1; y++)
                {
                    var sourceRow = sourceBlock[y];
                    var laplacianRow = laplacian[y];
                    var weightRow = weightsCopy[y];
                    var weightRowAbove = weightsCopy[y - 1];
                    var weightRowBelow = weightsCopy[y + 1];
                    var targetRow = selectWeights[y];
                    var smoothRow = smoothnessMap.Rows[y];
                    for (var x = 1; x < sourceBlockWidth - 1; x++)
                    {
                        var smooth = smoothRow[x];
                        var gradient = HorizontalGradient(sourceRow, x);
                        var contrast = Math.Abs(gradient.B) + Math.Abs(gradient.G) + Math.Abs(gradient.R);
                        gradient = VerticalGradient(sourceBlock, x, y);
                        contrast = (contrast + Math.Abs(gradient.B) + Math.Abs(gradient.G) + Math.Abs(gradient.R)) / 6f;
                        gradient = laplacianRow[x];
                        var detail = Math.Abs(gradient.B) + Math.Abs(gradient.G) + Math.Abs(gradient.R) / 6f;
                        var weight = weightRow[x];
                        // Compares the centre weight with opposite neighbour pairs. The two
                        // diagonal responses are averaged, the vertical and horizontal ones added,
                        // and the sum divided by 3. RidgeResponse is non-zero only where the
                        // centre exceeds both members of a pair.
                        var ridge = RidgeResponse(weight - weightRowAbove[x - 1], weight - weightRowBelow[x + 1]);
                        ridge += RidgeResponse(weight - weightRowBelow[x - 1], weight - weightRowAbove[x + 1]);
                        ridge *= 0.5f;
                        ridge += RidgeResponse(weight - weightRowBelow[x], weight - weightRowAbove[x]);
                        ridge += RidgeResponse(weight - weightRow[x - 1], weight - weightRow[x + 1]);
                        ridge *= 0.33333334f;
                        ridge = weight - ridgeFactor * ridge;
                        // Values below 0.01 are mapped to 0.01 / (2 - 100r). This meets 0.01 at r
                        // = 0.01, gives 0.005 at r = 0 and stays positive for any negative r
                        // (0.0025 at r = -0.02), so Pow never sees a negative base.
                        if (ridge < 0.01)
                        {
                            ridge *= 100f;
                            ridge = 1f / (2f - ridge);
                            ridge *= 0.01f;
                        }
                        // A high exponent suppresses low weights much harder: 0.5^16 is about
                        // 0.000015, while 0.5^0.1 is about 0.933.
                        ridge = (float)Math.Pow(ridge, selectExponent);
                        var texture = 1f - 12f * contrast * smooth;
                        if (texture < 0f)
                        {
                            texture = 0f;
                        }
                        else if (texture > 1f)
                        {
                            ridge = 1f;
                        }
                        texture = 10f * detail * smooth * (0.4f + texture);
                        if (texture > 1f)
                        {
                            texture = 1f;
                        }
                        // After the cap at 1 and the squaring, the texture term lies in 0..1, so
                        // it adds at most textureBoost (0.15) to the weight.
                        texture = (float)Math.Pow(texture, 2.0);
                        ridge += textureBoost * texture;
                        if (ridge < 0f)
                        {
                            ridge = 0f;
                        }
                        targetRow[x] = ridge;
                    }
                }
                // Blurs the texture mask in place with the 1-2-1 kernel before EnlargeMask
                // interpolates it.
                textureMask.Blur();
            }
            /// <summary>
            /// Builds the four kernel sets from cumulative tables of length 2*(int)(k*scale)+1,
            /// measured in sixteenths of a target pixel. At a scale of 2, the smooth table has
            /// 2*57+1 = 115 entries and the select table 2*60+1 = 121.
            /// </summary>
            private void CreateKernels()
            {
                var length = 2 * (int)(28.8f * scaleX) + 1;
                var table = CreateSmoothEnlargeKernelIntegralTab(length);
                CreateKernelsFromIntegralTab(smoothKernelsX, targetWidth, table, length, scaleX, targetToSourceX);
                length = 2 * (int)(28.8f * scaleY) + 1;
                table = CreateSmoothEnlargeKernelIntegralTab(length);
                CreateKernelsFromIntegralTab(smoothKernelsY, targetHeight, table, length, scaleY, targetToSourceY);
                length = 2 * (int)(30.4f * scaleX) + 1;
                table = CreateSelectKernelIntegralTab(length);
                CreateKernelsFromIntegralTab(selectKernelsX, targetWidth, table, length, scaleX, targetToSourceX);
                length = 2 * (int)(30.4f * scaleY) + 1;
                table = CreateSelectKernelIntegralTab(length);
                CreateKernelsFromIntegralTab(selectKernelsY, targetHeight, table, length, scaleY, targetToSourceY);
            }
            /// <summary>
            /// For target i, the table is centred on 16i + 8, the pixel centre in sixteenths. Each
            /// of the five source pixels around the mapped centre covers sixteenths 16*s*scale to
            /// 16*(s+1)*scale. Its weight is the cumulative-table difference across that span, with
            /// both ends clamped into the table, so the five weights sum to at most 1. Example at
            /// scale 2, length 115, i = 10: the centre source is 5 and offset is 168 - 57 = 111;
            /// source 3 spans 96..128, which clamps to entries 0 and 17.
            /// </summary>
            public static void CreateKernelsFromIntegralTab(float[][] kerList, int kerListLen, float[] kerITab, int kerTabLen, float scaleF, int[] smallToBigTab)
            {
                for (var i = 0; i < kerListLen; i++)
                {
                    kerList[i] = new float[5];
                    var center = smallToBigTab[i + 552];
                    var offset = (i << 4) + 8 - (kerTabLen >> 1);
                    for (var j = 0; j < 5; j++)
                    {
                        var sourceIndex = center - 2 + j;
                        var start = (int)((sourceIndex << 4) * scaleF) - offset;
                        // The shift applies to sourceIndex + 1, because + binds tighter than <<.
                        var end = (int)((sourceIndex + 1 << 4) * scaleF) - offset;
                        if (start < 0)
                        {
                            start = 0;
                        }
                        else if (start >= kerTabLen)
                        {
                            start = kerTabLen - 1;
                        }
                        if (end < 0)
                        {
                            end = 0;
                        }
                        else if (end >= kerTabLen)
                        {
                            end = kerTabLen - 1;
                        }
                        kerList[i][j] = kerITab[end] - kerITab[start];
                    }
                }
            }
            /// <summary>
            /// Bump shape exp(2 - 1/(1+p) - 1/(1-p)) over p from -1 to 1. It is 1 at p = 0 and
            /// falls to 0 at both ends, where the 1e-8 keeps the denominators non-zero. The entries
            /// are then normalised to sum to 1. len must be at least 2 for the position formula to
            /// be defined.
            /// </summary>
            public static float[] CreateSmoothEnlargeKernelTab(int len)
            {
                int i;
                float position;
                float value;
                float sum;
                float factor;
                var table = new float[len];
                sum = 0f;
                i = 0;
                for (; i < len; i++)
                {
                    position = 2f * i / (len - 1) - 1f;
                    value = 2f - 1f / (1f + position + 1e-008f) - 1f / (1f - position + 1e-008f);
                    value = (float)Math.Exp(value);
                    table[i] = value;
                    sum += table[i];
                }
                factor = 1f / sum;
                i = 0;
                for (; i < len; i++)
                {
                    table[i] *= factor;
                }
                return table;
            }
            /// <summary>
            /// Same bump shape stored as a running sum and divided by the total, so entries rise to
            /// 1 at the last index; CreateKernelsFromIntegralTab reads it as a cumulative
            /// distribution.
            /// </summary>
            public static float[] CreateSmoothEnlargeKernelIntegralTab(int len)
            {
                int i;
                var table = new float[len];
                var sum = 0f;
                i = 0;
                for (; i < len; i++)
                {
                    var position = 2f * i / (len - 1) - 1f;
                    sum += (float)Math.Exp(2f - 1f / (1f + position + 1e-008f) - 1f / (1f - position + 1e-008f));
                    table[i] = sum;
                }
                sum = 1f / sum;
                i = 0;
                for (; i < len; i++)
                {
                    table[i] *= sum;
                }
                return table;
            }
            /// <summary>
            /// Flat-topped shape 1 - p^4, e.g. 0.9375 at p = ±0.5 and 0 at both ends, normalised to
            /// sum 1.
            /// </summary>
            public static float[] CreateSelectKernelTab(int len)
            {
                int i;
                float position;
                float value;
                float sum;
                float factor;
                var table = new float[len];
                sum = 0f;
                i = 0;
                for (; i < len; i++)
                {
                    position = 2f * i / (len - 1) - 1f;
                    value = 1f - position * position * position * position;
                    table[i] = value;
                    sum += table[i];
                }
                factor = 1f / sum;
                i = 0;
                for (; i < len; i++)
                {
                    table[i] *= factor;
                }
                return table;
            }
            /// <summary>
            /// Running sum of the 1 - p^4 shape, scaled so the last entry is 1; used for the select
            /// kernels.
            /// </summary>
            public static float[] CreateSelectKernelIntegralTab(int len)
            {
                int i;
                var table = new float[len];
                var sum = 0f;
                i = 0;
                for (; i < len; i++)
                {
                    var position = 2 * i / (float)(len - 1) - 1f;
                    var value = 1f - position * position * position * position;
                    sum += value;
                    table[i] = sum;
                }
                sum = 1f / sum;
                i = 0;
                for (; i < len; i++)
                {
                    table[i] *= sum;
                }
                return table;
            }
            /// <summary>
            /// Converts a tile column to a column index in sourceBlock by removing the patch
            /// origin.
            /// </summary>
            private int LocalSourceX(int x)
            {
                return BlockToSourceX(x) - sourceOriginX;
            }
            private int LocalSourceY(int y)
            {
                return BlockToSourceY(y) - sourceOriginY;
            }
            /// <summary>
            /// Half the difference between the right and left neighbours per channel; x must lie
            /// between 1 and row.Length - 2.
            /// </summary>
            private static Float3 HorizontalGradient(Float3[] row, int x)
            {
                var result = row[x + 1];
                result.B = (result.B - row[x - 1].B) * 0.5f;
                result.G = (result.G - row[x - 1].G) * 0.5f;
                result.R = (result.R - row[x - 1].R) * 0.5f;
                return result;
            }
            /// <summary>
            /// Half the difference between the rows below and above per channel; y must lie between
            /// 1 and rows.Length - 2.
            /// </summary>
            private static Float3 VerticalGradient(Float3[][] rows, int x, int y)
            {
                var above = rows[y - 1];
                var result = rows[y + 1][x];
                result.B = (result.B - above[x].B) * 0.5f;
                result.G = (result.G - above[x].G) * 0.5f;
                result.R = (result.R - above[x].R) * 0.5f;
                return result;
            }
            internal void ProcessRegion(Int32Rect region)
            {
                // The region's position is looked up in the padded tables, so region.X and
                // region.Y must lie between -552 and the region size plus 551.
                BeginBlock(region.X, region.Y);
                // Result and the kernels cover only the region, so the block offsets are local to
                // it; only the source origin uses the region's position.
                blockX = 0;
                blockY = 0;
                blockRight = Math.Min(blockSize, targetWidth);
                blockBottom = Math.Min(blockSize, targetHeight);
                // This sequence skips ComputeWeights, row refinement and grain, so Result holds
                // the plain 5-tap interpolation.
                ReadSourceBlock();
                EnlargeBlock();
                EnlargeMask();
                WriteBlock();
            }
            /// <summary>
            /// Tiles run row by row from the top-left. Within a tile the order matters.
            /// ComputeWeights reads the patch that ReadSourceBlock filled, and EnlargeMask needs
            /// the texture mask that ComputeWeights produced. Refinement then blends into the
            /// interpolated outputBlock, and grain perturbs the refined values before the write.
            /// </summary>
            internal void Process()
            {
                for (var y = 0; y < targetHeight; y += 512)
                {
                    for (var x = 0; x < targetWidth; x += 512)
                    {
                        BeginBlock(x, y);
                        ReadSourceBlock();
                        ComputeWeights();
                        EnlargeBlock();
                        EnlargeMask();
                        // Rows are refined in bands of 50, with a final shorter band. With
                        // blockBottom 512 the bands run 0-50 through 450-500 and then 500-512;
                        // with 100 they are 0-50 and 50-100.
                        var row = blockTop;
                        for (; row + 50 < blockBottom; row += 50)
                        {
                            RefineRows(row, row + 50);
                        }
                        RefineRows(row, blockBottom);
                        if (noiseAmount > 0f)
                        {
                            ApplyGrain();
                        }
                        WriteBlock();
                    }
                }
            }
            /// <summary>
            /// Each band is clamped to the tile and run through Parallel.For, with one RowWorker
            /// per worker as local state, so scratch arrays are never shared. Each row writes only
            /// its own outputBlock row and reads the shared patch buffers. Parallel.For returns
            /// after the whole band, so bands never overlap.
            /// </summary>
            private void RefineRows(int top, int bottom)
            {
                if (top < blockTop)
                {
                    top = blockTop;
                }
                if (bottom > blockBottom)
                {
                    bottom = blockBottom;
                }
                System.Threading.Tasks.Parallel.For<RowWorker>(top, bottom, CreateRowWorker, (int row, System.Threading.Tasks.ParallelLoopState state, RowWorker worker) =>
                {
                    worker.ProcessRow(row);
                    return worker;
                }, worker => { });
            }
            /// <summary>
            /// Applies multiplicative grain per channel: the change is 0.03 * noise * amount *
            /// value, where amount is the smallest of 0.2 * noiseAmount, the value and 1 - value.
            /// Example: noiseAmount 1, R = 0.5 and noise 0.4 give amount 0.2, so R increases by
            /// 0.012 * 0.2 * 0.5 = 0.0012. Near 0 or 1 the amount shrinks, and the change with it.
            /// The noise is indexed by target coordinates, so it repeats every 512 pixels.
            /// </summary>
            private void ApplyGrain()
            {
                if (noise == null || noiseAmount == 0f)
                {
                    return;
                }
                for (var y = blockTop; y < blockBottom; y++)
                {
                    var row = outputBlock[y];
                    for (var x = blockLeft; x < blockRight; x++)
                    {
                        var limit = 0.2f * noiseAmount;
                        var targetX = x + blockX;
                        var targetY = y + blockY;
                        var grain = 0.03f * noise[targetX, targetY];
                        var pixel = row[x];
                        var amount = limit;
                        if (pixel.R < amount)
                        {
                            amount = pixel.R;
                        }
                        if (1f - pixel.R < amount)
                        {
                            amount = 1f - pixel.R;
                        }
                        pixel.R += grain * amount * pixel.R;
                        amount = limit;
                        if (pixel.G < amount)
                        {
                            amount = pixel.G;
                        }
                        if (1.0 - pixel.G < amount)
                        {
                            amount = 1f - pixel.G;
                        }
                        pixel.G += grain * amount * pixel.G;
                        amount = limit;
                        if (pixel.B < amount)
                        {
                            amount = pixel.B;
                        }
                        if (1.0 - pixel.B < amount)
                        {
                            amount = 1f - pixel.B;
                        }
                        pixel.B += grain * amount * pixel.B;
                        row[x] = pixel;
                    }
                }
            }
            /// <summary>
            /// Same ring-buffered separable interpolation as EnlargeBlock, applied to the blurred
            /// texture mask and written to enlargedMask.
            /// </summary>
            private void EnlargeMask()
            {
                var rows = new float[5][];
                var sourceY = LocalSourceY(0);
                for (var i = 0; i < 5; i++)
                {
                    rows[i] = new float[blockSize];
                    EnlargeMaskRow(sourceY + i - 2, rows[i]);
                }
                for (var y = 0; y < blockSize; y++)
                {
                    var targetY = y + blockY;
                    var kernel = smoothKernelsY[(targetY >= 0 && targetY < targetHeight) ? targetY : 0];
                    var currentY = LocalSourceY(y);
                    if (currentY > sourceY)
                    {
                        sourceY = currentY;
                        var first = rows[0];
                        rows[0] = rows[1];
                        rows[1] = rows[2];
                        rows[2] = rows[3];
                        rows[3] = rows[4];
                        rows[4] = first;
                        EnlargeMaskRow(sourceY + 2, rows[4]);
                    }
                    var target = enlargedMask[y];
                    for (var x = 0; x < blockSize; x++)
                    {
                        target[x] = rows[0][x] * kernel[0] + rows[1][x] * kernel[1] + rows[2][x] * kernel[2] + rows[3][x] * kernel[3] + rows[4][x] * kernel[4];
                    }
                }
            }
            /// <summary>
            /// Horizontal pass over one mask row, using each target column's smooth kernel.
            /// </summary>
            private void EnlargeMaskRow(int sourceRow, float[] target)
            {
                var row = textureMask.Rows[sourceRow];
                for (var x = 0; x < blockSize; x++)
                {
                    var targetX = x + blockX;
                    var kernel = smoothKernelsX[(targetX >= 0 && targetX < targetWidth) ? targetX : 0];
                    var center = LocalSourceX(x);
                    target[x] = row[center - 2] * kernel[0] + row[center - 1] * kernel[1] + row[center] * kernel[2] + row[center + 1] * kernel[3] + row[center + 2] * kernel[4];
                }
            }
            /// <summary>
            /// Takes the smaller of the two differences and returns 6 times its square, or 0 when
            /// it is negative; 0.1 and 0.3 give 6 * 0.01 = 0.06. A non-zero result needs the centre
            /// to exceed both neighbours of the pair.
            /// </summary>
            private static float RidgeResponse(float first, float second)
            {
                if (first > second)
                {
                    first = second;
                }
                if (first < 0f)
                {
                    return 0f;
                }
                return 6f * (float)Math.Pow(first, 2.0);
            }
            /// <summary>
            /// Makes three passes over the patch. The first stores central first differences,
            /// second differences, the mixed difference, and the centre minus a 3x3 mean weighted 1
            /// at corners and 2 at edges (total 12). The second sums the mean channel difference to
            /// all 49 pixels of a 7x7 window and stores 1/(0.5*sum + 0.05), so a flat window gives
            /// 20 and a sum of 2 gives about 0.95. The third takes the 3x3 minimum from a copy,
            /// spreading low values by one pixel.
            /// </summary>
            private void ComputeDerivatives()
            {
                float[][] smoothCopy;
                for (var y = 1; y < sourceBlockHeight - 1; y++)
                {
                    var above = sourceBlock[y - 1];
                    var centerRow = sourceBlock[y];
                    var below = sourceBlock[y + 1];
                    var gradientXRow = gradientX[y];
                    var gradientYRow = gradientY[y];
                    var curvatureXRow = curvatureX[y];
                    var curvatureYRow = curvatureY[y];
                    var gradientXYRow = gradientXY[y];
                    var laplacianRow = laplacian[y];
                    for (var x = 1; x < sourceBlockWidth - 1; x++)
                    {
                        var topLeft = above[x - 1];
                        var top = above[x];
                        var topRight = above[x + 1];
                        var left = centerRow[x - 1];
                        var middle = centerRow[x];
                        var right = centerRow[x + 1];
                        var bottomLeft = below[x - 1];
                        var bottom = below[x];
                        var bottomRight = below[x + 1];
                        gradientXRow[x] = 0.5f * (right - left);
                        gradientYRow[x] = 0.5f * (bottom - top);
                        curvatureXRow[x] = right + left - 2f * middle;
                        curvatureYRow[x] = bottom + top - 2f * middle;
                        gradientXYRow[x] = 0.25f * (bottomRight - topRight - bottomLeft + topLeft);
                        laplacianRow[x] = middle - (topLeft + bottomLeft + topRight + bottomRight + (top + bottom + left + right) * 2f) / 12f;
                    }
                }
                for (var y = 3; y < sourceBlockHeight - 3; y++)
                {
                    var sourceRow = sourceBlock[y];
                    var smoothRow = smoothnessMap.Rows[y];
                    for (var x = 3; x < sourceBlockWidth - 3; x++)
                    {
                        var variation = 0f;
                        var center = sourceRow[x];
                        for (var i = 0; i < 7; i++)
                        {
                            var neighborRow = sourceBlock[y - 3 + i];
                            for (var j = 0; j < 7; j++)
                            {
                                var neighbor = neighborRow[x - 3 + j];
                                variation += (Math.Abs(neighbor.B - center.B) + Math.Abs(neighbor.G - center.G) + Math.Abs(neighbor.R - center.R)) / 3f;
                            }
                        }
                        smoothRow[x] = 1f / (variation * 0.5f + 0.05f);
                    }
                }
                smoothCopy = CloneJaggedArray(smoothnessMap.Rows);
                for (var y = 1; y < sourceBlockHeight - 1; y++)
                {
                    var smoothRow = smoothnessMap.Rows[y];
                    for (var x = 1; x < sourceBlockWidth - 1; x++)
                    {
                        // Starts above the largest smoothness the map can hold, 20, so the first
                        // value read replaces it.
                        var minimum = 1000f;
                        for (var i = 0; i < 3; i++)
                        {
                            var copyRow = smoothCopy[y - 1 + i];
                            for (var j = 0; j < 3; j++)
                            {
                                var value = copyRow[x - 1 + j];
                                if (minimum > value)
                                {
                                    minimum = value;
                                }
                            }
                        }
                        smoothRow[x] = minimum;
                    }
                }
                // Blurred returns a new grid with a zero border, so after the two blurs the outer
                // ring of the map is 0.
                smoothnessMap = smoothnessMap.Blurred().Blurred();
            }
            /// <summary>
            /// Local-state factory for Parallel.For: each worker gets its own RowWorker and scratch
            /// arrays.
            /// </summary>
            private RowWorker CreateRowWorker()
            {
                return new RowWorker(this);
            }
            /// <summary>
            /// Per-worker scratch for refining one target row. Every 25-element array holds a 5x5
            /// source neighbourhood in row-major order (index = column + 5 * row). The
            /// neighbourhood surrounds the source pixel that the current target column maps to.
            /// </summary>
            private sealed class RowWorker
            {
                private readonly float[] distanceWeights;
                private readonly Float3[] neighbors;
                private readonly float detailAmount;
                private readonly Float3[] gradientsX;
                private readonly Float3[] gradientsY;
                private readonly Float3[] curvaturesX;
                private readonly Float3[] curvaturesY;
                private readonly Float3[] gradientsXY;
                private readonly Float3[] laplacians;
                private readonly Enlarger owner;
                private readonly int[] noiseX;
                private readonly int[] noiseY;
                private readonly float[] noiseValues;
                private readonly float[] smoothness;
                private readonly Float3[] candidates;
                private readonly Float3[] offsets;
                private readonly Float3[] offsetSteps;
                private readonly Float3[] offsetStepDeltas;
                private readonly float[] selectWeights;
                public RowWorker(Enlarger enlarger)
                {
                    owner = enlarger;
                    neighbors = new Float3[25];
                    selectWeights = new float[25];
                    smoothness = new float[25];
                    distanceWeights = new float[25];
                    noiseX = new int[25];
                    noiseY = new int[25];
                    noiseValues = new float[25];
                    // Copied once, so later changes to the owner's detailAmount are not seen by
                    // this worker.
                    detailAmount = enlarger.detailAmount;
                    gradientsX = new Float3[25];
                    gradientsY = new Float3[25];
                    curvaturesX = new Float3[25];
                    curvaturesY = new Float3[25];
                    gradientsXY = new Float3[25];
                    laplacians = new Float3[25];
                    candidates = new Float3[25];
                    offsets = new Float3[25];
                    offsetSteps = new Float3[25];
                    offsetStepDeltas = new Float3[25];
                }
                /// <summary>
                /// Refines tile row `row` from blockLeft to blockRight. The neighbourhood is
                /// reloaded whenever the mapped source column advances. Each pixel's 25 candidates
                /// are weighted by selection weight, select kernels, similarity to the current
                /// pixel, a distance boost and optional noise. The weighted mean is then blended
                /// into the pixel by the texture mask.
                /// </summary>
                internal void ProcessRow(int row)
                {
                    // The select kernel for this target row gives each of the five neighbourhood
                    // rows its weight.
                    var kernelY = owner.selectKernelsY[row + owner.blockY];
                    var sourceX = owner.LocalSourceX(0);
                    var sourceY = owner.LocalSourceY(row);
                    // Gives the row's position in source units relative to the neighbourhood's top
                    // row, less 0.25. At a scale of 2 and target row 11, the top is ToSourceY(11)
                    // - 2 = 3, so fractionY = 5.5 - 3 - 0.25 = 2.25 and window row i lies 2.25 - i
                    // away.
                    var top = sourceY - 2 + owner.sourceOriginY;
                    var fractionY =
                        (row + owner.blockY) * owner.inverseScaleY - top - 0.25f;
                    // Becomes true at the first pixel that passes the mask test; the incremental
                    // offsets are kept up to date only from then on.
                    var initialized = false;
                    var pixels = owner.outputBlock[row];
                    var mask = owner.enlargedMask[row];
                    LoadNeighborhood(sourceX, sourceY);
                    for (var x = owner.blockLeft; x < owner.blockRight; x++)
                    {
                        var kernelX = owner.selectKernelsX[x + owner.blockX];
                        var currentX = owner.LocalSourceX(x);
                        var left = currentX - 2 + owner.sourceOriginX;
                        // Same construction as fractionY; it grows by inverseScaleX per target
                        // column and drops back by 1 when the window shifts right.
                        var fractionX =
                            (x + owner.blockX) * owner.inverseScaleX - left - 0.25f;
                        int index;
                        Float3 pixel, reference;
                        float[] weights;
                        float blend;
                        // When the window shifts right, each row's first four offsets take their
                        // right neighbour's offset advanced one step. The new fifth column is
                        // computed directly at dx = fractionX - 4. Otherwise, all 25 offsets are
                        // advanced in place.
                        if (currentX > sourceX)
                        {
                            sourceX = currentX;
                            LoadNeighborhood(sourceX, sourceY);
                            if (initialized && detailAmount > 0f)
                            {
                                index = 0;
                                for (var i = 0; i < 5; i++)
                                {
                                    for (var j = 0; j < 4; j++)
                                    {
                                        offsets[index] = offsets[index + 1];
                                        // Forward differencing: offsets are quadratic in dx, so
                                        // moving dx by inverseScaleX adds the step, and the step
                                        // grows by a constant second difference. With only
                                        // curvatureX at 1, detailAmount 1 and inverseScaleX 0.5
                                        // from dx 0, the offsets are 0, 0.0875 and 0.35. These
                                        // match 0.35*dx² at 0, 0.5 and 1.
                                        var step = offsetSteps[index] = offsetSteps[index + 1];
                                        var stepDelta = offsetStepDeltas[index] = offsetStepDeltas[index + 1];
                                        offsets[index].B += step.B;
                                        offsets[index].G += step.G;
                                        offsets[index].R += step.R;
                                        offsetSteps[index].B += stepDelta.B;
                                        offsetSteps[index].G += stepDelta.G;
                                        offsetSteps[index].R += stepDelta.R;
                                        index++;
                                    }
                                    var dx = fractionX - 4f;
                                    var dy = fractionY - i;
                                    ComputeOffset(dx, dy, index);
                                    index++;
                                }
                            }
                        }
                        else if (initialized && detailAmount > 0f)
                        {
                            index = 0;
                            for (var i = 0; i < 5; i++)
                            {
                                for (var j = 0; j < 5; j++)
                                {
                                    offsets[index].B += offsetSteps[index].B;
                                    offsets[index].G += offsetSteps[index].G;
                                    offsets[index].R += offsetSteps[index].R;
                                    offsetSteps[index].B += offsetStepDeltas[index].B;
                                    offsetSteps[index].G += offsetStepDeltas[index].G;
                                    offsetSteps[index].R += offsetStepDeltas[index].R;
                                    index++;
                                }
                            }
                        }
                        pixel = pixels[x];
                        reference = pixel;
                        // The reference is the current pixel scaled by 1 + noiseAmount * 0.01 *
                        // noise and clipped; candidates are compared against it.
                        if (owner.noise != null && owner.noiseAmount > 0f)
                        {
                            var grain = owner.noise[x + owner.blockX, row + owner.blockY];
                            var factor = owner.noiseAmount * 0.01f * grain;
                            reference.B += factor * reference.B;
                            reference.G += factor * reference.G;
                            reference.R += factor * reference.R;
                            reference.Clip();
                        }
                        weights = new float[25];
                        // Mask values at or below 0.01 leave the smooth pixel unchanged. Above
                        // that, the value is scaled by 1.5 and passed through smoothstep, capped
                        // at 1: mask 0.35 gives 0.51, then 0.51² * (3 - 1.02) ≈ 0.515.
                        blend = mask[x] - 0.01f;
                        if (blend > 0f)
                        {
                            blend *= 1.5f;
                            blend = blend > 1f ? 1f : blend * blend * (3f - 2f * blend);
                            float total;
                            Float3 result;
                            // The first blended pixel of the row computes all 25 offsets directly;
                            // later pixels reuse the incrementally updated ones.
                            if (detailAmount > 0f && !initialized)
                            {
                                index = 0;
                                for (var i = 0; i < 5; i++)
                                {
                                    var dy = fractionY - i;
                                    for (var j = 0; j < 5; j++)
                                    {
                                        ComputeOffset(fractionX - j, dy, index);
                                        index++;
                                    }
                                }
                            }
                            total = 0f;
                            initialized = true;
                            index = 0;
                            for (var i = 0; i < 5; i++)
                            {
                                for (var j = 0; j < 5; j++)
                                {
                                    float weight;
                                    // With detail on, each candidate is the neighbour extrapolated
                                    // by its offset. detailWeight times the mean absolute offset
                                    // adds a penalty that lowers the weight of far-reaching
                                    // extrapolations.
                                    if (detailAmount > 0.0)
                                    {
                                        candidates[index].B = offsets[index].B + neighbors[index].B;
                                        candidates[index].G = offsets[index].G + neighbors[index].G;
                                        candidates[index].R = offsets[index].R + neighbors[index].R;
                                        weight = owner.detailWeight * (Math.Abs(offsets[index].B) +
                                                                       Math.Abs(offsets[index].G) +
                                                                       Math.Abs(offsets[index].R)) / 3f;
                                    }
                                    else
                                    {
                                        candidates[index] = neighbors[index];
                                        weight = 0f;
                                    }
                                    // The score is 10 * (penalty + mean channel difference from
                                    // the reference) * smoothness, so differences count more in
                                    // flat areas. Its index is (int)(score * 999), capped at 999;
                                    // a score of 0.05 reads entry 49.
                                    var difference = (Math.Abs(candidates[index].B - reference.B) +
                                                      Math.Abs(candidates[index].G - reference.G) +
                                                      Math.Abs(candidates[index].R - reference.R)) / 3f;
                                    weight = 10f * (weight + difference) * smoothness[index];
                                    weight = selectWeights[index] * kernelX[j] * kernelY[i] * owner.similarityTable[
                                        (weight >= 1f)
                                            ? 999
                                            : ((int)(weight * 999f))];
                                    var dx = fractionX - j;
                                    var dy = fractionY - i;
                                    // distance is 1 - (dx² + dy²) * 2/3, at most 1 and floored at
                                    // 0 for the index; dx = dy = 0.25 gives about 0.917, entry
                                    // 915. The boost table value is pulled toward 1 by the
                                    // neighbour's distance weight, so neighbours with a weak
                                    // Laplacian get almost no boost.
                                    var distance = 1f - (dx * dx + dy * dy) * 0.6666667f;
                                    var boost = 1f + (owner.distanceBoostTable[(distance < 0f) ? 0 : ((int)(distance * 999f))] -
                                                      1f) *
                                                distanceWeights[index];
                                    weight *= boost;
                                    if (owner.noise != null && owner.noiseAmount > 0f)
                                    {
                                        // Samples the noise near the neighbour's hashed location,
                                        // moved by dx and dy in target pixels, and compares it
                                        // with the neighbour's own noise value. The boost is
                                        // reflected into 0.01..3: -0.5 becomes 0.52 and 3.4
                                        // becomes 2.6. A value of 6.5 reflects to -0.5 and then to
                                        // 0.52 on the second check.
                                        var sampleX = (int)(dx * owner.scaleX) + noiseX[index];
                                        var sampleY = (int)(dy * owner.scaleY) + noiseY[index];
                                        boost = 1f + 1.5f * owner.noiseAmount * (owner.noise[sampleX, sampleY] - noiseValues[index]);
                                        if (boost < 0.01)
                                        {
                                            boost = 0.01f + (0.01f - boost);
                                        }
                                        if (boost > 3f)
                                        {
                                            boost = 3f - (boost - 3f);
                                        }
                                        if (boost < 0.01)
                                        {
                                            boost = 0.01f + (0.01f - boost);
                                        }
                                        weight *= boost;
                                    }
                                    // Keeps each weight, and so the total, above zero, so the
                                    // division below is defined even when every factor is zero.
                                    weight += 1E-09f;
                                    weights[index] = weight;
                                    total += weight;
                                    index++;
                                }
                            }
                            result = default(Float3);
                            index = 0;
                            for (; index < 25; index++)
                            {
                                // Normalising by the total makes the 25 weights sum to 1, so the
                                // result is a weighted mean of the candidates.
                                weights[index] /= total;
                                result.B += weights[index] * candidates[index].B;
                                result.G += weights[index] * candidates[index].G;
                                result.R += weights[index] * candidates[index].R;
                            }
                            // Moves the pixel toward the weighted mean by blend: blend 1 replaces
                            // it and blend 0.5 lands halfway.
                            pixel.B += (result.B - pixel.B) * blend;
                            pixel.G += (result.G - pixel.G) * blend;
                            pixel.R += (result.R - pixel.R) * blend;
                        }
                        pixels[x] = pixel;
                    }
                }
                /// <summary>
                /// Quadratic extrapolation of neighbour `index` to offset (dx, dy), scaled by
                /// detailAmount. It also stores the first and second forward differences for a dx
                /// step of inverseScaleX, which ProcessRow uses to advance along the row.
                /// </summary>
                private void ComputeOffset(float dx, float dy, int index)
                {
                    offsets[index].B = (dx * gradientsX[index].B + dy * gradientsY[index].B +
                                        0.35f * dx * dx * curvaturesX[index].B + 0.35f * dy * dy * curvaturesY[index].B +
                                        0.7f * dx * dy * gradientsXY[index].B) * detailAmount;
                    offsets[index].G = (dx * gradientsX[index].G + dy * gradientsY[index].G +
                                        0.35f * dx * dx * curvaturesX[index].G + 0.35f * dy * dy * curvaturesY[index].G +
                                        0.7f * dx * dy * gradientsXY[index].G) * detailAmount;
                    offsets[index].R = (dx * gradientsX[index].R + dy * gradientsY[index].R +
                                        0.35f * dx * dx * curvaturesX[index].R + 0.35f * dy * dy * curvaturesY[index].R +
                                        0.7f * dx * dy * gradientsXY[index].R) * detailAmount;
                    offsetSteps[index].B = (owner.inverseScaleX * gradientsX[index].B + 0.35f * owner.inverseScaleX *
                                            (2f * dx + owner.inverseScaleX) * curvaturesX[index].B +
                                            0.7f * owner.inverseScaleX * dy * gradientsXY[index].B) * detailAmount;
                    offsetSteps[index].G = (owner.inverseScaleX * gradientsX[index].G + 0.35f * owner.inverseScaleX *
                                            (2f * dx + owner.inverseScaleX) * curvaturesX[index].G +
                                            0.7f * owner.inverseScaleX * dy * gradientsXY[index].G) * detailAmount;
                    offsetSteps[index].R = (owner.inverseScaleX * gradientsX[index].R + 0.35f * owner.inverseScaleX *
                                            (2f * dx + owner.inverseScaleX) * curvaturesX[index].R +
                                            0.7f * owner.inverseScaleX * dy * gradientsXY[index].R) * detailAmount;
                    offsetStepDeltas[index].B = 0.7f * detailAmount * owner.inverseScaleX * owner.inverseScaleX *
                                                curvaturesX[index].B;
                    offsetStepDeltas[index].G = 0.7f * detailAmount * owner.inverseScaleX * owner.inverseScaleX *
                                                curvaturesX[index].G;
                    offsetStepDeltas[index].R = 0.7f * detailAmount * owner.inverseScaleX * owner.inverseScaleX *
                                                curvaturesX[index].R;
                }
                /// <summary>
                /// Copies the 5x5 window centred on patch pixel (x, y) from every per-pixel buffer.
                /// distanceWeight is min(1, sum of |Laplacian| * smoothness * 10) raised to the 8th
                /// power by three squarings. So 0.5 becomes about 0.0039, and only strong detail
                /// keeps a weight near 1.
                /// </summary>
                private void LoadNeighborhood(int x, int y)
                {
                    for (var i = 0; i < 5; i++)
                    {
                        var rowIndex = y - 2 + i;
                        var sourceRow = owner.sourceBlock[rowIndex];
                        var gradientXRow = owner.gradientX[rowIndex];
                        var gradientYRow = owner.gradientY[rowIndex];
                        var curvatureXRow = owner.curvatureX[rowIndex];
                        var curvatureYRow = owner.curvatureY[rowIndex];
                        var gradientXYRow = owner.gradientXY[rowIndex];
                        var laplacianRow = owner.laplacian[rowIndex];
                        var weightRow = owner.selectWeights[rowIndex];
                        var smoothRow = owner.smoothnessMap.Rows[rowIndex];
                        for (var j = 0; j < 5; j++)
                        {
                            var index = j + 5 * i;
                            var column = x - 2 + j;
                            neighbors[index] = sourceRow[column];
                            selectWeights[index] = weightRow[column];
                            gradientsX[index] = gradientXRow[column];
                            gradientsY[index] = gradientYRow[column];
                            curvaturesX[index] = curvatureXRow[column];
                            curvaturesY[index] = curvatureYRow[column];
                            gradientsXY[index] = gradientXYRow[column];
                            laplacians[index] = laplacianRow[column];
                            smoothness[index] = smoothRow[column];
                            var distanceWeight = (Math.Abs(laplacians[index].B) + Math.Abs(laplacians[index].G) +
                                                  Math.Abs(laplacians[index].R)) * smoothness[index] * 10f;
                            if (distanceWeight > 1f)
                            {
                                distanceWeight = 1f;
                            }
                            distanceWeight *= distanceWeight;
                            distanceWeight *= distanceWeight;
                            distanceWeight *= distanceWeight;
                            distanceWeights[index] = distanceWeight;
                            // With noise on, the patch coordinates are hashed into noise grid
                            // positions. Sample writes the hashed coordinates back, and ProcessRow
                            // adds its per-pixel displacement to them.
                            if (owner.noise != null && owner.noiseAmount != 0f)
                            {
                                noiseX[index] = column;
                                noiseY[index] = rowIndex;
                                owner.noise.Sample(ref noiseX[index], ref noiseY[index],
                                    out noiseValues[index]);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Copies the patch pixel by pixel through the BitmapData indexer, starting at the
            /// tile's source origin. Coordinates outside the image at tile edges are passed to that
            /// indexer unchanged.
            /// </summary>
            private void ReadSourceBlock()
            {
                int x;
                int sourceX;
                var width = source.Width;
                var height = source.Height;
                var originX = sourceOriginX;
                var y = 0;
                var sourceY = sourceOriginY;
                // The loop runs over the block dimensions. Rows and columns are written into
                // sourceBlock, which is sourceBlockHeight by sourceBlockWidth.
                while (y < sourceBlockHeight)
                {
                    sourceX = originX;
                    var row = sourceBlock[y];
                    x = 0;
                    while (x < sourceBlockWidth)
                    {
                        row[x] = ReadSourcePixel(sourceX, sourceY);
                        x++;
                        sourceX++;
                    }
                    y++;
                    sourceY++;
                }
            }
            private Float3 ReadSourcePixel(int x, int y)
            {
                return source[x, y];
            }
            /// <summary>
            /// Adds the tile origin to a tile column before the table lookup.
            /// </summary>
            private int BlockToSourceX(int x)
            {
                return ToSourceX(x + blockX);
            }
            private int BlockToSourceY(int y)
            {
                return ToSourceY(y + blockY);
            }
            /// <summary>
            /// Clamps both inputs to 0..1 and picks a position in the seven-entry tables: sharpness
            /// 1 gives position 0, and sharpness 0 gives 6, where upper also stays 6. Example at
            /// sharpness 0.6: position is about 2.4, so the select exponent is 4*0.6 + 2*0.4 = 3.2
            /// and the flat one 2.5*0.6 + 1*0.4 = 1.9. Flatness 0.5 mixes them to 2.55.
            /// </summary>
            private void SetupTables(float sharpness, float flatness)
            {
                if (sharpness < 0f)
                {
                    sharpness = 0f;
                }
                else if (sharpness > 1f)
                {
                    sharpness = 1f;
                }
                if (flatness < 0f)
                {
                    flatness = 0f;
                }
                else if (flatness > 1f)
                {
                    flatness = 1f;
                }
                var position = (1f - sharpness) * 6f;
                var lower = (int)position;
                position -= lower;
                var upper = (lower > 5) ? 6 : (lower + 1);
                detailAmount = 1f - flatness;
                var value = SelectExponents[lower] * (1f - position) + SelectExponents[upper] * position;
                selectExponent = SelectExponentsFlat[lower] * (1f - position) + SelectExponentsFlat[upper] * position;
                selectExponent = selectExponent * flatness + value * (1f - flatness);
                value = DistanceGains[lower] * (1f - position) + DistanceGains[upper] * position;
                var distanceGain = (DistanceGainsFlat[lower] * (1f - position) + DistanceGainsFlat[upper] * position) * flatness + value * (1f - flatness);
                value = DistanceExponents[lower] * (1f - position) + DistanceExponents[upper] * position;
                var distanceExponent = (DistanceExponentsFlat[lower] * (1f - position) + DistanceExponentsFlat[upper] * position) * flatness + value * (1f - flatness);
                value = FalloffExponents[lower] * (1f - position) + FalloffExponents[upper] * position;
                var falloffExponent = (FalloffExponentsFlat[lower] * (1f - position) + FalloffExponentsFlat[upper] * position) * flatness + value * (1f - flatness);
                // Entry i covers t = i/1000. Similarity is smoothstep(1 - t) raised to
                // falloffExponent, so it is 1 at t = 0 and near 0 at the last entry; with
                // falloffExponent 1, t = 0.5 gives 0.5. The distance boost is 1 + distanceGain *
                // t^distanceExponent, rising toward 1 + gain as t nears 1.
                for (var i = 0; i < 1000; i++)
                {
                    var t = i / 1000f;
                    var falloff = 1f - t;
                    if (falloff < 0f)
                    {
                        falloff = 0f;
                    }
                    falloff = falloff * falloff * (3f - 2f * falloff);
                    similarityTable[i] = (float)Math.Pow(falloff, falloffExponent);
                    distanceBoostTable[i] = 1f + distanceGain * (float)Math.Pow(t, distanceExponent);
                }
            }
            /// <summary>
            /// Clips every pixel of the valid tile area and stores it at row y + blockY, column x +
            /// blockX of Result's row-major buffer.
            /// </summary>
            private void WriteBlock()
            {
                var region = new Int32Rect(blockLeft, blockTop, blockRight - blockLeft - 1, blockBottom - blockTop - 1);
                Console.WriteLine("WriteDstBlock " + region.ToString());
                for (var y = blockTop; y < blockBottom; y++)
                {
                    var targetY = y + blockY;
                    var row = outputBlock[y];
                    for (var x = blockLeft; x < blockRight; x++)
                    {
                        var pixel = row[x];
                        pixel.Clip();
                        Result.Pixels[targetY * targetWidth + x + blockX] = pixel;
                    }
                }
            }
        }
        /// <summary>
        /// Rectangular float grid stored as jagged rows, used for the smoothness map, the texture
        /// mask and the noise values.
        /// </summary>
        private sealed class FloatGrid
        {
            public readonly int Width;
            public readonly int Height;
            public readonly float[][] Rows;
            public FloatGrid(int width, int height)
            {
                Width = width;
                Height = height;
                Rows = CreateJaggedRectArray<float>(height, width);
            }
            public void Add(int x, int y, float value)
            {
                Rows[y][x] += value;
            }
            private void Multiply(int x, int y, float factor)
            {
                Rows[y][x] *= factor;
            }
            /// <summary>
            /// Multiplies every cell by the factor.
            /// </summary>
            public void Scale(float factor)
            {
                for (var y = 0; y < Height; y++)
                {
                    for (var x = 0; x < Width; x++)
                    {
                        Multiply(x, y, factor);
                    }
                }
            }
            /// <summary>
            /// Doubles a row: each sample yields two outputs, one leaning toward its left neighbour
            /// and one toward its right, with weights 5/16, 10/16 and 1/16. At the left edge,
            /// values[0] serves as its own left neighbour; at the right edge, values[0] serves as
            /// the right neighbour. Width must be at least 2.
            /// </summary>
            private void UpsampleRow(int row, float[] target)
            {
                var values = Rows[row];
                var first = values[0];
                var previous = values[0];
                var current = values[0];
                var next = values[1];
                var index = 0;
                target[index++] = Interpolate(previous, current, next);
                target[index++] = Interpolate(next, current, previous);
                for (var i = 1; i < Width - 1; i++)
                {
                    previous = values[i - 1];
                    current = values[i];
                    next = values[i + 1];
                    target[index++] = Interpolate(previous, current, next);
                    target[index++] = Interpolate(next, current, previous);
                }
                previous = values[Width - 2];
                current = values[Width - 1];
                target[index++] = Interpolate(previous, current, first);
                target[index] = Interpolate(first, current, previous);
            }
            /// <summary>
            /// Returns a new grid with the 1-2-1 binomial 3x3 blur (weights summing to 16) applied
            /// to interior cells; its border cells stay 0.
            /// </summary>
            public FloatGrid Blurred()
            {
                var result = new FloatGrid(Width, Height);
                for (var y = 1; y < Height - 1; y++)
                {
                    var target = result.Rows[y];
                    var row = Rows[y];
                    var above = Rows[y - 1];
                    var below = Rows[y + 1];
                    for (var x = 1; x < Width - 1; x++)
                    {
                        var sum = above[x - 1] + 2f * above[x] + above[x + 1];
                        sum += 2f * (row[x - 1] + 2f * row[x] + row[x + 1]);
                        sum += below[x - 1] + 2f * below[x] + below[x + 1];
                        sum *= 0.0625f;
                        target[x] = sum;
                    }
                }
                return result;
            }
            /// <summary>
            /// Doubles both dimensions: rows are doubled with UpsampleRow, then combined vertically
            /// with the same 5-10-1 weights. Vertically the grid wraps: the row above row 0 is the
            /// last row, and the row below the last is row 0.
            /// </summary>
            public FloatGrid Upsampled()
            {
                var result = new FloatGrid(Width * 2, Height * 2);
                var previous = new float[2 * Width];
                var current = new float[2 * Width];
                var next = new float[2 * Width];
                // current starts as the last row and next as row 0; each iteration shifts the
                // three buffers and loads the following row.
                UpsampleRow(Height - 1, current);
                UpsampleRow(0, next);
                for (var y = 0; y < Height; y++)
                {
                    var spare = previous;
                    previous = current;
                    current = next;
                    next = spare;
                    UpsampleRow((y < Height - 1) ? (y + 1) : 0, next);
                    var even = result.Rows[2 * y];
                    var odd = result.Rows[2 * y + 1];
                    for (var x = 0; x < 2 * Width; x++)
                    {
                        even[x] = Interpolate(previous[x], current[x], next[x]);
                        odd[x] = Interpolate(next[x], current[x], previous[x]);
                    }
                }
                return result;
            }
            /// <summary>
            /// Same blur as Blurred, written back in place from a copy, so border cells keep their
            /// values instead of becoming 0.
            /// </summary>
            public void Blur()
            {
                var copy = CloneJaggedArray(Rows);
                for (var y = 1; y < Height - 1; y++)
                {
                    var target = Rows[y];
                    var above = copy[y - 1];
                    var row = copy[y];
                    var below = copy[y + 1];
                    for (var x = 1; x < Width - 1; x++)
                    {
                        target[x] = (above[x - 1] + 2f * above[x] + above[x + 1] + 2f * (row[x - 1] + 2f * row[x] + row[x + 1]) + below[x - 1] + 2f * below[x] + below[x + 1]) * 0.0625f;
                    }
                }
            }
            /// <summary>
            /// Weights 5, 10 and 1 sum to 16, so a constant input stays constant; near 1 with
            /// centre and far at 0 gives 0.3125.
            /// </summary>
            private static float Interpolate(float near, float center, float far)
            {
                return (near * 5f + center * 10f + far) * 0.0625f;
            }
        }
        /// <summary>
        /// Fixed 512x512 noise grid built once per Enlarger; reads wrap their coordinates with
        /// &amp; 511.
        /// </summary>
        private sealed class NoiseField
        {
            private FloatGrid values;
            private readonly float inverseScale;
            private readonly PseudoRandom random;
            private readonly int[] permutation;
            private readonly float scale;
            /// <summary>
            /// Uses the default seeds, so the same scale always produces the same field.
            /// </summary>
            public NoiseField(float scale)
            {
                this.scale = scale;
                random = new PseudoRandom();
                inverseScale = 1f / scale;
                permutation = new int[4096];
                ShufflePermutation();
                BuildField();
            }
            /// <summary>
            /// Adds uniform noise in -amplitude/2..amplitude/2 to every cell.
            /// </summary>
            private void AddNoise(FloatGrid grid, float amplitude)
            {
                for (var y = 0; y < grid.Height; y++)
                {
                    for (var x = 0; x < grid.Width; x++)
                    {
                        var value = (random.NextFloat() - 0.5f) * amplitude;
                        grid.Add(x, y, value);
                    }
                }
            }
            /// <summary>
            /// Starts from the identity and performs 16384 swaps at pseudo-random positions in
            /// 0..4095. Because + binds tighter than &amp;, the second index is (seed + draw) &amp;
            /// 4095.
            /// </summary>
            private void ShufflePermutation()
            {
                for (var i = 0; i < 4096; i++)
                {
                    permutation[i] = i;
                }
                for (var i = 0; i < 16384; i++)
                {
                    var seed = 3615232L + (random.Next() >> 5);
                    var first = seed & 4095L;
                    var second = seed + (random.Next() >> 5) & 4095L;
                    var swap = permutation[first];
                    permutation[first] = permutation[second];
                    permutation[second] = swap;
                }
            }
            /// <summary>
            /// Starts from a 4x4 zero grid and upsamples seven times, 4 * 2^7 = 512, adding noise
            /// after each step. frequency starts at scale/128 and doubles each octave. The
            /// amplitude is smoothstep(2 * frequency), capped at 1, times 1.5/(octave + 1)², since
            /// the exponent passed is -1 - octave. At scale 2 the first octave gets 0.0625² * 2.875
            /// * 1.5 ≈ 0.0168. The field is then multiplied by 1000/scale.
            /// </summary>
            private void BuildField()
            {
                var frequency = scale / 128f;
                var grid = new FloatGrid(4, 4);
                for (var octave = 0; octave < 7; octave++)
                {
                    grid = grid.Upsampled();
                    frequency *= 2f;
                    var amplitude = 2f * frequency;
                    amplitude = (amplitude > 1f) ? 1f : (amplitude * amplitude * (3f - 2f * amplitude));
                    amplitude *= ScaleBySquare(1.5f, 9 - octave - 2 - 8);
                    AddNoise(grid, amplitude);
                }
                values = grid;
                values.Scale(1000f * inverseScale);
            }
            /// <summary>
            /// Hashes the coordinates in place, masks them to 0..511 and returns the grid value
            /// there; afterwards the caller's x and y hold the hashed position.
            /// </summary>
            public void Sample(ref int x, ref int y, out float value)
            {
                Hash(ref x, ref y);
                x &= 511;
                y &= 511;
                value = values.Rows[y][x];
            }
            /// <summary>
            /// Negative exponents divide by the square, 0 to 16382 multiply by it (so 0 gives 0),
            /// and larger ones use the product formula. Exponent -3 turns 1.5 into 1.5/9.
            /// </summary>
            private static float ScaleBySquare(float value, int exponent)
            {
                if (exponent < 0)
                {
                    value /= -exponent * -exponent;
                }
                else if (exponent < 16383)
                {
                    value *= exponent * exponent;
                }
                else
                {
                    value = (float)(value * Math.Pow(16382.0, 2.0) * Math.Pow(exponent - 16382, 2.0));
                }
                return value;
            }
            /// <summary>
            /// The mask keeps any int, negative ones included, inside the 4096-entry table.
            /// </summary>
            private int Permute(int value)
            {
                return permutation[value & 4095];
            }
            /// <summary>
            /// Mixes both coordinates through the permutation; both results are table entries in
            /// 0..4095.
            /// </summary>
            private void Hash(ref int x, ref int y)
            {
                x = (x >> 8) + Permute(x);
                y = (y >> 8) + Permute(y);
                x = Permute(x ^ y);
                y = Permute(x + y);
            }
            /// <summary>
            /// &amp; 511 wraps any coordinate, negative ones included, so -1 reads index 511.
            /// </summary>
            public float this[int x, int y]
            {
                get { return values.Rows[y & 511][x & 511]; }
            }
        }
        /// <summary>
        /// Deterministic generator over two 64-bit states; the arithmetic wraps on overflow in the
        /// default unchecked context.
        /// </summary>
        private sealed class PseudoRandom
        {
            private long state1;
            private long state2;
            public PseudoRandom()
            {
                state1 = 639286192L;
                state2 = 207155721L;
            }
            public PseudoRandom(long seed1, long seed2)
            {
                state1 = seed1;
                state2 = seed2;
            }
            public long Next()
            {
                state1 = (((state1 ^ state2) + 78511087L) + (state2 >> 16));
                state2 = ((state2 * (state1 >> 5)) + 1130958141L + (state1 >> 16));
                return state2;
            }
            public float NextFloat()
            {
                // Takes 16 bits of the next value and scales them into about 0..1; AddNoise then
                // centres the result around zero.
                return (Next() >> 5 & 65535L) * 1.5259022E-05f;
            }
        }
    }
}

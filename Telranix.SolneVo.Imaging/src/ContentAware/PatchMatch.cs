/*
 * Builds and refines a nearest-neighbour field that maps each pixel of MaskedA to the coordinate
 * of the most similar patch in MaskedB, then uses that field to fill masked pixels. Randomize or
 * InitializeFrom seeds the field, and both end with Propagate, which scores every entry and
 * redraws targets whose patches share no usable pixel. Search then runs forward and backward scans
 * in which Examine tries each neighbour's shifted match and a shrinking random search.
 * Reconstruction turns the field into colours through weighted votes and a per-channel weighted
 * median.
 */
using System;
using System.Drawing;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Utils;

namespace Telranix.SolneVo.Imaging.ContentAware
{
    internal class PatchMatch
    {
        #region Nested Types

        /// <summary>
        /// One field entry: NNC is the matched coordinate in MaskedB and N its patch distance from
        /// DistanceBetween on a 0..65536 scale; 65536 also serves as the placeholder before an
        /// entry is scored.
        /// </summary>
        private struct Correspondence
        {
            internal Coordinate NNC;
            internal int N;
        }
        #endregion

        #region Public and internal members

        public MaskedImage MaskedA;
        public readonly MaskedImage MaskedB;

        /// <summary>
        /// Indexed [x, y] over MaskedA's size; every method that seeds, refines, reads or draws the
        /// field works on this one array.
        /// </summary>
        private readonly Correspondence[,] nnf;

        private readonly int patchHalfSize;

        /// <summary>
        /// One generator per instance, used by Randomize, by the redraws in Propagate and by the
        /// random search in Examine.
        /// </summary>
        private readonly Random random;

        /// <summary>
        /// Weights indexed by the normalized patch distance (0..65536)
        /// </summary>
        private static readonly double[] DecayTable =						CreateDecayTable();

        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Maps a distance index i to the weight 0.5 − 0.5·tanh(c·(i/65537 − 0.1)): index 0 gives
        /// about 0.999, the weight drops to 0.5 near index 6554, a tenth of the range, and at 65536
        /// it is practically 0. The table has 65537 entries, so every N value, including 65536, is
        /// a valid index.
        /// </summary>
        static double[] CreateDecayTable()
        {
            double[] decayTable = new double[65536 + 1];
            for (int i = decayTable.Length - 1; i > -1; i--)
                decayTable[i] = 0.5 - 0.5 * Math.Tanh(34.5337738932428 * ((double)i / decayTable.Length - 0.1));
            return decayTable;
        }

        /// <summary>
        /// The field is sized to maskedA but left at default values, so Randomize or InitializeFrom
        /// must run before Search, Reconstruction or SaveFieldAsPng read it.
        /// </summary>
        internal PatchMatch(MaskedImage maskedA, MaskedImage maskedB, int patchHalfSize)
        {
            this.random = new Random();
            this.MaskedA = maskedA;
            this.MaskedB= maskedB;
            this.patchHalfSize = patchHalfSize;
            this.nnf = new Correspondence[maskedA.Width, maskedA.Height];
        }
        #endregion

        #region Private 
        /// <summary>
        /// Walks the 256 bins of a weighted histogram in value order with a running total. Once the
        /// total reaches min it adds value·weight for each bin, and it stops after the bin that
        /// takes the total past max; the result is the truncated weighted mean of those central
        /// bins. Example with min 4 and max 6: weights 3 at 10, 3 at 20 and 4 at 30 give totals 3
        /// (skipped), 6 and 10 (both kept), so (60 + 120) / 7 = 25.7 is returned as 25.
        /// </summary>
        private static byte WeightedMedian(double[] array, double min, double max)
        {
            double sum = 0;
            double result = 0;
            double totalSum = 0;

            for (int i = 0; i < 256 && sum <= max; i++)
            {
                sum += array[i];
                if (sum >= min)
                {
                    result += i * array[i];
                    totalSum += array[i];
                }
            }
            return (byte)(result / totalSum);
        }

        /// <summary>
        /// Compares the patch centred at next in MaskedA with the patch centred at best in MaskedB,
        /// summing squared channel differences weighted 3 for red, 6 for green and 1 for blue. A
        /// position outside either image, or masked in either, costs the per-pixel maximum 255²·10.
        /// With patchHalfSize 2 (25 positions), 5 unusable and 20 identical ones give 65536·5/25 =
        /// 13107.
        /// </summary>
        private int DistanceBetween(Coordinate next, Coordinate best)
        {
            long d = 0;
            long dMax = 0;
            for (int dy = -patchHalfSize; dy <= patchHalfSize; dy++)
            {
                int nextY = next.y + dy;
                int bestY = best.y + dy;
                for (int dx = -patchHalfSize; dx <= patchHalfSize; dx++)
                {
                    // dMax grows by the per-pixel maximum at every position, usable or not, so it
                    // is the largest d this patch size can reach and the result cannot exceed
                    // 65536.
                    dMax += 255 * 255 * (3 + 6 + 1);

                    int nextX = next.x + dx;
                    int bestX = best.x + dx;

                    if (nextX < 0 || nextY < 0 || bestX < 0 || bestY < 0
                        || nextX >= this.MaskedA.Width || nextY >= this.MaskedA.Height
                        || bestX >= this.MaskedB.Width || bestY >= this.MaskedB.Height
                        || this.MaskedA.Mask[nextX, nextY] || this.MaskedB.Mask[bestX, bestY])
                    {
                        d += 255 * 255 * (3 + 6 + 1);
                        continue;
                    }

                    Bgra8 nextColor = this.MaskedA.Image[nextX, nextY];
                    Bgra8 bestColor = this.MaskedB.Image[bestX, bestY];
                    int dc = nextColor.R - bestColor.R;
                    d += dc * dc * 3;
                    dc = nextColor.G - bestColor.G;
                    d += dc * dc * 6;
                    dc = nextColor.B - bestColor.B;
                    d += dc * dc;
                }
            }
            // The 64-bit product keeps 65536·d from overflowing before the division.
            return (int)(65536L * d / dMax);
        }
        
        #endregion
        /// <summary>
        /// Writes colours into maskedB.Image, indexing maskedA and maskedB with the same x and y,
        /// so the two must be the same size. Pixels unmasked in maskedA are copied as they are. For
        /// a masked pixel, each field entry within searchRadius votes: an entry at offset (dx, dy)
        /// with match NNC proposes the maskedA colour at NNC − (dx, dy), weighted by DecayTable at
        /// that entry's distance.
        /// </summary>
        internal void Reconstruction(MaskedImage maskedA, MaskedImage maskedB, bool isFirstReconstruction)
        {
            // The voting radius equals patchHalfSize on the first pass and twice that afterwards.
            int searchRadius = isFirstReconstruction ? this.patchHalfSize : this.patchHalfSize * 2;

            double[] bValues = new double[256];
            double[] gValues = new double[256];
            double[] rValues = new double[256];
            double[] aValues = new double[256];

            for (int y = maskedB.Height - 1; y > -1; y--)
                for (int x = maskedB.Width - 1; x > -1; x--)
                {
                    if (!maskedA.Mask[x, y])
                    {
                        maskedB.Image[x, y] = maskedA.Image[x, y];
                        continue;
                    }
                    
                    // The histograms are shared by all pixels of the pass, so they are cleared
                    // before each masked pixel's vote.
                    Array.Clear(bValues, 0, bValues.Length);
                    Array.Clear(gValues, 0, gValues.Length);
                    Array.Clear(rValues, 0, rValues.Length);
                    Array.Clear(aValues, 0, aValues.Length);

                    Bgra8 newColor;
                    double sum = 0;
                    for (int dy = -searchRadius; dy <= searchRadius; dy++)
                        for (int dx = -searchRadius; dx <= searchRadius; dx++)
                        {
                            int sourceX = x + dx;
                            int sourceY = y + dy;
                            double decay;
                            Correspondence correspondence;
                            if (!isFirstReconstruction)
                            {
                                if (sourceX < 0 || sourceY < 0 || sourceX >= this.MaskedA.Width || sourceY >= this.MaskedA.Height)
                                    continue;
                                correspondence = this.nnf[sourceX, sourceY];
                                decay = DecayTable[correspondence.N];
                            }
                            else
                            {
                                // On the first pass the field comes from a level half this size:
                                // coordinates up to twice MaskedA's size are allowed, the entry is
                                // read at half the coordinate, and its match is doubled and offset
                                // by the parity. Example: sourceX 5 reads column 2, and a match at
                                // x 7 becomes 2·7 + 1 = 15.
                                if (sourceX < 0 || sourceY < 0 || sourceX >= 2 * this.MaskedA.Width || sourceY >= 2 * this.MaskedA.Height)
                                    continue;
                                correspondence = this.nnf[sourceX / 2, sourceY / 2];
                                correspondence.NNC.x = 2 * correspondence.NNC.x + sourceX % 2;
                                correspondence.NNC.y = 2 * correspondence.NNC.y + sourceY % 2;
                                decay = DecayTable[correspondence.N];
                            }
                            int xx = correspondence.NNC.x - dx;
                            int yy = correspondence.NNC.y - dy;
                            // Votes that land outside maskedA or on a pixel masked in it are
                            // skipped, so only known colours are counted.
                            if (xx < 0 || yy < 0 || xx >= maskedA.Width || yy >= maskedA.Height || maskedA.Mask[xx, yy])
                                continue;
                            newColor = maskedA.Image[xx, yy];
                            bValues[newColor.B] += decay;
                            gValues[newColor.G] += decay;
                            rValues[newColor.R] += decay;
                            aValues[newColor.A] += decay;
                            sum += decay;
                        }
                    // When the total weight is below 1 the pixel keeps whatever maskedB already
                    // held.
                    if (sum < 1)
                        continue;

                    // Bins whose running weight lies between 40 % and 60 % of the total give a
                    // median-like value, taken for each channel on its own.
                    double min = 0.4 * sum;
                    double max = 0.6 * sum;
                    newColor.R = PatchMatch.WeightedMedian(rValues, min, max);
                    newColor.G = PatchMatch.WeightedMedian(gValues, min, max);
                    newColor.B = PatchMatch.WeightedMedian(bValues, min, max);
                    newColor.A = PatchMatch.WeightedMedian(aValues, min, max);
                    maskedB.Image[x, y] = newColor;
                }
        }

		/// <summary>
		/// Draws the field as an RGB24 PNG with one pixel per MaskedA pixel: hue is the direction
		/// of each match coordinate from the centre of MaskedA's extent, saturation is its
		/// DecayTable weight, and brightness is 0 only when the match lies exactly at that centre.
		/// </summary>
		public unsafe void SaveFieldAsPng(string path)
		{
			IppMemoryBitmap bitmap = new IppMemoryBitmap(this.MaskedA.Width, this.MaskedA.Height, System.Windows.Media.PixelFormats.Rgb24);
			for (int y = 0; y < this.MaskedA.Height; y++)
			{
				// Row y is written through this pointer, three bytes per pixel in red, green, blue
				// order, to match Rgb24.
				byte* pixel = (byte*)(void*)bitmap.BufferAt(0, y);

				for (int x = 0; x < this.MaskedA.Width; x++)
				{
					Correspondence correspondence = this.nnf[x, y];
					System.Windows.Vector v = new System.Windows.Vector(correspondence.NNC.x, correspondence.NNC.y) - new System.Windows.Vector(this.MaskedA.Width * 0.5, this.MaskedA.Height * 0.5);
					if (v.Length > 0)
						v.Normalize();

					System.Windows.Media.HSB hsb = new System.Windows.Media.HSB();
					hsb.Brightness = v.Length > 0 ? 1 : 0;

					hsb.Saturation = (float)DecayTable[correspondence.N];

					float a = (float)v.AngleInDegrees();
					// Negative angles are shifted up by 360 before the division, so the hue is a
					// fraction of a full turn.
					if (a < 0)
						a += 360;
					a /= 360;
					hsb.Hue = a;
					System.Windows.Media.RGB rgb = new System.Windows.Media.RGB();
					System.Windows.Media.ColorUtility.HsbToRgb(hsb, ref rgb);

					*(pixel++) = (byte)(rgb.Red * byte.MaxValue + 0.5f);
					*(pixel++) = (byte)(rgb.Green * byte.MaxValue + 0.5f);
					*(pixel++) = (byte)(rgb.Blue * byte.MaxValue + 0.5f);
				}
			}
			bitmap.SavePng(path);
		}

        /// <summary>
        /// Seeds this field from a coarser one by nearest-neighbour scaling, using whole-number
        /// ratios of the sizes, so this level must be at least as large as the coarse one. With
        /// fine width 101 and coarse width 50 the factor is 2, and x 100 maps to 50, clamped to 49.
        /// Match coordinates are multiplied by the same factors, and distances are set to 65536 so
        /// that Propagate scores them.
        /// </summary>
        internal PatchMatch InitializeFrom(PatchMatch coarse)
        {
            int scaleWidth = this.MaskedA.Width / coarse.MaskedA.Width;
            int scaleHeight = this.MaskedA.Height / coarse.MaskedA.Height;
            int xHalfSize = coarse.MaskedA.Width - 1;
            int yHalfSize = coarse.MaskedA.Height - 1;
            for (int y = this.MaskedA.Height - 1; y > -1; y--)
            {
                int yy = Math.Min(y / scaleHeight, yHalfSize);
                for (int x = this.MaskedA.Width - 1; x > -1; x--)
                {
                    int xx = Math.Min(x / scaleWidth, xHalfSize);
                    Correspondence c = coarse.nnf[xx, yy];
                    c.NNC.x *= scaleWidth;
                    c.NNC.y *= scaleHeight;
                    c.N = 65536;
                    this.nnf[x, y] = c;
                }
            }
            Propagate();
            return this;
        }

        /// <summary>
        /// Rescores every entry with DistanceBetween. An entry still at 65536, where no pixel of
        /// the two patches could be compared, gets up to 20 new random targets in MaskedB, and the
        /// last one tried is kept even if it also scores 65536.
        /// </summary>
        private void Propagate()
        {
            for (int y = this.MaskedA.Height - 1; y > -1; y--)
                for (int x = this.MaskedA.Width - 1; x > -1; x--)
                {
                    Correspondence best = this.nnf[x, y];
                    int n = 0;
                    Coordinate next = new Coordinate() { x = x, y = y };
                    best.N = DistanceBetween(next, best.NNC);
                    while (best.N == 65536 && n++ < 20)
                    {
                        best.NNC.x = this.random.Next(this.MaskedB.Width);
                        best.NNC.y = this.random.Next(this.MaskedB.Height);
                        best.N = DistanceBetween(next, best.NNC);
                    }
                    this.nnf[x, y] = best;
                }
        }

        /// <summary>
        /// Each iteration runs a forward scan, which lets Examine borrow from the left and upper
        /// neighbours, then a backward scan that borrows from the right and lower ones. Entries at
        /// distance 0 are exact matches and are not examined.
        /// </summary>
        internal void Search(int times)
        {
            int width = this.MaskedA.Width;
            int height = this.MaskedA.Height;
            
            for (int iter = 0; iter < times; iter++)
            {
                // propagate from left to right
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        if (this.nnf[x, y].N > 0)
                            Examine(x, y, 1);

                // propagate from right to left
                for (int y = height - 1; y > -1; y--)
                    for (int x = width - 1; x > -1; x--)
                        if (this.nnf[x, y].N > 0)
                            Examine(x, y, -1);
            }
        }

        /// <summary>
        /// direction is 1 on the forward scan and −1 on the backward one. The neighbour one step
        /// back in x, and then the one in y, offers its match moved one step forward, and the offer
        /// replaces the current entry only if its distance is lower. A random search then runs
        /// around the match held after those steps.
        /// </summary>
        void Examine(int destinationX, int destinationY, int direction)
        {
            Coordinate destination = new Coordinate() { x = destinationX, y = destinationY };
            int candidate;
            Correspondence next;
            int nextX = destinationX - direction;
            if (nextX > 0 && nextX < this.MaskedA.Width)
            {
                next = this.nnf[nextX, destinationY];
                next.NNC.x += direction;
                candidate = DistanceBetween(destination, next.NNC);
                if (candidate < this.nnf[destinationX, destinationY].N)
                {
                    next.N = candidate;
                    this.nnf[destinationX, destinationY] = next;
                }
            }
            int nextY = destinationY - direction;
            if (nextY > 0 && nextY < this.MaskedA.Height)
            {
                next = this.nnf[destinationX, nextY];
                next.NNC.y += direction;
                candidate = DistanceBetween(destination, next.NNC);
                if (candidate < this.nnf[destinationX, destinationY].N)
                {
                    next.N = candidate;
                    this.nnf[destinationX, destinationY] = next;
                }
            }

            // The radius starts at MaskedB's width and halves down to 1, so a width of 64 gives 7
            // trials at 64, 32, …, 1. Each trial moves the match by a random amount in [−radius,
            // radius) on each axis, clamped inside MaskedB, and is stored when it beats next.N.
            int radius = this.MaskedB.Width;
            next = this.nnf[destinationX, destinationY];
            for (; radius > 0; radius /= 2)
            {
                Coordinate newCoordinate;

                newCoordinate.x = Math.Max(0, Math.Min(this.MaskedB.Width - 1, next.NNC.x + this.random.Next(2 * radius) - radius));
                newCoordinate.y = Math.Max(0, Math.Min(this.MaskedB.Height - 1, next.NNC.y + this.random.Next(2 * radius) - radius));

                candidate = DistanceBetween(destination, newCoordinate);
                if (candidate < next.N)
                    this.nnf[destinationX, destinationY] = new Correspondence() { NNC = newCoordinate, N = candidate };
            }
        }

        /// <summary>
        /// Gives every MaskedA pixel a random target in MaskedB with the placeholder distance
        /// 65536, then lets Propagate score them and redraw the unusable ones.
        /// </summary>
        internal PatchMatch Randomize()
        {
            for (int y = this.MaskedA.Height - 1; y > -1; y--)
                for (int x = this.MaskedA.Width - 1; x > -1; x--)
                {
                    Correspondence c;
                    c.NNC.x = this.random.Next(this.MaskedB.Width);
                    c.NNC.y = this.random.Next(this.MaskedB.Height);
                    c.N = 65536;
                    this.nnf[x, y] = c;
                }

            Propagate();
            return this;
        }
    }
}

/*
 * Holds a nearest-neighbour field from image A to image B and improves it by patch matching. The
 * constructor allocates f, with two ints per A pixel giving the matched B position, and d, with
 * the patch distance of that match. One of the Initialize methods fills both, and Minimize then
 * refines them by propagating from neighbours and by shrinking random search, scoring candidates
 * through Distance and TryToCharm. ExpectationMaximization rebuilds masked pixels of a target
 * image by averaging the source pixels that neighbouring matches point to, optionally at double
 * resolution.
 */
using System;
using System.Windows;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging
{
    public partial class Nnf
    {
		/// <summary>
		/// Shared by all instances; created once in the static constructor.
		/// </summary>
		private static Random rand;

        private IppImage imgA, imgB;
        private IppImage maskA, maskB;
        private int patchSize;
        private int patchRadius;

        /// <summary>
        /// f stores (xB, yB) for each A pixel as two 32-bit ints; d stores the match distance,
        /// where 0 marks a pixel Minimize leaves alone.
        /// </summary>
        private IppImage f, d;
		/// <summary>
		/// Sizes captured from A and B at construction; the loops and bounds checks use these.
		/// </summary>
		private int wA, hA;
		private int wB, hB;

        /// <summary>
        /// Addresses of the pixel at (-patchRadius, -patchRadius) in each image and mask, captured
        /// together with the strides at construction.
        /// </summary>
        private nint ptrA, ptrB;
        private nint ptrMaskA, ptrMaskB;
        private int strideA, strideB;
        private int strideMaskA, strideMaskB;

        public Nnf(IppImage a, IppImage b, IppImage amask, IppImage bmask, int patchSize)
        {
            imgA = a;
            maskA = amask;
            imgB = b;
            maskB = bmask;
            this.patchSize = patchSize;
            patchRadius = patchSize >> 1;
            // f and d match A's size, so every A pixel has exactly one match and one distance.
            f = new IppImage(a.Width, a.Height, IppFormat.ippFormat_32s_C2, default(Int32Thickness), true, "1");
            d = new IppImage(a.Width, a.Height, IppFormat.ippFormat_32s_C1, default(Int32Thickness), true, "1");
            wA = a.Width;
            hA = a.Height;
            wB = b.Width;
            hB = b.Height;
            ptrA = a.FastGetBuffer(-patchRadius, -patchRadius);
            ptrB = b.FastGetBuffer(-patchRadius, -patchRadius);
            ptrMaskA = amask.FastGetBuffer(-patchRadius, -patchRadius);
            ptrMaskB = bmask.FastGetBuffer(-patchRadius, -patchRadius);
            strideA = a.Stride;
            strideB = b.Stride;
            strideMaskA = amask.Stride;
            strideMaskB = bmask.Stride;
        }

		/// <summary>
		/// Sums a weighted squared colour difference over patchSize rows and columns, addressed
		/// through GetAPtr, GetBPtr and the mask helpers, with the three bytes weighted 3, 6 and 1.
		/// After each row the running total is compared with best; once it reaches best the method
		/// returns best, so callers learn only that the candidate is no better.
		/// </summary>
		private unsafe int Distance(int ax, int ay, int bx, int by, int best = int.MaxValue)
        {
		    int result = 0;
            // 650250 equals 255² × (3 + 6 + 1), the largest amount an unmasked pixel can add, so
            // any masked pixel in either patch counts as a worst-case mismatch. The total stays
            // within int for patchSize up to 57.
            int px_dist = 650250;
		    for (var dy = 0; dy < patchSize; dy++)
		    {
			    var a = (byte*)GetAPtr(ax, ay + dy);
			    var b = (byte*)GetBPtr(bx, by + dy);
                var mA = (byte*)GetAMaskPtr(ax, ay + dy);
                var mB = (byte*)GetBMaskPtr(bx, by + dy);
			    for (var dx = 0; dx < patchSize; dx++)
			    {
                    if ((*mA) > 0 || (*mB) > 0)
                        result += px_dist;
                    else
                    {
				        var dr = *a - *b;
				        var dg = *(a + 1) - *(b + 1);
				        var db = *(a + 2) - *(b + 2);
				        result += dr * dr * 3 + dg * dg * 6 + db * db;
                    }
				    a += 3; b += 3;
				    mA++; mB++;
			    }
			    // This early exit stops scoring a candidate as soon as it is already no better
			    // than the current best.
			    if (result >= best)
			    {
				    return best;
			    }
		    }
		    return result;
	    }

	    /// <summary>
	    /// Returns true if any mask byte in the patchSize square that starts at (x, y) and extends
	    /// right and down is nonzero.
	    /// </summary>
	    private unsafe bool NeedsInpaint(IppImage mask, int x, int y)
        {
	        for (var dy = 0; dy < patchSize; dy++)
            {
                var ptr = (byte*)mask.FastGetBuffer(x, y + dy);
		        for (var dx = 0; dx < patchSize; dx++)
                {
                    if ((*ptr++) != 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pixels whose patch touches the mask get a random B position and its distance. The others
        /// map to the same position in B with distance 0, which makes Minimize skip them, so they
        /// stay fixed.
        /// </summary>
        public unsafe void InitializeInpaint()
	    {
            int y, x;
            for (y = 0; y < hA; y++)
            {
                var fxy = (int*)f.GetBuffer(0, y);
                var dxy = (int*)d.GetBuffer(0, y);
                for (x = 0; x < wA; x++)
                {
                    if (NeedsInpaint(maskA, x, y))
                    {
                        var xx = rand.Next(wB);
                        var yy = rand.Next(hB);
                        *fxy++ = xx;
                        *fxy++ = yy;
                        *dxy++ = Distance(x, y, xx, yy);
                    }
                    else
                    {
				        *fxy++ = x; *fxy++ = y;
				        *dxy++ = 0;
			        }
                }
            }
        }

        /// <summary>
        /// Gives every A pixel a uniformly random B position and scores it; Process uses this on
        /// the first level, where no earlier field exists.
        /// </summary>
        public unsafe void Initialize()
	    {
            for (var yA = 0; yA < hA; yA++)
            {
                var fxy = (int*)f.GetBuffer(0, yA);
                var dxy = (int*)d.GetBuffer(0, yA);
                for (var xA = 0; xA < wA; xA++)
                {
                    var xB = rand.Next(wB);
                    var yB = rand.Next(hB);
                    *fxy++ = xB; *fxy++ = yB;
                    *dxy++ = Distance(xA, yA, xB, yB);
                }
            }
	    }

	    /// <summary>
	    /// Seeds this field from a field computed at another resolution. The scale factors are
	    /// 16.16 fixed point with 1 added, and the mapped position is clamped: other.wA = 50 and wA
	    /// = 100 give sx = 32769, and xA = 99 maps to column 49. The matched B position is scaled
	    /// by wB / other.wB with integer division and clamped, so a match at x = 30 with other.wB =
	    /// 50 and wB = 100 becomes 60.
	    /// </summary>
	    public unsafe void Initialize(Nnf other)
        {
            var sx = (other.wA << 16) / wA + 1;
            var sy = (other.hA << 16) / hA + 1;
            for (var yA = 0; yA < hA; yA++)
            {
                var dxy = (int*)f.GetBuffer(0, yA);
                var dn = (int*)d.GetBuffer(0, yA);

                var yO = Math.Min((yA * sy) >> 16, other.hA - 1);
                for (var xA = 0; xA < wA; xA++)
                {
                    // The other field's match at the scaled position is read and rescaled to this
                    // B's size, then scored against B.
                    var xO = Math.Min((xA * sx) >> 16, other.wA - 1);
                    var po = (int*)other.f.GetBuffer(xO, yO);
                    var xB = Math.Min((*po) * wB / other.wB, wB - 1);
                    var yB = Math.Min((*(po + 1)) * hB / other.hB, hB - 1);
                    *dxy++ = xB; *dxy++ = yB;
                    *dn++ = Distance(xA, yA, xB, yB);
                }
            }
        }

        /// <summary>
        /// Scores a candidate with the current best as the cut-off and adopts it only if it is
        /// strictly better, so ties keep the existing match.
        /// </summary>
        private void TryToCharm(int ax, int ay, ref int bestBx, ref int bestBy, ref int bestD, int tx, int ty)
        {
            var d = Distance(ax, ay, tx, ty, bestD);
            if (d < bestD)
            {
                bestD = d;
                bestBx = tx;
                bestBy = ty;
            }
        }

        /// <summary>
        /// Runs pm_iters passes over A. Each pixel with a nonzero distance tries two propagated
        /// candidates, then random candidates around its current best in a window whose radius
        /// halves from rs_start down to 1, and finally writes back its best match and distance.
        /// rs_start is capped at the larger B dimension: for a 100×60 B the radii are 100, 50, 25,
        /// 12, 6, 3 and 1, giving seven random tries per pixel.
        /// </summary>
        public unsafe void Minimize(int pm_iters, int rs_start = int.MaxValue)
        {
            rs_start = Math.Min(rs_start, Math.Max(imgB.Width, imgB.Height));
            for (var pm_iter = 0; pm_iter < pm_iters; pm_iter++)
            {
                int ystart = 0, yend = hA, ychange = 1,
                    xstart = 0, xend = wA, xchange = 1;

                //Reverse order on odd iterations
                if (pm_iter % 2 == 1)
                {
                    xstart = xend - 1; xend = -1; xchange = -1;
                    ystart = yend - 1; yend = -1; ychange = -1;
                }

                for (var yA = ystart; yA != yend; yA += ychange)
                {
                    for (var xA = xstart; xA != xend; xA += xchange)
                    {
                        var ptrDA = (int*)d.GetBuffer(xA, yA);
                        var dA = (*ptrDA);
                        // Distance 0 is already a perfect match, and InitializeInpaint sets it for
                        // unmasked pixels, so those pixels are not searched.
                        if (dA != 0)
                        {
                            var ptr = (int*)f.GetBuffer(xA, yA);
                            var xB = *ptr;
                            var yB = *(ptr + 1);

                            // The neighbour at xA - xchange was already visited in this pass, so a
                            // match it just improved is shifted by one pixel and tried here.
                            // Flipping the scan order on odd passes lets matches spread in both
                            // directions. Only the shifted coordinate is range-checked, because
                            // the other comes from a stored match already inside B.
                            if (xA - xchange >= 0 && xA - xchange < wA)
                            {
                                var ptr2 = (int*)f.GetBuffer(xA - xchange, yA);
                                var vB = *ptr2 + xchange;
                                var uB = *(ptr2 + 1);
                                if (vB >= 0 && vB < wB)
                                    TryToCharm(xA, yA, ref xB, ref yB, ref dA, vB, uB);
                            }

                            if (yA - ychange >= 0 && yA - ychange < hA)
                            {
                                var ptr2 = (int*)f.GetBuffer(xA, yA - ychange);
                                var vB = *ptr2;
                                var uB = *(ptr2 + 1) + ychange;
                                if (uB >= 0 && uB < hB)
                                    TryToCharm(xA, yA, ref xB, ref yB, ref dA, vB, uB);
                            }

                            for (var rs_mag = rs_start; rs_mag >= 1; rs_mag /= 2)
                            {
                                // The window is centred on the current best, which TryToCharm may
                                // move between radii, and is clipped to B so that rand.Next always
                                // gets a positive bound.
                                var xmin = Math.Max(xB - rs_mag, 0);
                                var xmax = Math.Min(xB + rs_mag + 1, wB);
                                var ymin = Math.Max(yB - rs_mag, 0);
                                var ymax = Math.Min(yB + rs_mag + 1, hB);
                                var xnew = xmin + rand.Next(xmax - xmin);
                                var ynew = ymin + rand.Next(ymax - ymin);
                                TryToCharm(xA, yA, ref xB, ref yB, ref dA, xnew, ynew);
                            }

                            *ptrDA = dA;
                            *ptr = xB;
                            *(ptr + 1) = yB;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the smallest rectangle containing every nonzero mask byte, or Int32Rect.Empty
        /// when there is none. Nonzero bytes at (3, 5) and (7, 9) give x 3, y 5, width 5, height 5.
        /// </summary>
        public unsafe Int32Rect GetBox(IppImage mask)
        {
            int xmin = int.MaxValue, ymin = int.MaxValue, xmax = int.MinValue, ymax = int.MinValue;
            var w = mask.Width;
            var h = mask.Height;
            for (var y = 0; y < h; y++)
            {
                var ptr = (byte*)mask.GetBuffer(0, y);
                for (var x = 0; x < w; x++)
                {
                    if ((*ptr++) != 0)
                    {
                        xmin = Math.Min(xmin, x);
                        xmax = Math.Max(xmax, x);
                        ymin = Math.Min(ymin, y);
                        ymax = Math.Max(ymax, y);
                    }
                }
            }
            if (xmin == int.MaxValue)
                return Int32Rect.Empty;
            return new Int32Rect(xmin, ymin, xmax - xmin + 1, ymax - ymin + 1);
        }

	    /// <summary>
	    /// Rebuilds target from source under the current field. Pixels unmasked in source are
	    /// copied from the same position. Masked ones become the unweighted mean of the unmasked
	    /// source pixels that neighbouring matches point to. Source and target are read at the same
	    /// row and column, so they must have the same size. Upscale selects the mode in which
	    /// target is at twice the field's resolution.
	    /// </summary>
	    public unsafe void ExpectationMaximization(MaskedImageTest source, MaskedImageTest target, bool upscale)
	    {
            if (upscale)
            {
                // The window doubles in upscale mode because each field cell covers a 2×2 block of
                // target pixels.
                var radius = patchRadius << 1;
                for (var y = 0; y < target.Height; y++)
                {
                    var imgSrc = (byte*)source.Image.GetBuffer(0, y);
                    var imgTgt = (byte*)target.Image.GetBuffer(0, y);
                    var mskSrc = (byte*)source.Mask.GetBuffer(0, y);
                    var mskTgt = (byte*)target.Mask.GetBuffer(0, y);
                    for (var x = 0; x < target.Width; x++)
                    {
                        if ((*mskSrc) == 0)
                        {
                            (*imgTgt) = (*imgSrc);
                            *(imgTgt + 1) = *(imgSrc + 1);
                            *(imgTgt + 2) = *(imgSrc + 2);
                        }
                        else
                        {
                            float r = 0, g = 0, b = 0, w = 0;
                            for (var dy = -radius; dy <= radius; dy++)
                            {
                                var yy = (y + dy);
                                if (yy >= 0 && (yy >> 1) < f.Height)
                                {
                                    for (var dx = -radius; dx <= radius; dx++)
                                    {
                                        var xx = (x + dx);
                                        if (xx >= 0 && (xx >> 1) < f.Width)
                                        {
                                            var ptr = (int*)f.GetBuffer(xx >> 1, yy >> 1);
                                            // A neighbour at xx uses the field cell at xx/2,
                                            // doubles that cell's match, adds xx's parity and
                                            // subtracts the offset. Example: x = 10 and dx = -1
                                            // give xx = 9 and cell 4; a match at 20 yields 40 + 1
                                            // + 1 = 42.
                                            var x2 = ((*ptr) << 1) + (xx % 2) - dx;
                                            var y2 = ((*(ptr + 1)) << 1) + (yy % 2) - dy;
                                            if (x2 >= 0 && y2 >= 0 && x2 < source.Width && y2 < source.Height)
                                            {
                                                var maskSrc = (byte*)source.Mask.FastGetBuffer(x2, y2);
                                                // Masked source pixels hold no known colour, so they
                                                // are left out of the average.
                                                if ((*maskSrc) <= 0)
                                                {
                                                    var s = (byte*)source.Image.GetBuffer(x2, y2);
                                                    b += (*s);
                                                    g += (*(s + 1));
                                                    r += (*(s + 2));
                                                    w += 1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // If no neighbour contributed, w is 0 and the target pixel is left
                            // as it is.
                            if (w > 0)
                            {
                                r /= w; g /= w; b /= w;
                                (*imgTgt) = (byte)(r + 0.5f);
                                *(imgTgt + 1) = (byte)(g + 0.5f);
                                *(imgTgt + 2) = (byte)(b + 0.5f);
                            }
                        }
                        mskSrc++; mskTgt++;
                        imgSrc+= 3; imgTgt+= 3;
                    }
                }
            }
            else
            {
                // Same vote at the field's own resolution, with a window of patchRadius.
                var radius = patchRadius;
                for (var y = 0; y < target.Height; y++)
                {
                    var imgSrc = (byte*)source.Image.GetBuffer(0, y);
                    var imgTgt = (byte*)target.Image.GetBuffer(0, y);
                    var mskSrc = (byte*)source.Mask.GetBuffer(0, y);
                    var mskTgt = (byte*)target.Mask.GetBuffer(0, y);
                    for (var x = 0; x < target.Width; x++)
                    {
                        if ((*mskSrc) == 0)
                        {
                            (*imgTgt) = (*imgSrc);
                            *(imgTgt + 1) = *(imgSrc + 1);
                            *(imgTgt + 2) = *(imgSrc + 2);
                        }
                        else
                        {
                            float r = 0, g = 0, b = 0, w = 0;
                            for (var dy = -radius; dy <= radius; dy++)
                            {
                                var yy = (y + dy);
                                if (yy >= 0 && yy < f.Height)
                                {
                                    for (var dx = -radius; dx <= radius; dx++)
                                    {
                                        var xx = (x + dx);
                                        if (xx >= 0 && xx < f.Width)
                                        {
                                            var ptr = (int*)f.GetBuffer(xx, yy);
                                            // Subtracting the offset turns the neighbour's match
                                            // into the source position that corresponds to (x, y).
                                            var x2 = (*ptr) - dx;
                                            var y2 = (*(ptr + 1)) - dy;
                                            var maskSrc = (byte*)source.Mask.FastGetBuffer(x2, y2);
                                            if ((*maskSrc) <= 0)
                                            {
                                                var s = (byte*)source.Image.GetBuffer(x2, y2);
                                                b += (*s);
                                                g += (*(s + 1));
                                                r += (*(s + 2));
                                                w += 1;
                                            }
                                        }
                                    }
                                }
                            }
                            if (w > 0)
                            {
                                r /= w; g /= w; b /= w;
                                (*imgTgt) = (byte)(r + 0.5f);
                                *(imgTgt + 1) = (byte)(g + 0.5f);
                                *(imgTgt + 2) = (byte)(b + 0.5f);
                            }
                        }
                        mskSrc++; mskTgt++;
                        imgSrc += 3; imgTgt += 3;
                    }
                }
            }
	    }

	    /// <summary>
	    /// Runs once, before Nnf is first used, so every instance draws from the same sequence.
	    /// </summary>
	    static Nnf()
        {
            rand = new Random();
        }

        /// <summary>
        ///  A = Input image to analyze.
        /// </summary>
        public MaskedImageTest A
        {
            // Each read wraps the current image and mask in a new MaskedImageTest.
            get => new MaskedImageTest(imgA, maskA);
            // Replaces only the image and mask references; Upscale uses this to make each filled
            // image the next A.
            set
            {
                imgA = value.Image;
                maskA = value.Mask;
            }
        }

        /// <summary>
        ///  B = Source image.
        /// </summary>
        public MaskedImageTest B
        {
            get => new MaskedImageTest(imgB, maskB);
            set
            {
                imgB = value.Image;
                maskB = value.Mask;
            }
        }
	}
}

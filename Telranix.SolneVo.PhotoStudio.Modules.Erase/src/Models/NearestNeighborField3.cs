/*
 * Builds and refines a nearest-neighbour field that pairs each patch of an image with a similar
 * patch of the same image, scoring pairs by weighted squared byte differences. The constructor
 * dilates the optional mask and allocates the field. Randomize or Upscale must then fill every
 * entry. After that, Minimize improves the entries in the region of interest through neighbour
 * propagation and random search, and UpdateDistance re-scores them after the pixels change.
 * Throughout, patches clear of the mask map to themselves with score 0, and int.MaxValue marks a
 * patch that has no usable score. WeightedMean and Compute_Confidence blend candidate colours and
 * read the sigmoid ConfidenceMap.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Telranix.SolneVo.Imaging;


namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    /// <summary>
    /// Nearest neighbor field, or NNF for short, maps each vector in image A to its approximate nearest neighbor in image B.
    /// Represented as 2D array of a struct of a coordinate and a similarity score.
    /// Pixel distance is measured by SSD of input image pixel components.
    /// The algorithm uses a randomized approach to finding matches and iteratively improves its accuracy.
    /// </summary>
    public class NearestNeighborField3
    {
        #region Constructor

        /// <summary>
        /// The field is always built against the image itself, because B is set to A. Offsets
        /// therefore name patch top-left corners in the same picture. With a null mask, the last
        /// step switches off partial distance and clears the occlusion box, so every later branch
        /// that tests UseMask or _usePartialDistance takes the unmasked path.
        /// </summary>
        public NearestNeighborField3(IppImage a, IppImage mask, int patchRadius, bool usePartialDistance, Int32Rect occBox = default)
        {
            _occBox = occBox;
            _usePartialDistance = usePartialDistance;

            _imgA = a;
            TargetImage = a;

            _channels = IPP.GetChannelCount(_imgA.Format);

            _patchRadius = patchRadius;
            // Patches are square with an odd side. For example, radius 3 gives a side of 7 and an
            // area of 49 pixels.
            _patchDim = _patchRadius * 2 + 1;
            _patchArea = _patchDim * _patchDim;

            _mask = mask;
            // DilateMask reads _patchDim to size its kernel, so the patch size must be set before
            // this call.
            DilatedMask = DilateMask(mask);

            // For images not flagged as RGB, component 0 gets weight 1 and component 2 gets weight
            // 3, instead of the defaults 3 and 1. The middle component keeps weight 6 either way.
            if (!a.IsRGB)
            {
                _rWeight = 1;
                _bWeight = 3;
            }

            // _maxDist is the largest weighted squared difference one pixel can add: 255² × (3 + 6
            // + 1) = 650,250. Multiplying twice by _patchDim gives the ceiling for a whole patch.
            // For radius 3 that is 650,250 × 49 = 31,862,250, which still fits in an int.
            _maxDist = byte.MaxValue * byte.MaxValue * (_rWeight + _gWeight + _bWeight);
            _fullMaxDist = _maxDist * _patchDim;
            _cutoffMaxDist = _fullMaxDist * _patchDim;

            _widthA = _imgA.Width;
            _heightA = _imgA.Height;
            _widthB = TargetImage.Width;
            _heightB = TargetImage.Height;
            // The field holds one entry per top-left corner whose patch fits entirely inside the
            // image. A 100-pixel-wide image with patchDim 7 gives 94 columns. _widthOffsets and
            // _heightOffsets are the same counts for B, and they bound every stored X and Y.
            _widthNNF = _widthA - _patchDim + 1;
            _heightNNF = _heightA - _patchDim + 1;
            _widthOffsets = _widthB - _patchDim + 1;
            _heightOffsets = _heightB - _patchDim + 1;
            // Each entry is two 32-bit channels wide. It is read and written only through
            // NearestMatch pointers with X, Y and D members.
            _nnf = new IppImage(_widthNNF, _heightNNF, IppFormat.IPP_32S_C2, new Int32Thickness(), true, "1");
            _offsetsWidth = _nnf.Width;
            _offsetsHeight = _nnf.Height;

            // Without a mask there is nothing to exclude, so the partial measure and any occlusion
            // box would have no effect.
            if (!UseMask)
            {
                _usePartialDistance = false;
                _occBox = default;
            }
        }

        #endregion Constructor


        #region Properties

        /// <summary>
        /// Changing this switches which measure Distance and NormalizeDistance use. D values
        /// already stored keep their old scale until Randomize or UpdateDistance computes them
        /// again.
        /// </summary>
        public bool UsePartialDistance
        {
            get { return _usePartialDistance; }
            set { _usePartialDistance = value; }
        }

        public int PatchRadius
        {
            get { return _patchRadius; }
        }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Maps a score to about 0..1. In full mode a score is summed over the whole patch, so it
        /// is divided by the patch ceiling. In partial mode Distance returns a per-pixel mean, so
        /// the single-pixel ceiling applies. For radius 3, a full-mode score of 3,186,225 gives
        /// 0.1.
        /// </summary>
        public float NormalizeDistance(int d)
        {
            if (!_usePartialDistance)
            {
                return (float)d / _cutoffMaxDist;
            }

            return (float)d / _maxDist;
        }

        /// <summary>
        /// Calls with exactly four arguments bind here, not to the cutoff overload, because C#
        /// prefers the candidate that needs no default filled in. Only five-argument calls reach
        /// the cutoff version. In partial mode this returns a per-pixel mean or int.MaxValue.
        /// Otherwise it returns the weighted sum over patchDim × patchDim pixels, with (ax, ay) and
        /// (bx, by) as the top-left corners.
        /// </summary>
        public unsafe int Distance(int ax, int ay, int bx, int by)
        {
            if (_usePartialDistance)
            {
                return PartialDistanceNormalized(ax, ay, bx, by);
            }

            int score = 0;

            // Each row pointer is fetched afresh through GetA and GetB because consecutive rows
            // are a stride apart. Within a row the pointers advance three bytes per pixel, so the
            // image is read as three interleaved byte components.
            for (int dy = 0; dy < _patchDim; dy++)
            {
                byte* ii = GetA(ax, ay + dy);
                byte* jj = GetB(bx, by + dy);

                for (int dx = 0; dx < _patchDim; dx++)
                {
                    int dr = ii[0] - jj[0];
                    int dg = ii[1] - jj[1];
                    int db = ii[2] - jj[2];

                    // With the default weights, a pixel that differs by (10, 0, 0) adds 100 × 3 =
                    // 300. A difference of (0, 10, 0) adds 600.
                    score += dr * dr * _rWeight + dg * dg * _gWeight + db * db * _bWeight;

                    ii += 3;
                    jj += 3;
                }
            }

            return score;
        }

        /// <summary>
        /// Same weighted sum as the plain overload, but it stops once the running total reaches
        /// cutoff and then returns cutoff itself. Minimize passes its current best score, so a
        /// candidate that cannot win stops early. Because callers accept a candidate only when its
        /// score is strictly below the best, a returned cutoff is never taken. It never consults
        /// the partial measure.
        /// </summary>
        public unsafe int Distance(int ax, int ay, int bx, int by, int cutoff = int.MaxValue)
        {
            int score = 0;

            for (int dy = 0; dy < _patchDim; dy++)
            {
                byte* ii = GetA(ax, ay + dy);
                byte* jj = GetB(bx, by + dy);

                for (int dx = 0; dx < _patchDim; dx++)
                {
                    int dr = ii[0] - jj[0];
                    int dg = ii[1] - jj[1];
                    int db = ii[2] - jj[2];

                    score += dr * dr * _rWeight + dg * dg * _gWeight + db * db * _bWeight;

                    ii += 3;
                    jj += 3;
                }

                // The test runs once per row rather than per pixel. The total may overshoot within
                // the last row, but the value returned is clamped to cutoff anyway.
                if (score >= cutoff)
                {
                    return cutoff;
                }
            }

            return score;
        }

        /// <summary>
        /// Returns the per-pixel mean of the weighted sum, using integer division. For 49 pixels,
        /// sums of 4,900 and 4,948 both give 100. This keeps scores on the same scale as the
        /// partial measure, which also averages.
        /// </summary>
        public unsafe int DistanceNormalized(int ax, int ay, int bx, int by)
        {
            int score = 0;

            for (int dy = 0; dy < _patchDim; dy++)
            {
                byte* ii = GetA(ax, ay + dy);
                byte* jj = GetB(bx, by + dy);

                for (int dx = 0; dx < _patchDim; dx++)
                {

                    int dr = ii[0] - jj[0];
                    int dg = ii[1] - jj[1];
                    int db = ii[2] - jj[2];

                    score += dr * dr * _rWeight + dg * dg * _gWeight + db * db * _bWeight;

                    ii += 3;
                    jj += 3;
                }
            }

            return score / _patchArea;
        }

        /// <summary>
        /// For an A patch whose top-left corner lies in the dilated mask, only pixels that are
        /// clear in the original mask are compared. The result is a mean over the counted pixels,
        /// so patches with different numbers of usable pixels stay comparable. Outside the dilated
        /// mask, the full-patch mean from DistanceNormalized is used, on the same per-pixel scale.
        /// </summary>
        public unsafe int PartialDistanceNormalized(int ax, int ay, int bx, int by)
        {
            // If the rect we want to target is a masked area, use the other distance
            if (IsDilatedMasked(ax, ay))
            {
                int score = 0;
                int count = 0;

                // The B patch also touches the mask. Its pixels are looked up in A's mask because
                // B is the same image, and a pixel counts only if it is clear in both patches. For
                // example, a 49-pixel pair with 20 masked pixels in A and 5 others in B counts 24.
                if (IsDilatedMasked(bx, by))
                {
                    for (int dy = 0; dy < _patchDim; dy++)
                    {
                        byte* ii = GetA(ax, ay + dy);
                        byte* maski = GetAMask(ax, ay + dy);
                        byte* jj = GetB(bx, by + dy);
                        byte* maskj = GetAMask(bx, by + dy);

                        for (int dx = 0; dx < _patchDim; dx++)
                        {
                            // The mask rows are indexed by dx at one byte per pixel, while the
                            // colour pointers step three bytes per pixel.
                            if (maski[dx] == 0 && maskj[dx] == 0)
                            {
                                int dr = ii[0] - jj[0];
                                int dg = ii[1] - jj[1];
                                int db = ii[2] - jj[2];

                                score += dr * dr * _rWeight + dg * dg * _gWeight + db * db * _bWeight;
                                count++;
                            }

                            ii += 3;
                            jj += 3;
                        }
                    }
                }
                else
                {
                    for (int dy = 0; dy < _patchDim; dy++)
                    {
                        byte* ii = GetA(ax, ay + dy);
                        byte* maski = GetAMask(ax, ay + dy);
                        byte* jj = GetB(bx, by + dy);

                        for (int dx = 0; dx < _patchDim; dx++)
                        {
                            if (maski[dx] == 0)
                            {
                                int dr = ii[0] - jj[0];
                                int dg = ii[1] - jj[1];
                                int db = ii[2] - jj[2];

                                score += dr * dr * _rWeight + dg * dg * _gWeight + db * db * _bWeight;
                                count++;
                            }

                            ii += 3;
                            jj += 3;
                        }
                    }
                }

                // A count of zero means no pixel was usable, so int.MaxValue is returned.
                // Randomize, UpdateDistance and Minimize all treat that value as "no score".
                if (count != 0)
                {
                    return score / count;
                }

                return int.MaxValue;
            }

            return DistanceNormalized(ax, ay, bx, by);
        }

        private bool UseMask
        {
            get { return _mask != null; }
        }

        /// <summary>
        /// Reads the original mask at image coordinates. With no mask this always reports false, so
        /// every mask test falls through to the unmasked behaviour.
        /// </summary>
        private unsafe bool IsMasked(int a, int b)
        {
            if (_mask != null)
            {
                return *(byte*)_mask[a, b] != 0;
            }

            return false;
        }

        /// <summary>
        /// Callers pass field or offset coordinates here, meaning patch top-left corners, and the
        /// dilated mask is read at that same position.
        /// </summary>
        private unsafe bool IsDilatedMasked(int a, int b)
        {
            if (DilatedMask != null)
            {
                return *(byte*)DilatedMask[a, b] != 0;
            }

            return false;
        }

        /// <summary>
        /// In partial mode only the patch centre matters, so the original mask is tested at (a +
        /// radius, b + radius). Otherwise the dilated mask is tested at the top-left corner.
        /// Randomize's retry path and Upscale use this to decide whether an entry or a candidate is
        /// masked.
        /// </summary>
        private bool NNFIsDilatedMasked(int a, int b)
        {
            if (_usePartialDistance)
            {
                return IsMasked(a + _patchRadius, b + _patchRadius);
            }

            return IsDilatedMasked(a, b);
        }

        /// <summary>
        /// Tests the original mask at the patch centre. With radius 3, entry (10, 4) reads mask
        /// pixel (13, 7).
        /// </summary>
        private bool NNFIsMasked(int a, int b)
        {
            return IsMasked(a + _patchRadius, b + _patchRadius);
        }

        /// <summary>
        /// Fills every entry of the field, and Minimize then reads the stored X, Y and D, so this
        /// or Upscale must run first. Without a mask, every entry gets a random offset and a full
        /// score. With a mask, the List mode and every other mode fill the field differently.
        /// </summary>
        public unsafe void Randomize(NnfRandomizeType randomType = NnfRandomizeType.List)
        {
            if (!UseMask)
            {
                for (int y = 0; y < _heightNNF; y++)
                {
                    for (int x = 0; x < _widthNNF; x++)
                    {
                        NearestMatch* info = GetNN(x, y);
                        // Next never returns a negative value, so the modulo yields an offset from
                        // 0 to _widthOffsets − 1. Four-argument Distance calls return the full
                        // weighted sum here, because partial mode is off when there is no mask.
                        info->X = (short)(_rand.Next() % _widthOffsets);
                        info->Y = (short)(_rand.Next() % _heightOffsets);
                        info->D = Distance(x, y, info->X, info->Y);
                    }
                }

                return;
            }

            if (randomType == NnfRandomizeType.List)
            {
                // Builds, once, the linear index of every offset whose dilated mask is clear, so
                // each masked entry draws a valid offset in a single try. If no offset is clear,
                // choices.Count is 0 and the modulo below throws DivideByZeroException.
                List<int> choices = new List<int>(_widthOffsets * _heightOffsets);
                int curIndex = 0;
                for (int iOffsetY = 0; iOffsetY < _heightOffsets; iOffsetY++)
                {
                    // curIndex advances in the loop header, so it still steps on continue. It
                    // therefore always equals iOffsetY × _widthOffsets + iOffsetX.
                    for (int iOffsetX = 0; iOffsetX < _widthOffsets; iOffsetX++, curIndex++)
                    {
                        // Do not offer masked values
                        if (IsDilatedMasked(iOffsetX, iOffsetY))
                        {
                            continue;
                        }

                        choices.Add(curIndex);
                    }
                }

                for (int y = 0; y < _heightNNF; y++)
                {
                    for (int x = 0; x < _widthNNF; x++)
                    {
                        NearestMatch* info = GetNN(x, y);

                        if (IsDilatedMasked(x, y))
                        {
                            // Randomize only based on choices (e.g, non-masked areas)
                            int index = choices[_rand.Next() % choices.Count];
                            // Converts the drawn index back to coordinates. With 94 offsets per
                            // row, index 200 gives X = 12 and Y = 2.
                            info->X = (short)(index % _widthOffsets);
                            info->Y = (short)(index / _widthOffsets);

                            // Don't bother comparing masked rects
                            if (_usePartialDistance && NNFIsMasked(x, y))
                            {
                                info->D = int.MaxValue;
                            }
                            else
                            {
                                info->D = Distance(x, y, info->X, info->Y);
                            }
                        }
                        else
                        {
                            // Unmasked areas map to themselves with zero distance
                            info->X = (short)x;
                            info->Y = (short)y;
                            // Minimize skips any entry whose D is 0, so unmasked entries keep this
                            // identity mapping.
                            info->D = 0;
                        }
                    }
                }

                return;
            }

            // Any mode other than List draws offsets until one is free, walking each row through a
            // pointer that advances once per entry. The freedom test here is NNFIsDilatedMasked,
            // so in partial mode an offset is refused only when its centre is masked. The List
            // branch refuses any offset in the dilated mask. The loop ends only after it draws a
            // free offset.
            for (int y = 0; y < _heightNNF; y++)
            {
                NearestMatch* match = GetNNLine(y);

                for (int x = 0; x < _widthNNF; x++)
                {
                    if (IsDilatedMasked(x, y))
                    {
                        // Randomize until we no longer are on a forbidden area
                        bool done = false;

                        while (!done)
                        {
                            int offsetRandX = _rand.Next() % _widthOffsets;
                            int offsetRandY = _rand.Next() % _heightOffsets;

                            if (!NNFIsDilatedMasked(offsetRandX, offsetRandY))
                            {
                                match->X = (short)offsetRandX;
                                match->Y = (short)offsetRandY;
                                match->D = Distance(x, y, offsetRandX, offsetRandY);
                                done = true;
                            }
                        }
                    }
                    else
                    {
                        // Initialize unmasked areas to 0 distance
                        match->X = (short)x;
                        match->Y = (short)y;
                        match->D = 0;
                    }

                    match++;
                }
            }
        }

        /// <summary>
        /// Points both A and B at img and re-scores entries against the new pixels. The cached
        /// widths and heights are not recomputed, so img must have the size given to the
        /// constructor.
        /// </summary>
        public unsafe void UpdateDistance(IppImage img)
        {
            _imgA = TargetImage = img;

            // A score of int.MaxValue marks a fully masked area and is kept as is
            if (_usePartialDistance)
            {
                for (int y = 0; y < _heightNNF; y++)
                {
                    NearestMatch* match = GetNN(0, y);

                    for (int x = 0; x < _widthNNF; x++)
                    {
                        // Partial mode re-scores only masked entries that still have a score.
                        // Entries outside the dilated mask keep whatever they hold.
                        if (IsDilatedMasked(x, y) && match->D != int.MaxValue)
                        {
                            match->D = Distance(x, y, match->X, match->Y);
                        }

                        match++;
                    }
                }
            }
            else
            {
                // Full mode re-scores every masked entry, including any that held int.MaxValue. It
                // also resets unmasked entries to the identity with score 0.
                for (int y = 0; y < _heightNNF; y++)
                {
                    NearestMatch* match = GetNN(0, y);

                    for (int x = 0; x < _widthNNF; x++)
                    {
                        if (IsDilatedMasked(x, y))
                        {
                            match->D = Distance(x, y, match->X, match->Y);
                        }
                        else
                        {
                            match->X = (short)x;
                            match->Y = (short)y;
                            match->D = 0;
                        }

                        match++;
                    }
                }
            }
        }

        /// <summary>
        /// Each of nn_iters passes visits every entry in the region of interest. For each one it
        /// tries the match propagated from the neighbour already visited in each axis, then a
        /// random search with a halving radius, and stores the best candidate. Passes alternate
        /// between forward and reverse order. offset_iter shifts that parity, so separate calls can
        /// continue the alternation.
        /// </summary>
        public unsafe void Minimize(int nn_iters, int offset_iter = 0)
        {
            // Use the dilated region of interest as the search area
            Int32Rect r = GetARoi(true);
            int left = r.X;
            int top = r.Y;
            int right = r.Right();
            int bottom = r.Bottom();

            // Largest random search radius
            int max_super_size = System.Math.Max(_heightB, _widthB);

            for (int iterCur = 0; iterCur < nn_iters; iterCur++)
            {
                int yEnd = top;
                int rowEnd = bottom;
                int yStep = 1;
                int xStart = left;
                int rowRight = right;
                int xStep = 1;

                // Reverse
                if ((iterCur + offset_iter) % 2 == 1)
                {
                    xStart = right - 1;
                    rowRight = left - 1;
                    xStep = -1;

                    yEnd = bottom - 1;
                    rowEnd = top - 1;
                    yStep = -1;
                }

                // Points at the neighbour already visited in this pass: −1 (left and up) going
                // forward, +1 (right and down) going back.
                int diracBankX = -xStep;
                int diracBankY = -yStep;

                for (int y = yEnd; y != rowEnd; y += yStep)
                {
                    // There are three variants. The masked partial variant recomputes each
                    // candidate fully with PartialDistanceNormalized. The masked full variant
                    // updates the neighbour's score incrementally. The unmasked variant does the
                    // same incremental update without any mask tests.
                    if (UseMask)
                    {
                        if (_usePartialDistance)
                        {
                            for (int x = xStart; x != rowRight; x += xStep)
                            {
                                NearestMatch* current = GetNN(x, y);
                                int bestX = current->X;
                                int bestY = current->Y;
                                int bestD = current->D;

                                // Skip guess/Skip estimated or masked values
                                if (bestD == 0 || bestD == int.MaxValue)
                                {
                                    continue;
                                }

                                // Test horizontally first
                                if ((uint)(x + diracBankX) < _widthNNF)
                                {
                                    NearestMatch* rc = GetNN(x + diracBankX, y);

                                    int rcX = rc->X;
                                    int rcY = rc->Y;

                                    // The neighbour's match is shifted by one step so that it
                                    // lines up with this entry. In a forward pass, a left
                                    // neighbour matched to (10, 5) proposes (11, 5).
                                    rcX -= diracBankX;

                                    if (rcX != bestX || rcY != bestY)
                                    {
                                        // Do not use masked areas
                                        if ((uint)rcX < _widthOffsets && !IsDilatedMasked(rcX, rcY))
                                        {
                                            int rcD = PartialDistanceNormalized(x, y, rcX, rcY);

                                            if (rcD < bestD)
                                            {
                                                bestD = rcD;
                                                bestX = rcX;
                                                bestY = rcY;
                                            }
                                        }
                                    }
                                }

                                // Test vertically
                                if ((uint)(y + diracBankY) < _heightNNF)
                                {
                                    NearestMatch* rc = GetNN(x, y + diracBankY);

                                    int rcX = rc->X;
                                    int rcY = rc->Y;

                                    rcY -= diracBankY;

                                    if (rcX != bestX || rcY != bestY)
                                    {
                                        // Do not use masked areas
                                        if ((uint)rcY < _heightOffsets && !IsDilatedMasked(rcX, rcY))
                                        {
                                            int rcD = PartialDistanceNormalized(x, y, rcX, rcY);

                                            if (rcD < bestD)
                                            {
                                                bestD = rcD;
                                                bestX = rcX;
                                                bestY = rcY;
                                            }
                                        }
                                    }
                                }

                                // Random search
                                for (int dis = max_super_size; dis >= 1; dis /= 2)
                                {
                                    int left2 = System.Math.Max(bestX - dis, 0);
                                    int right2 = System.Math.Min(bestX + dis + 1, _widthOffsets);
                                    int top2 = System.Math.Max(bestY - dis, 0);
                                    int bottom2 = System.Math.Min(bestY + dis + 1, _heightOffsets);
                                    int rndX = left2 + (_rand.Next() % (right2 - left2));
                                    int rndY = top2 + (_rand.Next() % (bottom2 - top2));

                                    if (rndX != bestX || rndY != bestY)
                                    {
                                        if (!IsDilatedMasked(rndX, rndY))
                                        {
                                            int rndD = PartialDistanceNormalized(x, y, rndX, rndY);

                                            if (rndD < bestD)
                                            {
                                                bestD = rndD;
                                                bestX = rndX;
                                                bestY = rndY;
                                            }
                                        }
                                    }
                                }

                                // Writes back the winner, or the original values when nothing beat
                                // them. Coordinates are stored as short.
                                current->X = (short)bestX;
                                current->Y = (short)bestY;
                                current->D = bestD;
                            }
                        }
                        else
                        {
                            for (int x = xStart; x != rowRight; x += xStep)
                            {
                                NearestMatch* current = GetNN(x, y);
                                int bestX = current->X;
                                int bestY = current->Y;
                                int bestD = current->D;

                                // Skip guess
                                if (bestD == 0)
                                {
                                    continue;
                                }

                                // Test horizontally first
                                if ((uint)(x + diracBankX) < _widthNNF)
                                {
                                    NearestMatch* rc = GetNN(x + diracBankX, y);

                                    int rcX = rc->X;
                                    int rcY = rc->Y;

                                    rcX -= diracBankX;

                                    if (rcX != bestX || rcY != bestY)
                                    {
                                        if ((uint)rcX < _widthOffsets && !IsDilatedMasked(rcX, rcY))
                                        {
                                            // A neighbour holding int.MaxValue has no real sum. It
                                            // is scored in full at its own position and match,
                                            // because the incremental update below needs an exact
                                            // starting value.
                                            int rcD = rc->D;
                                            if (rcD == int.MaxValue)
                                            {
                                                rcD = Distance(x + diracBankX, y, rc->X, rc->Y);
                                            }

                                            // Update the distance from the new guess (partial update)
                                            int inner = diracBankX;
                                            int outer = 0;

                                            if (diracBankX > 0)
                                            {
                                                inner = 0;
                                                outer = diracBankX;
                                            }

                                            int varianceH = 0;
                                            for (int dy2 = 0; dy2 < _patchDim; dy2++)
                                            {
                                                // Each step of dy2 reads one pixel of the leaving
                                                // column (ii1 against jj1) and one of the entering
                                                // column (ii2 against jj2), so no pointer advance is
                                                // needed.
                                                byte* ii1 = GetA(x + inner, y + dy2);
                                                byte* jj1 = GetB(rcX + inner, rcY + dy2);
                                                byte* ii2 = GetA(x + outer + _patchDim - 1, y + dy2);
                                                byte* jj2 = GetB(rcX + outer + _patchDim - 1, rcY + dy2);

                                                int dr1 = ii1[0] - jj1[0];
                                                int dg1 = ii1[1] - jj1[1];
                                                int db1 = ii1[2] - jj1[2];

                                                int dr2 = ii2[0] - jj2[0];
                                                int dg2 = ii2[1] - jj2[1];
                                                int db2 = ii2[2] - jj2[2];

                                                varianceH += (dr2 * dr2 - dr1 * dr1) * _rWeight + (dg2 * dg2 - dg1 * dg1) * _gWeight + (db2 * db2 - db1 * db1) * _bWeight;
                                            }

                                            // varianceH is always the outer column minus the inner
                                            // column. Going forward, that is entering minus
                                            // leaving, so it is added. Going back, outer is the
                                            // column that leaves, so the value is subtracted.
                                            rcD += diracBankX < 0 ? varianceH : -varianceH;

                                            if (rcD < bestD)
                                            {
                                                bestD = rcD;
                                                bestX = rcX;
                                                bestY = rcY;
                                            }
                                        }
                                    }
                                }

                                // Test vertically
                                if ((uint)(y + diracBankY) < _heightNNF)
                                {
                                    NearestMatch* rc = GetNN(x, y + diracBankY);

                                    int rcX = rc->X;
                                    int rcY = rc->Y;

                                    rcY -= diracBankY;

                                    if (rcX != bestX || rcY != bestY)
                                    {
                                        if ((uint)rcY < _heightOffsets && !IsDilatedMasked(rcX, rcY))
                                        {
                                            int rcD = rc->D;
                                            if (rcD == int.MaxValue)
                                            {
                                                // As in the horizontal case, an unscored neighbour
                                                // is scored in full first so the row update has an
                                                // exact base.
                                                rcD = Distance(x, y + diracBankY, rc->X, rc->Y);
                                            }

                                            int inner = diracBankY;
                                            int outer = 0;

                                            if (diracBankY > 0)
                                            {
                                                inner = 0;
                                                outer = diracBankY;
                                            }

                                            // Update the distance from the new guess based on only where it changes
                                            int varianceV = 0;
                                            // The leaving row and the entering row are each read
                                            // across the patch width, so these pointers advance
                                            // three bytes per pixel.
                                            byte* ii1 = GetA(x, y + inner);
                                            byte* jj1 = GetB(rcX, rcY + inner);
                                            byte* ii2 = GetA(x, y + outer + _patchDim - 1);
                                            byte* jj2 = GetB(rcX, rcY + outer + _patchDim - 1);

                                            for (int dx2 = 0; dx2 < _patchDim; dx2++)
                                            {
                                                int dr1 = ii1[0] - jj1[0];
                                                int dg1 = ii1[1] - jj1[1];
                                                int db1 = ii1[2] - jj1[2];

                                                int dr2 = ii2[0] - jj2[0];
                                                int dg2 = ii2[1] - jj2[1];
                                                int db2 = ii2[2] - jj2[2];

                                                varianceV += (dr2 * dr2 - dr1 * dr1) * _rWeight + (dg2 * dg2 - dg1 * dg1) * _gWeight + (db2 * db2 - db1 * db1) * _bWeight;

                                                ii1 += 3;
                                                jj1 += 3;
                                                ii2 += 3;
                                                jj2 += 3;
                                            }

                                            // Same sign rule as the horizontal update: add going
                                            // forward and subtract going back.
                                            rcD += diracBankY < 0 ? varianceV : -varianceV;

                                            if (rcD < bestD)
                                            {
                                                bestD = rcD;
                                                bestX = rcX;
                                                bestY = rcY;
                                            }
                                        }
                                    }
                                }

                                // Random search
                                for (int dis = max_super_size; dis >= 1; dis /= 2)
                                {
                                    int left2 = System.Math.Max(bestX - dis, 0);
                                    int right2 = System.Math.Min(bestX + dis + 1, _widthOffsets);
                                    int top2 = System.Math.Max(bestY - dis, 0);
                                    int bottom2 = System.Math.Min(bestY + dis + 1, _heightOffsets);
                                    int rndX = left2 + (_rand.Next() % (right2 - left2));
                                    int rndY = top2 + (_rand.Next() % (bottom2 - top2));

                                    if (rndX != bestX || rndY != bestY)
                                    {
                                        if (!IsDilatedMasked(rndX, rndY))
                                        {
                                            // The current best is passed as the cutoff, so a
                                            // losing candidate stops scoring early. A capped
                                            // result equals bestD and is never accepted.
                                            int rndD = Distance(x, y, rndX, rndY, bestD);

                                            if (rndD < bestD)
                                            {
                                                bestD = rndD;
                                                bestX = rndX;
                                                bestY = rndY;
                                            }
                                        }
                                    }
                                }

                                current->X = (short)bestX;
                                current->Y = (short)bestY;
                                current->D = bestD;
                            }
                        }
                    }
                    else
                    {
                        // Without a mask, every entry was given a full score by Randomize, so the
                        // neighbour's D can serve directly as the base for the incremental update.
                        for (int x = xStart; x != rowRight; x += xStep)
                        {
                            NearestMatch* current = GetNN(x, y);
                            int bestX = current->X;
                            int bestY = current->Y;
                            int bestD = current->D;

                            // Skip guess
                            if (bestD == 0)
                            {
                                continue;
                            }

                            // Test horizontally first
                            if ((uint)(x + diracBankX) < _widthNNF)
                            {
                                NearestMatch* rc = GetNN(x + diracBankX, y);

                                int rcX = rc->X;
                                int rcY = rc->Y;

                                rcX -= diracBankX;

                                if (rcX != bestX || rcY != bestY)
                                {
                                    if ((uint)rcX < _widthOffsets)
                                    {
                                        int rcD = rc->D;

                                        // Update the distance from the new guess (partial update)
                                        int inner = diracBankX;
                                        int outer = 0;

                                        if (diracBankX > 0)
                                        {
                                            inner = 0;
                                            outer = diracBankX;
                                        }

                                        int varianceH = 0;
                                        for (int dy2 = 0; dy2 < _patchDim; dy2++)
                                        {
                                            byte* ii1 = GetA(x + inner, y + dy2);
                                            byte* jj1 = GetB(rcX + inner, rcY + dy2);
                                            byte* ii2 = GetA(x + outer + _patchDim - 1, y + dy2);
                                            byte* jj2 = GetB(rcX + outer + _patchDim - 1, rcY + dy2);

                                            int dr1 = ii1[0] - jj1[0];
                                            int dg1 = ii1[1] - jj1[1];
                                            int db1 = ii1[2] - jj1[2];

                                            int dr2 = ii2[0] - jj2[0];
                                            int dg2 = ii2[1] - jj2[1];
                                            int db2 = ii2[2] - jj2[2];

                                            varianceH += (dr2 * dr2 - dr1 * dr1) * _rWeight + (dg2 * dg2 - dg1 * dg1) * _gWeight + (db2 * db2 - db1 * db1) * _bWeight;
                                        }

                                        rcD += diracBankX < 0 ? varianceH : -varianceH;

                                        if (rcD < bestD)
                                        {
                                            bestD = rcD;
                                            bestX = rcX;
                                            bestY = rcY;
                                        }
                                    }
                                }
                            }

                            // Test vertically
                            if ((uint)(y + diracBankY) < _heightNNF)
                            {
                                NearestMatch* rc = GetNN(x, y + diracBankY);

                                int rcX = rc->X;
                                int rcY = rc->Y;

                                rcY -= diracBankY;

                                if (rcX != bestX || rcY != bestY)
                                {
                                    if ((uint)rcY < _heightOffsets)
                                    {
                                        int rcD = rc->D;

                                        int inner = diracBankY;
                                        int outer = 0;

                                        if (diracBankY > 0)
                                        {
                                            inner = 0;
                                            outer = diracBankY;
                                        }

                                        // Update the distance from the new guess based on only where it changes
                                        int varianceV = 0;
                                        byte* ii1 = GetA(x, y + inner);
                                        byte* jj1 = GetB(rcX, rcY + inner);
                                        byte* ii2 = GetA(x, y + outer + _patchDim - 1);
                                        byte* jj2 = GetB(rcX, rcY + outer + _patchDim - 1);

                                        for (int dx2 = 0; dx2 < _patchDim; dx2++)
                                        {
                                            int dr1 = ii1[0] - jj1[0];
                                            int dg1 = ii1[1] - jj1[1];
                                            int db1 = ii1[2] - jj1[2];

                                            int dr2 = ii2[0] - jj2[0];
                                            int dg2 = ii2[1] - jj2[1];
                                            int db2 = ii2[2] - jj2[2];

                                            varianceV += (dr2 * dr2 - dr1 * dr1) * _rWeight + (dg2 * dg2 - dg1 * dg1) * _gWeight + (db2 * db2 - db1 * db1) * _bWeight;

                                            ii1 += 3;
                                            jj1 += 3;
                                            ii2 += 3;
                                            jj2 += 3;
                                        }

                                        rcD += diracBankY < 0 ? varianceV : -varianceV;

                                        if (rcD < bestD)
                                        {
                                            bestD = rcD;
                                            bestX = rcX;
                                            bestY = rcY;
                                        }
                                    }
                                }
                            }

                            // Random search
                            for (int dis = max_super_size; dis >= 1; dis /= 2)
                            {
                                int left2 = System.Math.Max(bestX - dis, 0);
                                int right2 = System.Math.Min(bestX + dis + 1, _widthOffsets);
                                int top2 = System.Math.Max(bestY - dis, 0);
                                int bottom2 = System.Math.Min(bestY + dis + 1, _heightOffsets);
                                int rndX = left2 + (_rand.Next() % (right2 - left2));
                                int rndY = top2 + (_rand.Next() % (bottom2 - top2));

                                if (rndX != bestX || rndY != bestY)
                                {
                                    // The cutoff overload stops as soon as the partial sum reaches
                                    // bestD, which keeps most random samples cheap.
                                    int rndD = Distance(x, y, rndX, rndY, bestD);

                                    if (rndD < bestD)
                                    {
                                        bestD = rndD;
                                        bestX = rndX;
                                        bestY = rndY;
                                    }
                                }
                            }

                            current->X = (short)bestX;
                            current->Y = (short)bestY;
                            current->D = bestD;
                        }
                    }
                }
            }
        }

        #endregion Methods


        #region Members

        /// <summary>
        /// One generator, created with the default seed, is shared by Randomize and Minimize. Each
        /// call advances it.
        /// </summary>
        private Random _rand = new Random();
        /// <summary>
        /// After the constructor and after UpdateDistance, this and TargetImage refer to the same
        /// image. GetA reads this one and GetB reads TargetImage.
        /// </summary>
        internal IppImage _imgA;
        internal IppImage TargetImage;
        private IppImage _mask;
        /// <summary>
        /// The mask grown by the patch kernel. It is read at patch top-left corners by
        /// IsDilatedMasked, and it stays null when no mask was given.
        /// </summary>
        internal IppImage DilatedMask;
        private IppImage _maskB;
        private IppImage _nnf;
        private int _patchRadius;
        private int _patchDim;
        private int _patchArea;
        /// <summary>
        /// Per-component weights used by every distance and by WeightedMean. The constructor swaps
        /// the first and last weights for images not flagged as RGB.
        /// </summary>
        private int _rWeight = 3;
        private int _gWeight = 6;
        private int _bWeight = 1;
        private int _maxDist;
        private int _fullMaxDist;
        private int _cutoffMaxDist;
        private int _widthA;
        private int _heightA;
        private int _widthB;
        private int _heightB;
        private int _widthNNF;
        private int _heightNNF;
        /// <summary>
        /// The number of valid top-left corners in B, which bounds every stored X and Y and every
        /// random draw.
        /// </summary>
        private int _widthOffsets;
        private int _heightOffsets;
        private int _offsetsWidth;
        private int _offsetsHeight;
        private bool _usePartialDistance;
        private Int32Rect _occBox;
        private int _channels;
        private NnfRandomizeType _randomizeType = NnfRandomizeType.Retry;
        private NnfReconstructType _reconstructType = NnfReconstructType.WeightedMean;


        /// <summary>
        /// Built once for the whole type by the static constructor, so every instance shares the
        /// same table.
        /// </summary>
        private static readonly double[] ConfidenceMap;

        static NearestNeighborField3()
        {
            ConfidenceMap = Create_ConfidenceMap();
        }

        // Create a sigmoid shaped confidence curve
        private static double[] Create_ConfidenceMap()
        {
            double[] map = new double[65537];

            for (int i = map.Length - 1; i > -1; --i)
            {
                map[(int)i] = (0.5 - 0.5 * System.Math.Tanh(34.5337738932428 * (((double)i / (double)map.Length) - 0.1)));
            }

            return map;
        }

        #endregion Members


        #region Members functions

        /// <summary>
        /// Dilates a supplied mask by patchSize
        /// </summary>
        private IppImage DilateMask(IppImage mask)
        {
            // Returns null for a null mask, which leaves IsDilatedMasked reporting false
            // everywhere.
            if (mask == null)
            {
                return null;
            }

            // Create a new mask to draw onto
            IppImage maskNew = new IppImage(mask.Width, mask.Height, mask.Format, new Int32Thickness(), true, "1");

            // Create dilation kernel
            Int32Size kernelSize = new Int32Size(_patchDim * 2 - 1, _patchDim * 2 - 1);
            // The kernel is (2 · patchDim − 1) pixels square, with ones only in the patchDim ×
            // patchDim quadrant that starts at its centre. The growth is therefore one-sided
            // rather than centred. For patchDim 7, the kernel is 13 × 13 with ones at indices 6 to
            // 12 in both axes.
            byte[,] kernel = new byte[kernelSize.Width, kernelSize.Height];

            for (int y = 0; y < _patchDim; y++)
            {
                for (int x = 0; x < _patchDim; x++)
                {
                    kernel[_patchDim + x - 1, _patchDim + y - 1] = 1;

                }
            }

            // Perform the dilation
            IPP.DilateBorder_8u_C1R((IntPtr)mask, mask.Stride, (IntPtr)maskNew, maskNew.Stride, mask.Bounds, kernel, kernelSize, IppiBorderType.ippBorderInMem, 0);

            return maskNew;
        }

        #region A/B/NNF accessors
        public unsafe byte* GetA(int x, int y)
        {
            return (byte*)_imgA[x, y];
        }

        public unsafe byte* GetALine(int y)
        {
            return (byte*)_imgA[y];
        }

        public unsafe byte* GetB(int x, int y)
        {
            return (byte*)TargetImage[x, y];
        }

        public unsafe byte* GetBLine(int y)
        {
            return (byte*)TargetImage[y];
        }

        public unsafe NearestMatch* GetNN(int x, int y)
        {
            return (NearestMatch*)_nnf[x, y];
        }

        public unsafe NearestMatch* GetNNLine(int y)
        {
            return (NearestMatch*)_nnf[y];
        }

        public unsafe byte* GetAMask(int x, int y)
        {
            return (byte*)_mask[x, y];
        }

        public unsafe byte* GetAMaskLine(int y)
        {
            return (byte*)_mask[y];
        }

        public unsafe byte* GetBMask(int x, int y)
        {
            return (byte*)_maskB[x, y];
        }

        public unsafe byte* GetBMaskLine(int y)
        {
            return (byte*)_maskB[y];
        }

        public unsafe byte* GetAMaskDilated(int x, int y)
        {
            return (byte*)DilatedMask[x, y];
        }

        public unsafe byte* GetAMaskDilatedLine(int y)
        {
            return (byte*)DilatedMask[y];
        }

        /// <summary>
        /// Returns the area Minimize walks. With no occlusion box this is the whole field.
        /// Otherwise it is the box itself, or, when dilated, the box passed through
        /// Inflate(patchDim − 1, patchDim − 1, 0, 0) and clipped to the field bounds so no entry
        /// falls outside it.
        /// </summary>
        public Int32Rect GetARoi(bool dilated)
        {
            if (_occBox == default)
            {
                return _nnf.Bounds;
            }

            Int32Rect r = _occBox;

            if (dilated)
            {
                r = r.Inflate(_patchDim - 1, _patchDim - 1, 0, 0);
                r = r.Intersect(_nnf.Bounds);
            }

            return r;
        }
        #endregion

        /// <summary>
        /// Returns a new field for image and mask, seeded from this field. Coordinates are halved
        /// into this field and doubled back, so the new image is expected to be twice this one's
        /// size. Radius and partial mode default to this field's values. The result is filled
        /// completely, so Minimize can run on it directly without Randomize.
        /// </summary>
        internal unsafe NearestNeighborField3 Upscale(IppImage image, IppImage mask, Int32Rect box = default, bool? usePartialDistance = null, int? patchRadius = null)
        {
            NearestNeighborField3 n = new NearestNeighborField3(image, mask, patchRadius ?? _patchRadius, usePartialDistance ?? _usePartialDistance, box);

            // This is the patch radius, used to convert between top-left corners and patch
            // centres.
            int r = _patchDim / 2;

            // Seed the new field from this field, scaled up by 2
            for (int y = 0; y < n._heightNNF; y++)
            {
                NearestMatch* guess = n.GetNNLine(y);

                for (int x = 0; x < n._widthNNF; x++)
                {
                    // Only masked areas need a guess
                    if (n.NNFIsDilatedMasked(x, y))
                    {
                        // Map the patch center down into this field
                        int x2 = x + r;
                        int y2 = y + r;
                        int x4 = x2 / 2;
                        int y4 = y2 / 2;

                        int x3 = x4 - r;
                        int y3 = y4 - r;
                        // If the halved corner falls off this field, the nearest valid entry is
                        // used and its match is shifted by the same amount, so the relative offset
                        // is kept. For example, x3 = 97 on a 94-wide field clamps to 93, and the
                        // match X gains 4.
                        int x3Clamp = System.Math.Max(0, System.Math.Min(x3, _widthNNF - 1));
                        int y3Clamp = System.Math.Max(0, System.Math.Min(y3, _heightNNF - 1));
                        int xDiff = x3 - x3Clamp;
                        int yDiff = y3 - y3Clamp;

                        NearestMatch* rc = GetNN(x3Clamp, y3Clamp);

                        int rcX = rc->X + xDiff;
                        int rcY = rc->Y + yDiff;

                        int rcX2 = rcX + r;
                        int rcY2 = rcY + r;

                        int rcXPlus = rcX2 * 2;
                        int rcYPlus = rcY2 * 2;

                        int rcXMinus = rcXPlus - r;
                        int rcYMinus = rcYPlus - r;

                        // The doubled match is clamped to the new field, which equals the valid
                        // offset range because A and B are the same image.
                        int xClamp = System.Math.Max(0, System.Math.Min(rcXMinus, n._widthNNF - 1));
                        int yClamp = System.Math.Max(0, System.Math.Min(rcYMinus, n._heightNNF - 1));

                        // A seed that lands in a masked spot is still stored, but with
                        // int.MaxValue. The partial branch of Minimize skips such entries. The
                        // full branch keeps searching, and any scored candidate beats the
                        // placeholder.
                        if (!n.NNFIsDilatedMasked(xClamp, yClamp))
                        {
                            // This is a four-argument call, so it uses the partial measure when
                            // the new field has partial mode on.
                            int rcD = n.Distance(x, y, xClamp, yClamp);

                            guess->X = (short)xClamp;
                            guess->Y = (short)yClamp;
                            guess->D = rcD;
                        }
                        else
                        {
                            guess->X = (short)xClamp;
                            guess->Y = (short)yClamp;
                            guess->D = int.MaxValue;
                        }
                    }
                    else
                    {
                        guess->X = (short)x;
                        guess->Y = (short)y;
                        guess->D = 0;
                    }

                    guess++;
                }
            }

            return n;
        }

        /// <summary>
        /// Gets the bounding box of the non-zero pixels of a mask image.
        /// </summary>
        public unsafe Int32Rect GetBBox(IppImage mask, byte threshold = 0)
        {
            // Test every pixel for a non-zero value
            int l = int.MaxValue;
            int u = int.MaxValue;
            int d = 0;
            int r = 0;

            for (int y = 0; y < mask.Height; y++)
            {
                byte* line = (byte*)mask[y];

                for (int x = 0; x < mask.Width; x++)
                {
                    if (line[x] != 0)
                    {
                        if (x < l)
                        {
                            l = x;
                        }

                        if (x > r)
                        {
                            r = x;
                        }

                        if (y < u)
                        {
                            u = y;
                        }

                        if (y > d)
                        {
                            d = y;
                        }
                    }
                }
            }

            // The rectangle is a closed interval, so test a region whose width is right-left+1.
            return new Int32Rect(l, u, r - l + 1, d - u + 1);
        }

        // Convert to a confidence level using the confidence map
        private static byte Compute_Confidence(double[] confMap, double lowerLimit, double upperLimit)
        {
            double confAccum = 0;
            double confBinSum = 0;
            double confWeightSum = 0;

            for (int i = 0; i < 256 && confAccum <= upperLimit; ++i)
            {
                confAccum += confMap[i];

                if (confAccum >= lowerLimit)
                {
                    confBinSum += i * confMap[i];
                    confWeightSum += confMap[i];
                }
            }

            return (byte)(confBinSum / confWeightSum);
        }

        /// <summary>
        /// Produces one colour from weighted candidates. It starts from the plain weighted mean,
        /// then runs five rounds of mean-shift over candidates within a shrinking radius. The four
        /// lists must have equal length. The result is written as three bytes at output in the same
        /// component order as the inputs.
        /// </summary>
        private unsafe void WeightedMean(byte* output, List<byte> vr, List<byte> vg, List<byte> vb, List<float> vw, int iter)
        {
            byte resR = 0;
            byte resG = 0;
            byte resB = 0;

            // First get 1st guess of mean candidate
            float vGuessR = 0;
            float vGuessG = 0;
            float vGuessB = 0;
            float vGuessWeight = 0;

            for (int i = 0; i < vw.Count; ++i)
            {
                vGuessR += vr[i] * vw[i];
                vGuessG += vg[i] * vw[i];
                vGuessB += vb[i] * vw[i];
                vGuessWeight += vw[i];
            }

            vGuessR /= vGuessWeight;
            vGuessG /= vGuessWeight;
            vGuessB /= vGuessWeight;

            // Progressively smaller search radii
            for (int iterCur = 0; iterCur < 5; ++iterCur)
            {
                // Search in a radius that halves in each iteration
                float radius = 3f / (1 << iterCur);
                double searchRadius2 = radius * iter * (radius * iter);
                int iterFinal = 0;

                do
                {
                    float refinedR = 0;
                    float refinedG = 0;
                    float refinedB = 0;
                    int refinedCount = 0;
                    // The weight sum is reset on every pass because it is reused as the divisor
                    // for the refined mean.
                    vGuessWeight = 0;

                    // Filter out candidate colors by selecting a new estimate based
                    // on closeness to 1st guess
                    for (int i = 0; i < vw.Count; ++i)
                    {
                        float r = vr[i] - vGuessR;
                        float g = vg[i] - vGuessG;
                        float b = vb[i] - vGuessB;

                        if ((r * r * _rWeight + g * g * _gWeight + b * b * _bWeight) < searchRadius2)
                        {
                            refinedR += vr[i] * vw[i];
                            refinedG += vg[i] * vw[i];
                            refinedB += vb[i] * vw[i];
                            vGuessWeight += vw[i];
                            ++refinedCount;
                        }
                    }

                    // No color candidates found within search radius
                    if (refinedCount == 0)
                    {
                        // With no candidate in range, the estimate stays unchanged and the next,
                        // smaller radius cannot admit more candidates either. Later rounds
                        // therefore also leave it unchanged.
                        break;
                    }

                    refinedR /= vGuessWeight;
                    refinedG /= vGuessWeight;
                    refinedB /= vGuessWeight;

                    // Perform matching test on new estimate and old estimate to
                    // determine whether we should scale down our radius or
                    // end early
                    float srrDiffR = refinedR - vGuessR;
                    float srrDiffG = refinedG - vGuessG;
                    float srrDiffB = refinedB - vGuessB;

                    // Test differences of each component to test for convergence
                    if ((srrDiffR * srrDiffR * _rWeight + srrDiffG * srrDiffG * _gWeight + srrDiffB * srrDiffB * _bWeight) < 10f)
                    {
                        break;
                    }

                    // Keep looking for a better estimate
                    vGuessR = refinedR;
                    vGuessG = refinedG;
                    vGuessB = refinedB;

                    ++iterFinal;
                } while (iterFinal <= 10);
            }

            // Result from our refined search
            resR = (byte)(vGuessR + 0.5);
            resG = (byte)(vGuessG + 0.5);
            resB = (byte)(vGuessB + 0.5);

            output[0] = resR;
            output[1] = resG;
            output[2] = resB;
        }
        #endregion Members functions
    }
}

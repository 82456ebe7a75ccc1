/*
 * Builds and refines a nearest-neighbour field for patch-based filling of an occluded region. For
 * each patch position, _NNF stores the coordinates of a matching patch elsewhere in Image and a
 * distance to it. The constructor sizes the field, dilates the occlusion mask into
 * OcclusionDilated so a candidate match can be rejected with one lookup, and binds
 * _GetPatchDistance to one of sixteen distance routines picked by the partial-comparison, texture
 * and trim settings. Minimize improves matches by PatchMatch-style propagation from
 * already-visited neighbours plus a shrinking random search, while CopyAndRandomize,
 * InitializeFromCoarserLevel and Upscale seed the field. OnionPeelInitialization alternates
 * optimization with reconstruction while the mask shrinks, and the Reconstruct* methods turn the
 * field back into pixels through InpaintHelper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranix.SolneVo.Imaging;
using PixelFormat = Telranix.SolneVo.Imaging.IppFormat;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{   

    public partial class NNFOld2
    {
        /// <summary>
        /// Colour image that every distance routine reads as three bytes per pixel. Upscale and
        /// OnionPeelInitialization replace it with reconstructed images, so later comparisons see
        /// filled-in pixels rather than the original unknown ones.
        /// </summary>
        public IppImage Image;

        /// <summary>
        /// Optional feature image read as four bytes per pixel. When it is null the distance
        /// selector picks colour-only routines and _nWeight counts only the three colour weights.
        /// </summary>
        public IppImage TextureFeature;

        /// <summary>
        /// One byte per pixel, nonzero where a pixel is unknown. Partial routines drop nonzero
        /// target pixels from the comparison; OnionPeelInitialization temporarily replaces it with
        /// eroded versions and restores it at the end.
        /// </summary>
        public IppImage Occlusion;

        /// <summary>
        /// Occlusion grown by one patch, so a single lookup tells whether any pixel of the patch at
        /// that position is unknown. Built once in the constructor and not updated when Occlusion
        /// is replaced.
        /// </summary>
        public IppImage OcclusionDilated;

        /// <summary>
        /// Patch half-size; the patch is 2r + 1 pixels wide, e.g. r = 3 gives _patchWidth 7 and
        /// _patchArea 49.
        /// </summary>
        private readonly int _patchRadius;
        private readonly int _patchWidth;
        private readonly int _patchArea;

        /// <summary>
        /// Default-seeded generator shared by random initialization and random search, so results
        /// vary between runs.
        /// </summary>
        private readonly Random _rnd = new Random();

        /// <summary>
        /// 2-dimensional image that contains offsets in x, y and the corresponding distance (64-bits per pixel)
        /// </summary>
        private IppImage _NNF; //= ushort

        /// <summary>
        /// Dimension (boundaries) of the image
        /// </summary>
        private readonly int _imgWidth, _imgHeight;

        /// <summary>
        /// Dimension of the image used as bounds for the matched patches
        /// </summary>
        private readonly int _matchWidth, _matchHeight;

        /// <summary>
        /// Dimension (boundaries) of the image minus one patch (at one border)
        /// </summary>
        private readonly int _NNFWidth, _NNFHeight;

        /// <summary>
        /// Outer extent of the field grid: the image size, or the image size minus _patchWidth - 1
        /// when patches are trimmed. The inner search bounds are derived from it.
        /// </summary>
        private readonly int _nnfOuterMaxWidth, _nnfOuterMaxHeight;

        /// <summary>
        /// Weights applied to each R, G and B channel of patch comparisons
        /// </summary>
        private readonly int _RWeight = 1, _GWeight = 1, _BWeight = 1;

        /// <summary>
        /// Weights for the four texture channels, applied in order to bytes 0 to 3 of each
        /// TextureFeature pixel. They add to _nWeight only when a texture image is supplied.
        /// </summary>
        private readonly int _GradXWeight = 1, _GradYWeight = 1, _NormGradXWeight = 1, _NormGradYWeight = 1;

        /// <summary>
        /// A normalizing weight computed with wR, wG and wB.
        /// Multiplied by 255*255
        /// </summary>
        private readonly long _nWeight;

        /// <summary>
        /// <value>_nWeight</value> multiplied by the patch width
        /// </summary>
        private readonly long _nWeightP1;

        /// <summary>
        /// <value>_nWeight</value> multiplied by the patch width squared
        /// </summary>
        private readonly long _nWeightP2;

        /// <summary>
        /// Bytes to skip after walking one patch row to reach the start of the next: Image stride
        /// minus 3 bytes per patch pixel, TextureFeature stride minus 4 (held in _qOccDilStride),
        /// Occlusion stride minus 1. E.g. an Image stride of 300 and a 7-pixel patch give 279.
        /// </summary>
        private readonly int _qimgStride, _qOccStride, _qOccDilStride;

        /// <summary>
        /// Bounds of the region where matched patches are searched (min inclusive, max exclusive)
        /// </summary>
        private readonly int _NNFInnerX, _NNFInnerY, _NNFInnerWidth, _NNFInnerHeight;

        /// <summary>
        /// Selects the set of distance functions that normalize the distance by the compared area
        /// </summary>
        private readonly bool _normalizeDistance = true;

        /// <summary>
        /// Bounding rectangle of the unknown pixels; empty means nothing to fill, which skips the
        /// dilation and turns _useOccludedPatch off. OnionPeelInitialization shrinks it pass by
        /// pass and restores it afterwards.
        /// </summary>
        public Int32Rect OcclusionBounds;

        /// <summary>
        /// Rather than computing it over and over for each patch comparison
        /// </summary>
        private readonly bool _trimPatch;

        /// <summary>
        /// Backing field for PartialComparison; the constructor sets it from the options before the
        /// first UpdateDistanceFunctionChoice call.
        /// </summary>
        private bool _partialComparison;

        private bool _useAllPatches = true;

        /// <summary>
        /// When true, a position whose patch avoids the dilated mask is kept as its own match with
        /// distance 0 by FindBestMatchWhenKnownNNFNearby. The constructor forces it off when the
        /// occlusion bounds are empty.
        /// </summary>
        private readonly bool _useOccludedPatch = false;

        /// <summary>
        /// Switching this swaps _GetPatchDistance between routines that drop unknown target pixels
        /// from the comparison and routines that do not. The setter reselects only on an actual
        /// change, so setting the same value twice costs nothing.
        /// </summary>
        public bool PartialComparison
        {
            get => _partialComparison;
            set
            {
                if (_partialComparison != value)
                {
                    _partialComparison = value;
                    UpdateDistanceFunctionChoice();
                }
            }
        }

        public bool UseAllPatches
        {
            get => _useAllPatches;
            set => _useAllPatches = value;
        }


        /// <summary>
        /// Delegate to the actual patch distance function
        /// </summary>
        private DistanceFunc _GetPatchDistance;

        /// <summary>
        /// Holds locations that are outside the occluded region (all the center are located in the outer region)
        /// </summary>
        List<Candidate> _maxCoordinates;

        /// <summary>
        /// Compact position kept in the cached list of match locations whose patches avoid the
        /// dilated mask.
        /// </summary>
        private struct Candidate
        {
            /// <summary>
            /// Coordinates are cast to short when stored, so positions must stay below 32768.
            /// </summary>
            public short X, Y; // short to save memory
        }

        /// <summary>
        /// The order matters: dimensions, trimming and weights are fixed first, then the mask is
        /// dilated, strides computed, the field allocated and inner bounds set.
        /// UpdateDistanceFunctionChoice runs last because it reads TextureFeature, _trimPatch and
        /// PartialComparison, all of which must already hold their final values.
        /// </summary>
        internal unsafe NNFOld2(IppImage image, IppImage occlusion, InpaintOptions options, Int32Rect bbox, IppImage texture)
        {
            _partialComparison = options.PartialComparison;
            // Match bounds stay at the full image size for good, while the field and outer bounds
            // start there and shrink below when patches are trimmed.
            _imgWidth = _matchWidth = _NNFWidth = _nnfOuterMaxWidth = image.Width;
            _imgHeight = _matchHeight = _NNFHeight = _nnfOuterMaxHeight = image.Height;
            _trimPatch = options.TrimPatch;
            _useOccludedPatch = options.UseKnownPatches;
            TextureFeature = texture;

            OcclusionBounds = bbox;
            Image = image;
            Occlusion = occlusion;

            _patchRadius = options.PatchRadius;
            _patchWidth = _patchRadius * 2 + 1;
            _patchArea = _patchWidth * _patchWidth;

            // Byte 0 of each pixel gets the red weight for RGB images and the blue weight
            // otherwise, so each weight follows its colour, not the byte position. Upscale copies
            // these already-swapped values back into the options.
            _RWeight = image.IsRGB ? options.RedWeight : options.BlueWeight;
            _GWeight = options.GreenWeight;
            _BWeight = image.IsRGB ? options.BlueWeight : options.RedWeight;

            _GradXWeight = options.GradXWeight;
            _GradYWeight = options.GradYWeight;
            _NormGradXWeight = options.NormGradXWeight;
            _NormGradYWeight = options.NormGradYWeight;

            if (TextureFeature!=null)
            {
                // _nWeight is the largest possible per-pixel distance, with every channel
                // differing by 255. With all weights 1 it is 65025 * 7 = 455175 with texture and
                // 65025 * 3 = 195075 without. It is the penalty for an unusable match pixel and
                // the threshold below which a match counts as valid.
                _nWeight = 255 * 255 * (_RWeight + _GWeight + _BWeight + _GradXWeight + _GradYWeight + _NormGradXWeight + _NormGradYWeight);
            }
            else
            {
                _nWeight = 255 * 255 * (_RWeight + _GWeight + _BWeight);
            }
            // Penalty for a whole patch row and for a whole patch; e.g. 195075 * 7 = 1365525 per
            // row for a 7-pixel patch without texture.
            _nWeightP1 = _nWeight * _patchWidth;
            _nWeightP2 = _nWeight * _patchWidth * _patchWidth;

            // Trimmed positions are patch top-left corners, so only positions whose patch fits
            // inside the image remain: a 100 x 80 image with a 7-pixel patch gives a 94 x 74
            // field.
            if (_trimPatch) _NNFWidth = _nnfOuterMaxWidth = image.Width - _patchWidth + 1;
            if (_trimPatch) _NNFHeight = _nnfOuterMaxHeight = image.Height - _patchWidth + 1;

            // Same size and format as Occlusion; filled only when the occlusion bounds are
            // non-empty.
            OcclusionDilated = new IppImage(Occlusion.Width, Occlusion.Height, Occlusion.Format, new Int32Thickness());

            if (!OcclusionBounds.IsEmpty)
            {
                if (_trimPatch)
                {
                    // The kernel is 2w - 1 wide, but only its quarter from the centre towards
                    // increasing x and y is set. With the anchor at the kernel centre, a top-left
                    // position is therefore marked when the w x w block starting there touches an
                    // unknown pixel.
                    var kernelSize = new Int32Size(2 * _patchWidth - 1, 2 * _patchWidth - 1);
                    var kernel = new byte[kernelSize.Width, kernelSize.Height];
                    for (int dy = 0; dy < _patchWidth; dy++)
                    {
                        for (int dx = 0; dx < _patchWidth; dx++)
                        {
                            kernel[_patchWidth + dx - 1, _patchWidth + dy - 1] = 1;
                        }
                    }
                    IPP.DilateBorder_8u_C1R(Occlusion, Occlusion.Stride, OcclusionDilated, OcclusionDilated.Stride, Occlusion.Bounds, kernel, kernelSize);
                }
                else
                {
                    // Centred positions: a plain w x w dilation marks every centre whose patch
                    // covers an unknown pixel.
                    IPP.MorphDilate_8u_C1R(Occlusion, Occlusion.Stride, OcclusionDilated, OcclusionDilated.Stride, OcclusionDilated.Bounds, null,
                                           new Int32Size(_patchWidth, _patchWidth));
                }
            }
            else
            {
                // With no unknown pixels there is nothing to exclude, so positions are never
                // mapped to themselves.
                _useOccludedPatch = false;
            }

            //compute stride amounts (= image stride - patch width)
            _qimgStride = Image.Stride - _patchWidth * 3;
            if (TextureFeature != null)
            {
                // Set only when a texture image exists; the routines that read it are the texture
                // ones, which the selector picks only in that case.
                _qOccDilStride = TextureFeature.Stride - _patchWidth * 4;
            }
            _qOccStride = Occlusion.Stride - _patchWidth;

            // Each entry is four 16-bit values, eight bytes, read and written through NearestMatch
            // as X, Y and a distance D.
            _NNF = new IppImage(_NNFWidth, _NNFHeight, PixelFormat.s16u_C4, new Int32Thickness());

            _NNFInnerWidth = _nnfOuterMaxWidth;
            _NNFInnerHeight = _nnfOuterMaxHeight;
            // Inner bounds are min inclusive and max exclusive, despite the Width and Height
            // names. Untrimmed centres keep a radius margin so the match patch stays inside the
            // image: 100 x 80 with r = 3 gives x in [3, 97) and y in [3, 77). If the patch is not
            // smaller than the field, the whole outer range is used.
            if (_patchWidth < _nnfOuterMaxWidth && _patchWidth < _nnfOuterMaxHeight)
            {
                _NNFInnerX = _trimPatch ? 0 : _patchRadius;
                _NNFInnerY = _trimPatch ? 0 : _patchRadius;
                _NNFInnerWidth = _trimPatch ? _nnfOuterMaxWidth : _nnfOuterMaxWidth - _patchRadius;
                _NNFInnerHeight = _trimPatch ? _nnfOuterMaxHeight : _nnfOuterMaxHeight - _patchRadius;
            }

            UpdateDistanceFunctionChoice();
        }

        /// <summary>
        /// General masked distance on centred coordinates. Target pixels outside the image, and
        /// unknown ones (always with texture, only in partial mode without), leave the average.
        /// Match pixels outside the match bounds or unknown add the full _nWeight penalty instead.
        /// The total is divided by the surviving pixel count, floored at 1.
        /// </summary>
        private unsafe int GetPatchDistance(int ax, int ay, int bx, int by, int maxDistance)
        {
            long distance = 0;
            int area = _patchArea;
            if (TextureFeature != null)
            {
                for (int dy = -_patchRadius; dy <= _patchRadius; dy++)
                {
                    var cy = ay + dy;
                    var dcy = by + dy;
                    // A target row outside the image removes a whole row from the area instead of
                    // adding a penalty.
                    if ((uint)cy >= (uint)_imgHeight)
                    {
                        area -= _patchWidth;
                        continue;
                    }
                    // A match row outside the bounds costs a full row of maximum penalty and is
                    // not read.
                    if ((uint)dcy >= (uint)_matchHeight)
                    {
                        distance += _nWeightP1;
                        continue;
                    }

                    // Row pointers start at the left edge of the patch and advance one pixel per
                    // column even when a column is skipped, keeping them aligned with dx.
                    var px = (byte*)Image[ax - _patchRadius, cy];
                    var dpx = (byte*)Image[bx - _patchRadius, dcy];

                    var pf = (byte*)TextureFeature[ax - _patchRadius, cy];
                    var dpf = (byte*)TextureFeature[bx - _patchRadius, dcy];

                    for (int dx = -_patchRadius; dx <= _patchRadius; dx++)
                    {
                        var cx = ax + dx;
                        var dcx = bx + dx;
                        if ((uint)cx >= (uint)_imgWidth)
                        {
                            area -= 1;
                        }
                        else if (IsPixelOccluded(cx, cy))
                        {
                            area -= 1;
                        }
                        else if ((uint)dcx >= (uint)_matchWidth)
                        {
                            distance += _nWeight;
                        }
                        else if (IsPixelOccluded(dcx, dcy))
                        {
                            distance += _nWeight;
                        }
                        else
                        {
                            //do the distance in 1D as an optimization, rather than 2D or 3D
                            var dR = px[0] - dpx[0];
                            distance += dR * dR * _RWeight;
                            dR = px[1] - dpx[1];
                            distance += dR * dR * _GWeight;
                            dR = px[2] - dpx[2];
                            distance += dR * dR * _BWeight;

                            dR = pf[0] - dpf[0];
                            distance += dR * dR * _GradXWeight;
                            dR = pf[1] - dpf[1];
                            distance += dR * dR * _GradYWeight;
                            dR = pf[2] - dpf[2];
                            distance += dR * dR * _NormGradXWeight;
                            dR = pf[3] - dpf[3];
                            distance += dR * dR * _NormGradYWeight;
                        }

                        //increase pointers
                        px += 3;
                        dpx += 3;
                        pf += 4;
                        dpf += 4;
                    }
                }
            }
            else
            {
                for (int dy = -_patchRadius; dy <= _patchRadius; dy++)
                {
                    var cy = ay + dy;
                    var dcy = by + dy;
                    if ((uint)cy >= (uint)_imgHeight)
                    {
                        area -= _patchWidth;
                        continue;
                    }
                    if ((uint)dcy >= (uint)_matchHeight)
                    {
                        distance += _nWeightP1;
                        continue;
                    }

                    var px = (byte*)Image[ax - _patchRadius, cy];
                    var dpx = (byte*)Image[bx - _patchRadius, dcy];

                    for (int dx = -_patchRadius; dx <= _patchRadius; dx++)
                    {
                        var cx = ax + dx;
                        var dcx = bx + dx;
                        if ((uint)cx >= (uint)_imgWidth)
                        {
                            area -= 1;
                        }
                        else if (PartialComparison && IsPixelOccluded(cx, cy))
                        {
                            area -= 1;
                        }
                        else if ((uint)dcx >= (uint)_matchWidth)
                        {
                            distance += _nWeight;
                        }
                        else if (IsPixelOccluded(dcx, dcy))
                        {
                            distance += _nWeight;
                        }
                        else
                        {
                            //do the distance in 1D as an optimization, rather than 2D or 3D
                            var dR = px[0] - dpx[0];
                            distance += dR * dR * _RWeight;
                            dR = px[1] - dpx[1];
                            distance += dR * dR * _GWeight;
                            dR = px[2] - dpx[2];
                            distance += dR * dR * _BWeight;
                        }

                        //increase pointers
                        px += 3;
                        dpx += 3;
                    }
                }
            }

            // Example: 49 pixels with 4 outside the image leave area 45, so a sum of 900000
            // returns 20000.
            return (int)(distance / Math.Max(area, 1));
        }

        public unsafe NearestMatch* GetNN(int x, int y)
        {
            // Returns a pointer straight into the field buffer; writes through it update the entry
            // in place.
            return (NearestMatch*)_NNF[x, y];
        }

        public unsafe bool IsPatchOccluded(int x, int y)
        {
            // Nonzero in the dilated mask means the patch at this position touches an unknown
            // pixel, so it is rejected as a match source.
            return *((byte*)OcclusionDilated[x, y]) != 0;
        }

        public unsafe bool IsPatchCenterOccluded(int x, int y)
        {
            // Trimmed positions are top-left corners, so the radius is added to test the pixel at
            // the patch centre.
            if (_trimPatch)
                return *((byte*)Occlusion[x + _patchRadius, y + _patchRadius]) != 0;
            return *((byte*)Occlusion[x, y]) != 0;
        }

        public unsafe bool IsPixelOccluded(int x, int y)
        {
            return *((byte*)Occlusion[x, y]) != 0;
        }

        /// <summary>
        /// Changes the patch comparison method depending on input options.
        /// </summary>
        private void UpdateDistanceFunctionChoice()
        {
            // Each combination of partial comparison, texture and trim picks exactly one routine.
            // What must agree with the field is the coordinate convention: routines that subtract
            // _patchRadius take centres (untrimmed), those indexing Image[ax, ay] directly take
            // top-left corners (trimmed). The method names do not follow the trim flag, so check
            // the body before swapping one in.
            if (_normalizeDistance)
            {
                // Partial routines drop unknown target pixels from both the sum and the area, so a
                // patch half inside the hole is judged only on its known half.
                if (PartialComparison)
                {
                    if (TextureFeature != null)
                    {
                        if (_trimPatch)
                        {
                            _GetPatchDistance = GPD_SPATIAL_SLOWEST;
                        }
                        else
                        {
                            _GetPatchDistance = GPD_SPATIAL_TRIMMED;
                        }
                    }
                    else
                    {
                        if (_trimPatch)
                        {
                            _GetPatchDistance = GPD_SPATIAL_SLOWEST_NOTEXTURE;
                        }
                        else
                        {
                            _GetPatchDistance = GPD_SPATIAL_SLOWEST_NOTEXTURE_KNOWN;
                        }
                    }
                }
                else
                {
                    if (TextureFeature != null)
                    {
                        if (_trimPatch)
                        {
                            _GetPatchDistance = GPD_FAST_TRIMMED;
                        }
                        else
                        {
                            _GetPatchDistance = GPD_SPATIAL_KNOWN;
                        }
                    }
                    else
                    {
                        if (_trimPatch)
                        {
                            _GetPatchDistance = GPD_TRIMMED;
                        }
                        else
                        {
                            _GetPatchDistance = GPD_FAST_NOTEXTURE;
                        }
                    }
                }
            }
            else if (PartialComparison)
            {
                // These partial routines still divide by the remaining area; only the non-partial
                // group below returns raw sums.
                if (TextureFeature != null)
                {
                    if (_trimPatch)
                    {
                        _GetPatchDistance = GPD_SPATIAL;
                    }
                    else
                    {
                        _GetPatchDistance = GPD_SPATIAL_CENTERED;
                    }
                }
                else
                {
                    if (_trimPatch)
                    {
                        _GetPatchDistance = GPD_SPATIAL_NOTEXTURE;
                    }
                    else
                    {
                        _GetPatchDistance = GPD_SPATIAL_NOTEXTURE_CENTERED;
                    }
                }
            }
            else
            {
                // These return the raw weighted sum, so their values grow with patch size and are
                // not on the same per-pixel scale as the _nWeight validity threshold.
                if (TextureFeature != null)
                {
                    if (_trimPatch)
                    {
                        _GetPatchDistance = GPD_FAST_TRIMMED_SUM;
                    }
                    else
                    {
                        _GetPatchDistance = GPD_FAST;
                    }
                }
                else
                {
                    if (_trimPatch)
                    {
                        _GetPatchDistance = GPD_FAST_NOTEXTURE_TRIMMED;
                    }
                    else
                    {
                        _GetPatchDistance = GPD_SPATIAL_NAIVE;
                    }
                }
            }
        }

        // RGB Simple, no partial comparison, unnormalized sum
        private unsafe int GPD_SPATIAL_NAIVE(int ax, int ay, int bx, int by, int maxDistance)
        {
            int distance = 0;

            // Shift centres to top-left corners. Only the target coordinates are bounds-checked
            // below; match pixels are read without checks.
            ax -= _patchRadius;
            ay -= _patchRadius;
            bx -= _patchRadius;
            by -= _patchRadius;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                // In this routine a target row above or below the image costs a full row penalty
                // rather than leaving the sum.
                if ((uint)ay >= (uint)_imgHeight)
                {
                    // Skipping a row advances by the patch row, and the stride adjustment at the
                    // end of the loop completes one full image row.
                    px += _patchWidth * 3;
                    dpx += _patchWidth*3;
                    distance += (int)_nWeightP1;
                }
                else
                {
                    int cx = ax;
                    for (int dx = 0; dx < _patchWidth; dx++)
                    {
                        if ((uint)cx >= (uint)_imgWidth)
                        {
                            distance += (int)_nWeight;
                        }
                        else
                        {
                            var dR = *px - *dpx;
                            distance += dR * dR * _RWeight;
                            dR = *(px + 1) - *(dpx + 1);
                            distance += dR * dR * _GWeight;
                            dR = *(px + 2) - *(dpx + 2);
                            distance += dR * dR * _BWeight;
                        }

                        cx += 1;
                        px += 3;
                        dpx += 3;
                    }
                }

                ay += 1;

                //adjust pointers before starting a new line
                px += _qimgStride;
                dpx += _qimgStride;
            }
            // Example with a 7-pixel patch and unit weights: one row off the image adds 1365525 on
            // top of whatever the other 42 pixels contribute.
            return distance;
        }

        // RGB with Edgeness, no partial comparison, unnormalized sum
        private unsafe int GPD_FAST(int ax, int ay, int bx, int by, int maxDistance)
        {
            int distance = 0;

            ax -= _patchRadius;
            ay -= _patchRadius;
            bx -= _patchRadius;
            by -= _patchRadius;

            // Colour and texture pointers advance in lockstep, 3 and 4 bytes per pixel, and each
            // uses its own row skip.
            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var pf = (byte*)TextureFeature[ax, ay];
            var dpf = (byte*)TextureFeature[bx, by];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                if ((uint)ay >= (uint)_imgHeight)
                {
                    px += _patchWidth * 3;
                    dpx += _patchWidth * 3;
                    pf += _patchWidth * 4;
                    dpf += _patchWidth * 4;

                    distance += (int)_nWeightP1;
                }
                else
                {
                    int cx = ax;
                    for (int dx = 0; dx < _patchWidth; dx++)
                    {
                        if ((uint)cx >= (uint)_imgWidth)
                        {
                            distance += (int)_nWeight;
                        }
                        else
                        {
                            var dR = *px - *dpx;
                            distance += dR * dR * _RWeight;
                            dR = *(px + 1) - *(dpx + 1);
                            distance += dR * dR * _GWeight;
                            dR = *(px + 2) - *(dpx + 2);
                            distance += dR * dR * _BWeight;

                            dR = *pf - *dpf;
                            distance += dR * dR * _GradXWeight;
                            dR = *(pf + 1) - *(dpf + 1);
                            distance += dR * dR * _GradYWeight;
                            dR = *(pf + 2) - *(dpf + 2);
                            distance += dR * dR * _NormGradXWeight;
                            dR = *(pf + 3) - *(dpf + 3);
                            distance += dR * dR * _NormGradYWeight;
                        }

                        cx += 1;
                        px += 3;
                        dpx += 3;
                        pf += 4;
                        dpf += 4;
                    }
                }

                ay += 1;

                //adjust pointers before starting a new line
                px += _qimgStride;
                dpx += _qimgStride;
                pf += _qOccDilStride;
                dpf += _qOccDilStride;
            }
            return distance;
        }

        // RGB Simple Trimmed, no partial comparison, normalized by patch area
        private unsafe int GPD_TRIMMED(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Top-left coordinates from a trimmed field: the patch lies inside the image, so there
            // are no bounds checks and the divisor is the full patch area.
            long distance = 0;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                for (int dx = 0; dx < _patchWidth; dx++)
                {
                    var dR = *px - *dpx;
                    distance += dR * dR * _RWeight;
                    dR = *(px + 1) - *(dpx + 1);
                    distance += dR * dR * _GWeight;
                    dR = *(px + 2) - *(dpx + 2);
                    distance += dR * dR * _BWeight;

                    px += 3;
                    dpx += 3;
                }

                //adjust pointers before starting a new line
                px += _qimgStride;
                dpx += _qimgStride;
            }
            // E.g. a sum of 98000 over a 7 x 7 patch returns 2000.
            return (int)(distance / _patchArea);
        }

        // RGB with Edgeness Trimmed, no partial comparison, normalized by patch area
        private unsafe int GPD_FAST_TRIMMED(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Same walk as GPD_TRIMMED with the four texture channels added to each pixel's sum.
            long distance = 0;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var pf = (byte*)TextureFeature[ax, ay];
            var dpf = (byte*)TextureFeature[bx, by];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                for (int dx = 0; dx < _patchWidth; dx++)
                {
                    var dR = *px - *dpx;
                    distance += dR * dR * _RWeight;
                    dR = *(px + 1) - *(dpx + 1);
                    distance += dR * dR * _GWeight;
                    dR = *(px + 2) - *(dpx + 2);
                    distance += dR * dR * _BWeight;

                    dR = *pf - *dpf;
                    distance += dR * dR * _GradXWeight;
                    dR = *(pf + 1) - *(dpf + 1);
                    distance += dR * dR * _GradYWeight;
                    dR = *(pf + 2) - *(dpf + 2);
                    distance += dR * dR * _NormGradXWeight;
                    dR = *(pf + 3) - *(dpf + 3);
                    distance += dR * dR * _NormGradYWeight;

                    px += 3;
                    dpx += 3;
                    pf += 4;
                    dpf += 4;
                }

                //adjust pointers before starting a new line
                px += _qimgStride;
                dpx += _qimgStride;
                pf += _qOccDilStride;
                dpf += _qOccDilStride;
            }
            return (int)(distance / _patchArea);
        }

        // RGB with Edgeness Trimmed, no partial comparison, unnormalized sum
        private unsafe int GPD_FAST_TRIMMED_SUM(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Same walk as GPD_FAST_TRIMMED but the raw sum is kept in an int and returned
            // undivided.
            int distance = 0;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var pf = (byte*)TextureFeature[ax, ay];
            var dpf = (byte*)TextureFeature[bx, by];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                for (int dx = 0; dx < _patchWidth; dx++)
                {
                    var dR = *px - *dpx;
                    distance += dR * dR * _RWeight;
                    dR = *(px + 1) - *(dpx + 1);
                    distance += dR * dR * _GWeight;
                    dR = *(px + 2) - *(dpx + 2);
                    distance += dR * dR * _BWeight;

                    dR = *pf - *dpf;
                    distance += dR * dR * _GradXWeight;
                    dR = *(pf + 1) - *(dpf + 1);
                    distance += dR * dR * _GradYWeight;
                    dR = *(pf + 2) - *(dpf + 2);
                    distance += dR * dR * _NormGradXWeight;
                    dR = *(pf + 3) - *(dpf + 3);
                    distance += dR * dR * _NormGradYWeight;

                    px += 3;
                    dpx += 3;
                    pf += 4;
                    dpf += 4;
                }

                //adjust pointers before starting a new line
                px += _qimgStride;
                dpx += _qimgStride;
                pf += _qOccDilStride;
                dpf += _qOccDilStride;
            }
            return distance;
        }

        // RGB Simple, no partial comparison, no texture, normalized by the compared area
        private unsafe int GPD_FAST_NOTEXTURE(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Centred comparison where target pixels outside the image leave both the sum and the
            // area instead of being penalized.
            long distance = 0;
            int area = _patchArea;

            ax -= _patchRadius;
            ay -= _patchRadius;
            bx -= _patchRadius;
            by -= _patchRadius;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                if ((uint)ay >= (uint)_imgHeight)
                {
                    px += _patchWidth * 3;
                    dpx += _patchWidth * 3;

                    area -= _patchWidth;
                }
                else
                {
                    int cx = ax;
                    for (int dx = 0; dx < _patchWidth; dx++)
                    {
                        if ((uint)cx >= (uint)_imgWidth)
                        {
                            area -= 1;
                        }
                        else
                        {
                            //do the distance in 1D as an optimization, rather than 2D or 3D
                            var dR = *px - *dpx;
                            distance += dR * dR * _RWeight;
                            dR = *(px + 1) - *(dpx + 1);
                            distance += dR * dR * _GWeight;
                            dR = *(px + 2) - *(dpx + 2);
                            distance += dR * dR * _BWeight;
                        }

                        cx += 1;
                        px += 3;
                        dpx += 3;
                    }
                }

                ay += 1;

                //adjust pointers before starting a new line
                px += _qimgStride;
                dpx += _qimgStride;
            }
            // The divisor has no floor of 1; a centre inside the image always counts itself, which
            // keeps area positive.
            return (int)(distance / area);
        }

        // RGB Simple Trimmed, no partial comparison, no texture, unnormalized sum
        private unsafe int GPD_FAST_NOTEXTURE_TRIMMED(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Raw colour sum on top-left coordinates with no bounds checks.
            int distance = 0;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                for (int dx = 0; dx < _patchWidth; dx++)
                {
                    //do the distance in 1D as an optimization, rather than 2D or 3D
                    var dR = *px - *dpx;
                    distance += dR * dR * _RWeight;
                    dR = *(px + 1) - *(dpx + 1);
                    distance += dR * dR * _GWeight;
                    dR = *(px + 2) - *(dpx + 2);
                    distance += dR * dR * _BWeight;

                    px += 3;
                    dpx += 3;
                }

                //adjust pointers before starting a new line
                px += _qimgStride;
                dpx += _qimgStride;
            }
            return distance;
        }

        // RGB with Edgeness Trimmed, partial comparison (occluded pixels are skipped)
        private unsafe int GPD_SPATIAL(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Top-left coordinates. po walks Occlusion together with the target patch, and each
            // nonzero byte drops that pixel from the average. Match pixels are not tested here;
            // callers screen candidates with IsPatchOccluded before calling.
            long distance = 0;
            int area = _patchArea;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var pf = (byte*)TextureFeature[ax, ay];
            var dpf = (byte*)TextureFeature[bx, by];
            var po = (byte*)Occlusion[ax, ay];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                int cx = ax;
                for (int dx = 0; dx < _patchWidth; dx++)
                {
                    if (*po != 0)
                    {
                        area -= 1;
                    }
                    else
                    {
                        var dR = *px - *dpx;
                        distance += dR * dR * _RWeight;
                        dR = *(px + 1) - *(dpx + 1);
                        distance += dR * dR * _GWeight;
                        dR = *(px + 2) - *(dpx + 2);
                        distance += dR * dR * _BWeight;

                        dR = *pf - *dpf;
                        distance += dR * dR * _GradXWeight;
                        dR = *(pf + 1) - *(dpf + 1);
                        distance += dR * dR * _GradYWeight;
                        dR = *(pf + 2) - *(dpf + 2);
                        distance += dR * dR * _NormGradXWeight;
                        dR = *(pf + 3) - *(dpf + 3);
                        distance += dR * dR * _NormGradYWeight;
                    }

                    cx += 1;
                    px += 3;
                    dpx += 3;
                    pf += 4;
                    dpf += 4;
                    po += 1;
                }

                ay += 1;

                px += _qimgStride;
                dpx += _qimgStride;
                pf += _qOccDilStride;
                dpf += _qOccDilStride;
                po += _qOccStride;
            }
            // The floor of 1 covers a patch that is entirely unknown: area 0 returns 0 instead of
            // dividing by zero.
            return (int)(distance / Math.Max(area, 1));
        }

        // RGB with Edgeness, partial comparison (occluded and out of image pixels are skipped)
        private unsafe int GPD_SPATIAL_CENTERED(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Centred version: rows outside the image and pixels that are unknown or outside the
            // image all leave the area.
            long distance = 0;
            int area = _patchArea;

            ax -= _patchRadius;
            ay -= _patchRadius;
            bx -= _patchRadius;
            by -= _patchRadius;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var pf = (byte*)TextureFeature[ax, ay];
            var dpf = (byte*)TextureFeature[bx, by];
            // The mask pointer also advances on skipped rows and columns, so all five pointers
            // stay on the same pixel.
            var po = (byte*)Occlusion[ax, ay];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                if ((uint)ay >= (uint)_imgHeight)
                {
                    px += _patchWidth * 3;
                    dpx += _patchWidth * 3;
                    pf += _patchWidth * 4;
                    dpf += _patchWidth * 4;
                    po += _patchWidth;

                    area -= _patchWidth;
                }
                else
                {
                    int cx = ax;
                    for (int dx = 0; dx < _patchWidth; dx++)
                    {
                        if ((*po != 0) || ((uint)cx >= (uint)_imgWidth))
                        {
                            area -= 1;
                        }
                        else
                        {
                            var dR = *px - *dpx;
                            distance += dR * dR * _RWeight;
                            dR = *(px + 1) - *(dpx + 1);
                            distance += dR * dR * _GWeight;
                            dR = *(px + 2) - *(dpx + 2);
                            distance += dR * dR * _BWeight;

                            dR = *pf - *dpf;
                            distance += dR * dR * _GradXWeight;
                            dR = *(pf + 1) - *(dpf + 1);
                            distance += dR * dR * _GradYWeight;
                            dR = *(pf + 2) - *(dpf + 2);
                            distance += dR * dR * _NormGradXWeight;
                            dR = *(pf + 3) - *(dpf + 3);
                            distance += dR * dR * _NormGradYWeight;
                        }

                        cx += 1;
                        px += 3;
                        dpx += 3;
                        pf += 4;
                        dpf += 4;
                        po += 1;
                    }
                }

                ay += 1;

                px += _qimgStride;
                dpx += _qimgStride;
                pf += _qOccDilStride;
                dpf += _qOccDilStride;
                po += _qOccStride;
            }
            return (int)(distance / Math.Max(area, 1));
        }

        // RGB with Edgeness, partial comparison (occluded and out of image pixels are skipped)
        private unsafe int GPD_SPATIAL_TRIMMED(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Works on centred coordinates like GPD_SPATIAL_CENTERED and gives the same result;
            // the column test is made before the mask byte is read.
            long distance = 0;
            int area = _patchArea;

            ax -= _patchRadius;
            ay -= _patchRadius;
            bx -= _patchRadius;
            by -= _patchRadius;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var pf = (byte*)TextureFeature[ax, ay];
            var dpf = (byte*)TextureFeature[bx, by];
            var po = (byte*)Occlusion[ax, ay];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                if ((uint)ay >= (uint)_imgHeight)
                {
                    px += _patchWidth * 3;
                    dpx += _patchWidth * 3;
                    pf += _patchWidth * 4;
                    dpf += _patchWidth * 4;
                    po += _patchWidth;

                    area -= _patchWidth;
                }
                else
                {
                    int cx = ax;
                    for (int dx = 0; dx < _patchWidth; dx++)
                    {
                        if (((uint)cx >= (uint)_imgWidth) || (*po != 0))
                        {
                            area -= 1;
                        }
                        else
                        {
                            var dR = *px - *dpx;
                            distance += dR * dR * _RWeight;
                            dR = *(px + 1) - *(dpx + 1);
                            distance += dR * dR * _GWeight;
                            dR = *(px + 2) - *(dpx + 2);
                            distance += dR * dR * _BWeight;

                            dR = *pf - *dpf;
                            distance += dR * dR * _GradXWeight;
                            dR = *(pf + 1) - *(dpf + 1);
                            distance += dR * dR * _GradYWeight;
                            dR = *(pf + 2) - *(dpf + 2);
                            distance += dR * dR * _NormGradXWeight;
                            dR = *(pf + 3) - *(dpf + 3);
                            distance += dR * dR * _NormGradYWeight;
                        }

                        cx += 1;
                        px += 3;
                        dpx += 3;
                        pf += 4;
                        dpf += 4;
                        po += 1;
                    }
                }

                ay += 1;

                px += _qimgStride;
                dpx += _qimgStride;
                pf += _qOccDilStride;
                dpf += _qOccDilStride;
                po += _qOccStride;
            }
            return (int)(distance / Math.Max(area, 1));
        }

        // RGB with Edgeness, no partial comparison, normalized by the compared area
        private unsafe int GPD_SPATIAL_KNOWN(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Centred comparison with texture that ignores the mask: only pixels outside the image
            // leave the area. ay keeps the centre value, so each row test subtracts the radius
            // again.
            long distance = 0;
            int area = _patchArea;

            var px = (byte*)Image[ax - _patchRadius, ay - _patchRadius];
            var dpx = (byte*)Image[bx - _patchRadius, by - _patchRadius];
            var pf = (byte*)TextureFeature[ax - _patchRadius, ay - _patchRadius];
            var dpf = (byte*)TextureFeature[bx - _patchRadius, by - _patchRadius];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                if ((uint)(ay - _patchRadius) >= (uint)_imgHeight)
                {
                    px += _patchWidth * 3;
                    dpx += _patchWidth * 3;
                    pf += _patchWidth * 4;
                    dpf += _patchWidth * 4;
                    area -= _patchWidth;
                }
                else
                {
                    int cx = ax - _patchRadius;
                    for (int dx = 0; dx < _patchWidth; dx++)
                    {
                        if ((uint)cx >= (uint)_imgWidth)
                        {
                            area -= 1;
                        }
                        else
                        {
                            var dR = *px - *dpx;
                            distance += dR * dR * _RWeight;
                            dR = *(px + 1) - *(dpx + 1);
                            distance += dR * dR * _GWeight;
                            dR = *(px + 2) - *(dpx + 2);
                            distance += dR * dR * _BWeight;

                            dR = *pf - *dpf;
                            distance += dR * dR * _GradXWeight;
                            dR = *(pf + 1) - *(dpf + 1);
                            distance += dR * dR * _GradYWeight;
                            dR = *(pf + 2) - *(dpf + 2);
                            distance += dR * dR * _NormGradXWeight;
                            dR = *(pf + 3) - *(dpf + 3);
                            distance += dR * dR * _NormGradYWeight;
                        }

                        cx++;
                        px += 3;
                        dpx += 3;
                        pf += 4;
                        dpf += 4;
                    }
                }

                ay += 1;

                px += _qimgStride;
                dpx += _qimgStride;
                pf += _qOccDilStride;
                dpf += _qOccDilStride;
            }

            // No floor on the divisor; a centre inside the image counts itself, keeping area at
            // least 1.
            return (int)(distance / area);
        }

        // RGB with Edgeness Trimmed, partial comparison (occluded pixels are skipped)
        private unsafe int GPD_SPATIAL_SLOWEST(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Computes the same masked, area-normalized sum as GPD_SPATIAL on top-left
            // coordinates.
            long distance = 0;
            int area = _patchArea;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var pf = (byte*)TextureFeature[ax, ay];
            var dpf = (byte*)TextureFeature[bx, by];
            var po = (byte*)Occlusion[ax, ay];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                int cx = ax;
                for (int dx = 0; dx < _patchWidth; dx++)
                {
                    if (*po != 0)
                    {
                        area -= 1;
                    }
                    else
                    {
                        var dR = *px - *dpx;
                        distance += dR * dR * _RWeight;
                        dR = *(px + 1) - *(dpx + 1);
                        distance += dR * dR * _GWeight;
                        dR = *(px + 2) - *(dpx + 2);
                        distance += dR * dR * _BWeight;

                        dR = *pf - *dpf;
                        distance += dR * dR * _GradXWeight;
                        dR = *(pf + 1) - *(dpf + 1);
                        distance += dR * dR * _GradYWeight;
                        dR = *(pf + 2) - *(dpf + 2);
                        distance += dR * dR * _NormGradXWeight;
                        dR = *(pf + 3) - *(dpf + 3);
                        distance += dR * dR * _NormGradYWeight;
                    }

                    cx += 1;
                    px += 3;
                    dpx += 3;
                    pf += 4;
                    dpf += 4;
                    po += 1;
                }

                ay += 1;

                px += _qimgStride;
                dpx += _qimgStride;
                pf += _qOccDilStride;
                dpf += _qOccDilStride;
                po += _qOccStride;
            }
            return (int)(distance / Math.Max(area, 1));
        }

        // RGB Simple Trimmed, partial comparison (occluded pixels are skipped)
        private unsafe int GPD_SPATIAL_NOTEXTURE(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Colour-only counterpart of GPD_SPATIAL: unknown target pixels leave the average.
            long distance = 0;
            int area = _patchArea;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var po = (byte*)Occlusion[ax, ay];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                int cx = ax;
                for (int dx = 0; dx < _patchWidth; dx++)
                {
                    if (*po != 0)
                    {
                        area -= 1;
                    }
                    else
                    {
                        var dR = *px - *dpx;
                        distance += dR * dR * _RWeight;
                        dR = *(px + 1) - *(dpx + 1);
                        distance += dR * dR * _GWeight;
                        dR = *(px + 2) - *(dpx + 2);
                        distance += dR * dR * _BWeight;
                    }

                    cx += 1;
                    px += 3;
                    dpx += 3;
                    po += 1;
                }

                ay += 1;

                px += _qimgStride;
                dpx += _qimgStride;
                po += _qOccStride;
            }
            return (int)(distance / Math.Max(area, 1));
        }

        // RGB Simple Trimmed, partial comparison (occluded pixels are skipped)
        private unsafe int GPD_SPATIAL_SLOWEST_NOTEXTURE(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Same computation as GPD_SPATIAL_NOTEXTURE.
            long distance = 0;
            int area = _patchArea;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var po = (byte*)Occlusion[ax, ay];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                int cx = ax;
                for (int dx = 0; dx < _patchWidth; dx++)
                {
                    if (*po != 0)
                    {
                        area -= 1;
                    }
                    else
                    {
                        var dR = *px - *dpx;
                        distance += dR * dR * _RWeight;
                        dR = *(px + 1) - *(dpx + 1);
                        distance += dR * dR * _GWeight;
                        dR = *(px + 2) - *(dpx + 2);
                        distance += dR * dR * _BWeight;

                    }

                    cx += 1;
                    px += 3;
                    dpx += 3;
                    po += 1;
                }

                ay += 1;

                px += _qimgStride;
                dpx += _qimgStride;
                po += _qOccStride;
            }
            return (int)(distance / Math.Max(area, 1));
        }

        // RGB Simple, partial comparison (occluded and out of image pixels are skipped)
        private unsafe int GPD_SPATIAL_NOTEXTURE_CENTERED(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Colour-only counterpart of GPD_SPATIAL_CENTERED.
            long distance = 0;
            int area = _patchArea;

            ax -= _patchRadius;
            ay -= _patchRadius;
            bx -= _patchRadius;
            by -= _patchRadius;

            var px = (byte*)Image[ax, ay];
            var dpx = (byte*)Image[bx, by];
            var po = (byte*)Occlusion[ax, ay];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                if ((uint)ay >= (uint)_imgHeight)
                {
                    px += _patchWidth * 3;
                    dpx += _patchWidth * 3;
                    po += _patchWidth;
                    area -= _patchWidth;
                }
                else
                {
                    int cx = ax;
                    for (int dx = 0; dx < _patchWidth; dx++)
                    {
                        if (*po != 0 || (uint)cx >= (uint)_imgWidth)
                        {
                            area -= 1;
                        }
                        else
                        {
                            var dR = *px - *dpx;
                            distance += dR * dR * _RWeight;
                            dR = *(px + 1) - *(dpx + 1);
                            distance += dR * dR * _GWeight;
                            dR = *(px + 2) - *(dpx + 2);
                            distance += dR * dR * _BWeight;
                        }

                        cx += 1;
                        px += 3;
                        dpx += 3;
                        po += 1;
                    }
                }

                ay += 1;

                px += _qimgStride;
                dpx += _qimgStride;
                po += _qOccStride;
            }
            return (int)(distance / Math.Max(area, 1));
        }

        // RGB Simple, partial comparison (occluded and out of image pixels are skipped)
        private unsafe int GPD_SPATIAL_SLOWEST_NOTEXTURE_KNOWN(int ax, int ay, int bx, int by, int maxDistance)
        {
            // Centred colour-only partial comparison; like GPD_SPATIAL_KNOWN it keeps ay at the
            // centre and tests ay minus the radius on each row.
            long distance = 0;
            int area = _patchArea;

            var px = (byte*)Image[ax - _patchRadius, ay - _patchRadius];
            var dpx = (byte*)Image[bx - _patchRadius, by - _patchRadius];
            var po = (byte*)Occlusion[ax - _patchRadius, ay - _patchRadius];

            for (int dy = 0; dy < _patchWidth; dy++)
            {
                if ((uint)(ay - _patchRadius) >= (uint)_imgHeight)
                {
                    px += _patchWidth * 3;
                    dpx += _patchWidth * 3;
                    po += _patchWidth;
                    area -= _patchWidth;
                }
                else
                {
                    int cx = ax - _patchRadius;
                    for (int dx = 0; dx < _patchWidth; dx++)
                    {
                        if (*po != 0 || (uint)cx >= (uint)_imgWidth)
                        {
                            area -= 1;
                        }
                        else
                        {
                            var dR = *px - *dpx;
                            distance += dR * dR * _RWeight;
                            dR = *(px + 1) - *(dpx + 1);
                            distance += dR * dR * _GWeight;
                            dR = *(px + 2) - *(dpx + 2);
                            distance += dR * dR * _BWeight;

                        }

                        cx += 1;
                        px += 3;
                        dpx += 3;
                        po += 1;
                    }
                }

                ay += 1;

                px += _qimgStride;
                dpx += _qimgStride;
                po += _qOccStride;
            }
            return (int)(distance / Math.Max(area, 1));
        }

        //Compute the upsampled NNF given a coarser level NNF
        public NNFOld2 Upscale(IppImage nextLevelImage, IppImage nextLevelOcclusion, Int32Rect nextLevelOcclusionBounds, IppImage nextLevelTextureFeature = null)
        {
            // Weights, radius, trim and known-patch settings carry over to the finer level;
            // partial comparison is not copied into the options.
            var opts = new InpaintOptions
            {
                RedWeight = _RWeight,
                GreenWeight = _GWeight,
                BlueWeight = _BWeight,
                GradXWeight = _GradXWeight,
                GradYWeight = _GradYWeight,
                NormGradXWeight = _NormGradXWeight,
                NormGradYWeight = _NormGradYWeight,
                PatchRadius = _patchRadius,
                TrimPatch = _trimPatch,
                UseKnownPatches = _useOccludedPatch
            };

            // The coarse field is resized into the new one without validation, because the image
            // it would be checked against is rebuilt first.
            var nextLevelNNF = new NNFOld2(nextLevelImage, nextLevelOcclusion, opts, nextLevelOcclusionBounds, nextLevelTextureFeature);
            nextLevelNNF.InitializeFromCoarserLevel(this, false);

            // Seed image: a copy of the finer image whose masked pixels inside the occlusion
            // bounds are overwritten by a bicubic resize of this level's Image, copied only where
            // the mask is set. The reconstruction then starts from coarse content instead of
            // unknown pixels.
            var initialNextLevelImage = nextLevelImage.Clone();
            using (var temp = new IppImage(nextLevelOcclusionBounds.Width, nextLevelOcclusionBounds.Height, nextLevelImage.Format, new Int32Thickness(),
                                          nextLevelImage.IsRGB))
            {
                IPP.Resize(Image, temp, initialNextLevelImage.Size, temp.Stride, nextLevelOcclusionBounds, IppiInterpolationType.iCubic,
                           1.0f / 3.0f, 1.0f / 3.0f);
                IPP.Copy_8u_C3MR(temp, temp.Stride, initialNextLevelImage[nextLevelOcclusionBounds.X, nextLevelOcclusionBounds.Y],
                                 initialNextLevelImage.Stride, temp.Bounds, nextLevelOcclusion[nextLevelOcclusionBounds.X, nextLevelOcclusionBounds.Y],
                                 nextLevelOcclusion.Stride);
            }

            // This reads nextLevelNNF._NNF, so the resize into it must come first. The return
            // value is not kept; initialNextLevelImage, passed first, is what becomes the new
            // Image.
            InpaintHelper.ReconstructWeightedMean(initialNextLevelImage, nextLevelNNF._NNF, nextLevelImage, nextLevelOcclusion,
                                          nextLevelOcclusionBounds, _patchRadius, false, _trimPatch);

            // Validate runs only after Image is swapped, so it works against the reconstructed
            // pixels.
            nextLevelNNF.Image = initialNextLevelImage;
            nextLevelNNF.Validate();

            return nextLevelNNF;
        }

        public IppImage ReconstructMean(IppImage source = null, IppImage sourceMask = null, Int32Rect bbox = default(Int32Rect), bool upscaled = false)
        {
            // With upscaled true, source, sourceMask and bbox describe a finer image: the field is
            // cropped to that image's size, the masked area is seeded with a bicubic resize of
            // Image, and the helper runs with partial comparison off. Otherwise this level's own
            // image, mask, bounds and PartialComparison are used.
            if (upscaled)
            {
                var smallNNFSize = source.Size;
                // Trimmed fields are w - 1 smaller than their image, e.g. a 200 x 160 source with
                // a 7-pixel patch crops to 194 x 154.
                if (_trimPatch)
                {
                    smallNNFSize.Width -= _patchWidth - 1;
                    smallNNFSize.Height -= _patchWidth - 1;
                }

                // The cropped field lives only for the helper call and is disposed when it
                // returns.
                using (var smallNNF = CropNNF(_NNF, smallNNFSize))
                {
                    var initialImage = source.Clone();
                    using (var temp = new IppImage(bbox.Width, bbox.Height, source.Format, new Int32Thickness(),
                                                  source.IsRGB))
                    {
                        IPP.Resize(Image, temp, initialImage.Size, temp.Stride, bbox, IppiInterpolationType.iCubic,
                                   1.0f / 3.0f, 1.0f / 3.0f);
                        IPP.Copy_8u_C3MR(temp, temp.Stride, initialImage[bbox.X, bbox.Y], initialImage.Stride, temp.Bounds, sourceMask[bbox.X, bbox.Y],
                                         sourceMask.Stride);
                    }

                    return InpaintHelper.ReconstructMean(initialImage, smallNNF, source, sourceMask, bbox, _patchRadius, false, _trimPatch);
                }
            }

            return InpaintHelper.ReconstructMean(Image.Clone(), _NNF, Image, Occlusion, OcclusionBounds, _patchRadius, PartialComparison, _trimPatch);
        }

        public IppImage ReconstructWeightedMean(IppImage source = null, IppImage sourceMask = null, Int32Rect bbox = default(Int32Rect), bool upscaled = false)
        {
            // Same two modes as ReconstructMean, with the weighted-mean helper.
            if (upscaled)
            {
                var smallNNFSize = source.Size;
                if (_trimPatch)
                {
                    smallNNFSize.Width -= _patchWidth - 1;
                    smallNNFSize.Height -= _patchWidth - 1;
                }

                using (var smallNNF = CropNNF(_NNF, smallNNFSize))
                {
                    var initialImage = source.Clone();
                    using (var temp = new IppImage(bbox.Width, bbox.Height, source.Format, new Int32Thickness(),
                                                   source.IsRGB))
                    {
                        IPP.Resize(Image, temp, initialImage.Size, temp.Stride, bbox, IppiInterpolationType.iCubic,
                                   1.0f / 3.0f, 1.0f / 3.0f);
                        IPP.Copy_8u_C3MR(temp, temp.Stride, initialImage[bbox.X, bbox.Y], initialImage.Stride, temp.Bounds, sourceMask[bbox.X, bbox.Y],
                                         sourceMask.Stride);
                    }

                    return InpaintHelper.ReconstructWeightedMean(initialImage, smallNNF, source, sourceMask, bbox, _patchRadius, false, _trimPatch);
                }
            }

            return InpaintHelper.ReconstructWeightedMean(Image.Clone(), _NNF, Image, Occlusion, OcclusionBounds, _patchRadius, PartialComparison, _trimPatch);
        }

        public IppImage ReconstructMeanShift(IppImage source = null, IppImage sourceMask = null, Int32Rect bbox = default(Int32Rect), bool upscaled = false)
        {
            // Same two modes as ReconstructMean, with the mean-shift helper.
            if (upscaled)
            {
                var smallNNFSize = source.Size;
                if (_trimPatch)
                {
                    smallNNFSize.Width -= _patchWidth - 1;
                    smallNNFSize.Height -= _patchWidth - 1;
                }

                using (var smallNNF = CropNNF(_NNF, smallNNFSize))
                {
                    var initialImage = source.Clone();
                    using (var temp = new IppImage(bbox.Width, bbox.Height, source.Format, new Int32Thickness(),
                                                   source.IsRGB))
                    {
                        IPP.Resize(Image, temp, initialImage.Size, temp.Stride, bbox, IppiInterpolationType.iCubic,
                                   1.0f / 3.0f, 1.0f / 3.0f);
                        IPP.Copy_8u_C3MR(temp, temp.Stride, initialImage[bbox.X, bbox.Y], initialImage.Stride, temp.Bounds, sourceMask[bbox.X, bbox.Y],
                                         sourceMask.Stride);
                    }
                    return InpaintHelper.ReconstructMeanShift(initialImage, smallNNF, source, sourceMask, bbox, _patchRadius, false, _trimPatch);
                }
            }

            return InpaintHelper.ReconstructMeanShift(Image.Clone(), _NNF, Image, Occlusion, OcclusionBounds, _patchRadius, PartialComparison, _trimPatch);
        }

        /// <summary>
        /// Reconstruction based on selecting the patch instead of the pixels.. so it's effectively a stencil paste
        /// no Occlusion is used at all then since it's a copy of the patch that helped the most.
        /// 
        /// This won't be as good in the presence of smooth transition, like a wall going left to right and the algo
        /// reconstructs a wall going right to left, it will create a seam, while ReconstructMean will smooth it out.
        /// 
        /// ReconstructMean though will likely introduce artifacts with high frequency textures.
        /// </summary>
        /// <returns></returns>
        public IppImage ReconstructBest(IppImage source = null, IppImage sourceMask = null, Int32Rect bbox = default(Int32Rect), bool upscaled = false)
        {
            // Same two modes as ReconstructMean, with the best-patch helper.
            if (upscaled)
            {
                var smallNNFSize = source.Size;
                if (_trimPatch)
                {
                    smallNNFSize.Width -= _patchWidth - 1;
                    smallNNFSize.Height -= _patchWidth - 1;
                }

                using (var smallNNF = CropNNF(_NNF, smallNNFSize))
                {
                    var initialImage = source.Clone();
                    using (var temp = new IppImage(bbox.Width, bbox.Height, source.Format, new Int32Thickness(),
                                                   source.IsRGB))
                    {
                        IPP.Resize(Image, temp, initialImage.Size, temp.Stride, bbox, IppiInterpolationType.iCubic,
                                   1.0f / 3.0f, 1.0f / 3.0f);
                        IPP.Copy_8u_C3MR(temp, temp.Stride, initialImage[bbox.X, bbox.Y], initialImage.Stride, temp.Bounds, sourceMask[bbox.X, bbox.Y],
                                         sourceMask.Stride);
                    }

                    return InpaintHelper.ReconstructBestPatch(initialImage, smallNNF, source, sourceMask, bbox, _patchRadius, false, _trimPatch);
                }
            }

            return InpaintHelper.ReconstructBestPatch(Image.Clone(), _NNF, Image, Occlusion, OcclusionBounds, _patchRadius, PartialComparison, _trimPatch);
        }


        public IppImage ReconstructHisto(IppImage source = null, IppImage sourceMask = null, Int32Rect bbox = default(Int32Rect), bool upscaled = false)
        {
            // Same two modes as ReconstructMean; _nWeight is also passed to the histogram helper.
            if (upscaled)
            {
                var smallNNFSize = source.Size;
                if (_trimPatch)
                {
                    smallNNFSize.Width -= _patchWidth - 1;
                    smallNNFSize.Height -= _patchWidth - 1;
                }

                using (var smallNNF = CropNNF(_NNF, smallNNFSize))
                {
                    var initialImage = source.Clone();
                    using (var temp = new IppImage(bbox.Width, bbox.Height, source.Format, new Int32Thickness(),
                                                   source.IsRGB))
                    {
                        IPP.Resize(Image, temp, initialImage.Size, temp.Stride, bbox, IppiInterpolationType.iCubic,
                                   1.0f / 3.0f, 1.0f / 3.0f);
                        IPP.Copy_8u_C3MR(temp, temp.Stride, initialImage[bbox.X, bbox.Y], initialImage.Stride, temp.Bounds, sourceMask[bbox.X, bbox.Y],
                                         sourceMask.Stride);
                    }

                    return InpaintHelper.ReconstructHisto(initialImage, smallNNF, source, sourceMask, bbox, _patchRadius, _nWeight, false, _trimPatch);
                }
            }

            return InpaintHelper.ReconstructHisto(Image.Clone(), _NNF, Image, Occlusion, OcclusionBounds, _patchRadius, _nWeight, PartialComparison, _trimPatch);
        }

        public IppImage ReconstructHistoTexture(IppImage source, IppImage sourceMask, IppImage texture, Int32Rect bbox, bool upscaled, out IppImage outTexture)
        {
            // Texture-aware variant: outTexture starts as a clone of the texture (the one passed
            // in when upscaled, TextureFeature otherwise) and is passed as an output next to the
            // unchanged texture, so colour and features are rebuilt together.
            if (upscaled)
            {
                var smallNNFSize = source.Size;
                if (_trimPatch)
                {
                    smallNNFSize.Width -= _patchWidth - 1;
                    smallNNFSize.Height -= _patchWidth - 1;
                }

                using (var smallNNF = CropNNF(_NNF, smallNNFSize))
                {
                    var initialImage = source.Clone();
                    using (var temp = new IppImage(bbox.Width, bbox.Height, source.Format, new Int32Thickness(),
                                                   source.IsRGB))
                    {
                        IPP.Resize(Image, temp, initialImage.Size, temp.Stride, bbox, IppiInterpolationType.iCubic,
                                   1.0f / 3.0f, 1.0f / 3.0f);
                        IPP.Copy_8u_C3MR(temp, temp.Stride, initialImage[bbox.X, bbox.Y], initialImage.Stride, temp.Bounds, sourceMask[bbox.X, bbox.Y],
                                         sourceMask.Stride);
                    }

                    outTexture = texture.Clone();
                    return ReconstructWeightedMeanTexture(initialImage, outTexture, smallNNF, source, texture, sourceMask, bbox, _patchRadius, false, _trimPatch);
                }
            }

            outTexture = TextureFeature.Clone();
            return ReconstructWeightedMeanTexture(Image.Clone(), outTexture, _NNF, Image, TextureFeature, Occlusion, OcclusionBounds, _patchRadius, PartialComparison, _trimPatch);
        }

        /// <summary>
        /// Find the best match for a pixel with known NNF nearby.
        /// 1) keep the location itself if its patch is known
        /// 2) reset the NNF if it is out of bounds or occluded, using a random location
        /// 3) use the current NNF if its distance is valid
        /// 4) otherwise, keep trying random locations until a valid one is found
        /// </summary>
        /// <param name="ax">source pixel X</param>
        /// <param name="ay">source pixel Y</param>
        /// <param name="bx">target pixel X (to optimize)</param>
        /// <param name="by">target pixel Y (to optimize)</param>
        /// <param name="minDistance">distance of the current match, updated with the distance of the selected match</param>
        private unsafe void FindBestMatchWhenKnownNNFNearby(int ax, int ay, ref int bx, ref int by, ref int minDistance)
        {
            //(0) First check if it is already set, just return the NNF directly
            if (_useOccludedPatch && !IsPatchOccluded(ax, ay))
            {
                // Known patches map to themselves: a position whose patch avoids the dilated mask
                // is its own perfect match.
                bx = ax;
                by = ay;
                minDistance = 0;
                return;
            }


            //this is the selective reconstruction patch, and we need to match already
            //"good" known Content, and not a NNF that would have been selected within the partially known patch itself
            if (PartialComparison && IsPatchCenterOccluded(ax, ay))
            {
                // In partial mode a position whose centre is unknown gets int.MaxValue, which
                // Minimize skips and, in partial mode, refuses to propagate from.
                bx = 0;
                by = 0;
                minDistance = int.MaxValue;
                return;
            }

            // A distance below _nWeight, one pixel's worth of maximum penalty, counts as usable.
            // CopyAndRandomize passes int.MaxValue, so there the check fails and a distance is
            // always computed below.
            var hasValidNNF = minDistance < _nWeight;

            //(A) If the NNF is out of bounds or occluded, reinitialize it randomly
            var inInnerBounds = bx >= _NNFInnerX && bx < _NNFInnerWidth && by >= _NNFInnerY && by < _NNFInnerHeight;
            // Redraw until the candidate lies in the inner bounds and its patch avoids the dilated
            // mask; any redraw invalidates the stored distance.
            while (!inInnerBounds || IsPatchOccluded(bx, by))
            {
                bx = _NNFInnerX + _rnd.Next(_NNFInnerWidth - _NNFInnerX);
                by = _NNFInnerY + _rnd.Next(_NNFInnerHeight - _NNFInnerY);
                inInnerBounds = true;
                hasValidNNF = false;
            }

            //(B) Second, check if the initial NNF is good, if so, skip search
            if (!hasValidNNF)
            {
                // int.MaxValue is passed as the cutoff, so the full distance is computed.
                minDistance = _GetPatchDistance(ax, ay, bx, by, int.MaxValue);
                hasValidNNF = minDistance < _nWeight;
            }

            //(C) Finally resort to random matching if everything else failed.
            while (!inInnerBounds || !hasValidNNF)
            {
                // Keep sampling fresh unoccluded positions until one scores below _nWeight.
                do
                {
                    bx = _NNFInnerX + _rnd.Next(_NNFInnerWidth - _NNFInnerX);
                    by = _NNFInnerY + _rnd.Next(_NNFInnerHeight - _NNFInnerY);
                    if (!IsPatchOccluded(bx, by)) break;
                } while (true);

                minDistance = _GetPatchDistance(ax, ay, bx, by, int.MaxValue);
                hasValidNNF = minDistance < _nWeight;
            }
        }

        private unsafe List<Candidate> GetMaxPositions()
        {
            // Built once from OcclusionDilated and cached; that mask is not rebuilt later, so the
            // list stays consistent with it. Capacity is reserved for the full inner area.
            if (_maxCoordinates == null)
            {
                _maxCoordinates = new List<Candidate>((_NNFInnerWidth - _NNFInnerX) * (_NNFInnerHeight - _NNFInnerY));
                for (int by = _NNFInnerY; by < _NNFInnerHeight; by++)
                {
                    // Walks each mask row by pointer from the inner left edge, in step with bx.
                    var occ = (byte*)OcclusionDilated[_NNFInnerX, by];
                    for (int bx = _NNFInnerX; bx < _NNFInnerWidth; bx++)
                    {
                        if (*occ == 0) _maxCoordinates.Add(new Candidate() { X = (short)bx, Y = (short)by });
                        occ += 1;
                    }
                }
            }

            return _maxCoordinates;
        }

        public Int32Rect GetRoi()
        {
            // Without known-patch reuse the whole field is of interest.
            if (!_useOccludedPatch) return _NNF.Bounds;
            if (OcclusionBounds.Width <= 0 || OcclusionBounds.Height <= 0) return Int32Rect.Empty;
            // Trimmed positions up to w - 1 pixels left of or above an unknown pixel still cover
            // it, so the bounds grow by w - 1 and are clipped to the field.
            if (_trimPatch) return OcclusionBounds.Inflate(_patchWidth - 1, _patchWidth - 1, 0, 0).Intersect(_NNF.Bounds);
            return OcclusionBounds;
        }

        /// <summary>
        /// Each pass visits every field entry. Even passes, after adding offset_iter, scan forward
        /// and odd ones backward, so good matches spread in both directions; offset_iter lets a
        /// caller keep the alternation going across calls.
        /// </summary>
        public unsafe void Minimize(int nn_iters, int offset_iter = 0)
        {
            var roi = _NNF.Bounds;
            if (!roi.HasArea) return;
            
            // Right and Bottom are exclusive ends, used directly as loop limits in forward passes
            // and offset by one for backward ones.
            int startX = roi.X, startY = roi.Y, endX = roi.Right(), endY = roi.Bottom();

            // Initial random-search radius is the larger match dimension, halved down to 1. E.g.
            // 100 gives radii 100, 50, 25, 12, 6, 3, 1: seven samples per entry and pass.
            int mStart = System.Math.Max(_matchWidth, _matchHeight);
            for (int iter = 0; iter < nn_iters; iter++)
            {
                //Even iterations: Search from top left to bottom right
                //Odd iterations: Search from bottom right to top left
                var ys = startY;
                var ye = endY;
                var yi = 1;

                var xs = startX;
                var xe = endX;
                var xi = 1;

                if ((iter + offset_iter) % 2 == 1)
                {
                    xs = endX - 1;
                    xe = startX - 1;
                    xi = -1;

                    ys = endY - 1;
                    ye = startY - 1;
                    yi = -1;
                }

                //we can choosen to go left or right, up or down depending on iteration (even or odd)
                int dirx = -xi;
                // The neighbour tested is the one already visited in this pass: left and above
                // when scanning forward, right and below when scanning backward.
                int diry = -yi;

                for (int y = ys; y != ye; y += yi)
                {
                    for (int x = xs; x != xe; x += xi)
                    {
                        //Current (best) NNF
                        var nn = GetNN(x, y);
                        int bx = nn->X;
                        int by = nn->Y;
                        var distance = nn->D;
                        // 0 means a perfect or self match; int.MaxValue marks an entry
                        // FindBestMatchWhenKnownNNFNearby left without a match.
                        if (distance == 0 || distance == int.MaxValue) continue; //already optimized to best solution

                        //Check patch to the current left/right, use it's NNF and shift that by adjacent location

                        if ((uint)(x + dirx) < (uint)_NNFWidth)
                        {
                            var nnh = GetNN(x + dirx, y);
                            if (!PartialComparison || nnh->D != int.MaxValue)
                            {
                                //the the best shifted NNF
                                int bxh = nnh->X;
                                int byh = nnh->Y;
                                // Shift the neighbour's match back by one column. Forward scan:
                                // the left neighbour at x - 1 matching (40, 20) proposes (41, 20)
                                // for x, since dirx is -1.
                                bxh -= dirx; //shift by the amount

                                //test only if it makes sense
                                if (bxh != bx || byh != by)
                                {
                                    // Only the column is range-checked here, and only the row in
                                    // the vertical case below.
                                    if (bxh >= _NNFInnerX && bxh < _NNFInnerWidth)
                                    {
                                        //only test if patch is fully filled, we don't want to test for pixels from occluded region
                                        if (!IsPatchOccluded(bxh, byh))
                                        {
                                            // A proposal replaces the current best only when
                                            // strictly closer.
                                            var nnh_distance = _GetPatchDistance(x, y, bxh, byh, int.MaxValue);
                                            if (nnh_distance < distance)
                                            {
                                                distance = nnh_distance;
                                                bx = bxh;
                                                by = byh;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //Check patch above/below, use it's NNF and shift that by adjacent location
                        if ((uint)(y + diry) < (uint)_NNFHeight)
                        {
                            var nnv = GetNN(x, y + diry);
                            if (!PartialComparison || nnv->D != int.MaxValue)
                            {
                                //the the best shifted NNF
                                int bxv = nnv->X;
                                int byv = nnv->Y;
                                // Same shift for the row: a neighbour above matching (40, 20)
                                // proposes (40, 21) in a forward scan.
                                byv -= diry; //shift by the amount

                                //test only if it makes sense
                                if (bxv != bx || byv != by)
                                {
                                    if (byv >= _NNFInnerY && byv < _NNFInnerHeight)
                                    {
                                        //only test if patch is fully filled, we don't want to test for pixels from occluded region
                                        if (!IsPatchOccluded(bxv, byv))
                                        {
                                            var nnv_distance = _GetPatchDistance(x, y, bxv, byv, int.MaxValue);
                                            if (nnv_distance < distance)
                                            {
                                                distance = nnv_distance;
                                                bx = bxv;
                                                by = byv;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //at this point we are ~1px accurate, but we can do better

                        //Random Search iterations, test randomly offsetted pixels within a shrinking window
                        for (int d = mStart; d >= 1; d /= 2)
                        {
                            // Window of radius d around the current best, clipped to the inner
                            // bounds; the max is exclusive, so the + 1 keeps bx + d reachable.
                            var rsMinX = System.Math.Max(bx - d, _NNFInnerX);
                            var rsMaxX = System.Math.Min(bx + d + 1, _NNFInnerWidth);

                            var rsMinY = System.Math.Max(by - d, _NNFInnerY);
                            var rsMaxY = System.Math.Min(by + d + 1, _NNFInnerHeight);

                            // Next() modulo the window size picks a position; if it lands on the
                            // current best, it is not evaluated again.
                            var nx = rsMinX + _rnd.Next() % (rsMaxX - rsMinX);
                            var ny = rsMinY + _rnd.Next() % (rsMaxY - rsMinY);
                            if (nx != bx || ny != by)
                            {
                                if (!IsPatchOccluded(nx, ny))
                                {
                                    var cnd = _GetPatchDistance(x, y, nx, ny, int.MaxValue);
                                    if (cnd < distance)
                                    {
                                        distance = cnd;
                                        bx = nx;
                                        by = ny;
                                    }
                                }
                            }
                        }

                        //update entry if better
                        nn->X = (short)bx;
                        nn->Y = (short)by;
                        // The entry is written back every time, holding either the improved match
                        // or the unchanged original.
                        nn->D = distance;
                    }
                }
            }
        }

        internal unsafe void CopyAndRandomize(NNFOld2 target)
        {
            // The target argument is the source here: its field is copied into this one over this
            // field's bounds, so it must be at least as large.
            IPP.Copy_16u_C4R(target._NNF, target._NNF.Stride, _NNF, _NNF.Stride, _NNF.Bounds);

            // Every entry is then re-checked starting from int.MaxValue, which forces
            // FindBestMatchWhenKnownNNFNearby to recompute or replace each copied match.
            for (int y = 0; y < _NNFHeight; y++)
            {
                // Row start comes from GetNN; nn += 1 then steps one entry along the row, so the
                // stride is applied only once per row.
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


        public int OnionPeelInitialization(int nnIters = 10, bool debug = false)
        {
            // Fills the hole from its edge inwards with partial comparison on, so matches are
            // judged on known pixels only. Each pass optimizes the field, reconstructs Image (and
            // TextureFeature) in partial mode, then replaces Occlusion with the result of Erode3x3
            // and recomputes the bounds; the loop ends once the bounds come back empty. Returns
            // the number of passes.
            PartialComparison = true;

            int iter = 0;

            // Random start; the first pass skips Validate because the field was just initialized.
            Randomize();
            // When debug is set, snapshots of the field, image, mask and texture are written as
            // PNG files at each stage.
            if (debug) SavePng($@"c:\users\jdoe\desktop\inpaint\iter_{iter}_nnf_random.png");

            // Saved so the original mask and bounds can be restored after peeling.
            var occ = Occlusion;
            var occb = OcclusionBounds;
            while (!OcclusionBounds.IsEmpty)
            {
                if (iter != 0)
                    Validate();

                if (debug)
                {
                    Image.SavePng($@"c:\users\jdoe\desktop\inpaint\iter_{iter}_img.png");
                    Occlusion.SavePng($@"c:\users\jdoe\desktop\inpaint\iter_{iter}_occ.png");
                    SavePng($@"c:\users\jdoe\desktop\inpaint\iter_{iter}_nnf.png");
                }

                Minimize(nnIters);

                if (debug) SavePng($@"c:\users\jdoe\desktop\inpaint\iter_{iter}_nnf_after.png");

                if (TextureFeature!=null)
                {
                    if (debug) TextureFeature.SavePng($@"c:\users\jdoe\desktop\inpaint\iter_{iter}_tex.png");
                    var initializedImage = Image.Clone();
                    var initializedBackgroundFeature = TextureFeature.Clone();

                    // Image and TextureFeature are replaced together, so colour and features stay
                    // consistent for the next pass's distances.
                    ReconstructWeightedMeanTexture(initializedImage, initializedBackgroundFeature,
                                                   _NNF, Image, TextureFeature, Occlusion, OcclusionBounds, 
                                                   _patchRadius, true, _trimPatch);
                    Image = initializedImage;
                    TextureFeature = initializedBackgroundFeature;
                    if (debug) TextureFeature.SavePng($@"c:\users\jdoe\desktop\inpaint\iter_{iter}_tex_after.png");
                }
                else
                {
                    var initializedImage = InpaintHelper.ReconstructWeightedMean(Image.Clone(), _NNF, Image, Occlusion, OcclusionBounds,
                                                                  _patchRadius, true, _trimPatch);
                    Image = initializedImage;
                }

                if (debug) Image.SavePng($@"c:\users\jdoe\desktop\inpaint\iter_{iter}_img_after.png");

                // OcclusionDilated is not rebuilt here, so IsPatchOccluded still rejects matches
                // touching the original hole in every pass.
                Occlusion = InpaintHelper.Erode3x3(Occlusion, OcclusionBounds);
                OcclusionBounds = InpaintHelper.GetOcclusionBounds(Occlusion, OcclusionBounds);
                iter += 1;
            }

            // One more optimization against the final mask before partial comparison is switched
            // off.
            Validate();
            Minimize(nnIters);

            PartialComparison = false;

            // With the original mask restored, later reconstructions treat the hole as unknown
            // again, while Image keeps the peeled result.
            Occlusion = occ;
            OcclusionBounds = occb;
            Validate();

            return iter;
        }

        private bool GetRandomPosition(out int x, out int y, bool selectivePatch = false, int maxIter = 20)
        {
            // selectivePatch draws from the cached list of unoccluded positions and throws if it
            // is empty; otherwise random inner positions are tried, up to maxIter + 1 of them.
            if (selectivePatch)
            {
                var maxPositions = GetMaxPositions();
                if (maxPositions.Count > 0)
                {
                    var pos = maxPositions[_rnd.Next(maxPositions.Count)];
                    x = pos.X;
                    y = pos.Y;
                    return true;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Canditate list is empty!");
                }
            }
            else
            {
                do
                {
                    x = _NNFInnerX + _rnd.Next(_NNFInnerWidth - _NNFInnerX);
                    y = _NNFInnerY + _rnd.Next(_NNFInnerHeight - _NNFInnerY);
                    if (!IsPatchOccluded(x, y)) break;
                } while (maxIter-- > 0);
            }

            // With maxIter 20: success on try k leaves 21 - k, or 0 on the 21st try; 21 failures
            // leave -1 and return false, with x and y holding the last occluded try.
            return maxIter >= 0;
        }

        public bool IsInInnerBounds(int bx, int by)
        {
            // Max bounds are exclusive, as in the constructor.
            return bx >= _NNFInnerX && by >= _NNFInnerY && bx < _NNFInnerWidth && by < _NNFInnerHeight;
        }


        public void InitializeFromCoarserLevel(NNFOld2 coarserLevelNNF, bool validate = true)
        {
            // Resizes the coarser field into this one's buffer. Upscale passes validate false and
            // validates only after rebuilding the image.
            InpaintHelper.ResizeNNF(coarserLevelNNF._NNF, _NNF);

            if (validate) Validate();
        }

        public void SavePng(string fileName)
        {
            InpaintHelper.SaveNNFAsPng(_NNF, fileName);
        }
    }
}

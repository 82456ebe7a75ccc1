/*
 * Builds and caches per-rectangle float masks from graduated, radial and paint filters, then
 * serves them to image kernels. CacheMasks produces them: it renders each filter that touches a
 * requested rectangle, possibly at a reduced power-of-two resolution, and sums the contributions
 * per MaskSemantic flag. It then upsamples full images back to the requested size and stores the
 * result under that rectangle. GetMask and GetMaskRoi read them: they find a cached rectangle
 * enclosing the query and return either a cropped image or a pointer into the cached one. A mask
 * that is the same everywhere is kept as a 1x1 image holding that constant; CacheMasks must run
 * for a rectangle before lookups for it can succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneVo.Mathematics.Collision;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class MaskedBitmapHelper {

    /// <summary>
    /// The three filter lists are created once and handed out by reference through the properties,
    /// so callers edit them directly; HasFilters, IsIdentity, GetSemantics and CacheMasks all read
    /// them live.
    /// </summary>
    private readonly List<GraduatedFilterModel> graduatedFilters;
    private readonly List<RadialFilterModel> radialFilters;
    private readonly List<PaintFilterModel> paintFilters;

    /// <summary>
    /// Full-size expansions of constant masks made by GetMaskRoi, keyed by a (cached rect,
    /// semantic) tuple so each constant is expanded once per rectangle and semantic.
    /// </summary>
    private Dictionary<object, IppImage> tempImages = new();

    /// <summary>
    /// Held around every read and write of masks and tempImages in this class, so a lookup never
    /// walks masks while CacheMasks adds to it.
    /// </summary>
    private object masksLock = new();
    /// <summary>
    /// Outer key is the full-size rectangle passed to CacheMasks, inner key one semantic flag; each
    /// value is either a 1x1 constant or a 32-bit float image of that rectangle's size.
    /// </summary>
    private Dictionary<Int32Rect, Dictionary<MaskSemantic, IppImage>> masks = new();

    public List<GraduatedFilterModel> GraduatedFilters { get { return graduatedFilters; } }

    public List<RadialFilterModel> RadialFilters { get { return radialFilters; } }

    public List<PaintFilterModel> PaintFilters { get { return paintFilters; } }

    /// <summary>
    /// True as soon as any list holds a filter, whether or not it intersects anything.
    /// </summary>
    public bool HasFilters => (GraduatedFilters.Count > 0 || RadialFilters.Count > 0 || PaintFilters.Count > 0);

    public MaskedBitmapHelper() {
        graduatedFilters = new List<GraduatedFilterModel>();
        radialFilters = new List<RadialFilterModel>();
        paintFilters = new List<PaintFilterModel>();
    }

    /// <summary>
    /// Verifies that no filter affects the area in fullsize image coordinate space.
    /// </summary>
    /// <param name="sourceRect"></param>
    /// <param name="semantic"></param>
    /// <returns></returns>
    public bool IsIdentity(Int32Rect sourceRect, MaskSemantic semantic) {
        Rect sro = sourceRect.AsRect();
        // A None request looks only for filters tagged exactly None; any other request counts a
        // filter that shares at least one flag with it, so a request of two flags matches a filter
        // tagged with either but not one tagged None.
        if (semantic == MaskSemantic.None) {
            return !GraduatedFilters.Any(f => f.IntersectsWith(sro) && f.Semantics == MaskSemantic.None) &&
                !RadialFilters.Any(f => f.IntersectsWith(sro) && f.Semantics == MaskSemantic.None) &&
                !PaintFilters.Any(f => f.IntersectsWith(sro) && f.Semantics == MaskSemantic.None);
        } else {
            return !GraduatedFilters.Any(f => f.IntersectsWith(sro) && (f.Semantics & semantic) != MaskSemantic.None) &&
                !RadialFilters.Any(f => f.IntersectsWith(sro) && (f.Semantics & semantic) != MaskSemantic.None) &&
                !PaintFilters.Any(f => f.IntersectsWith(sro) && (f.Semantics & semantic) != MaskSemantic.None);
        }
    }

    public MaskSemantic GetSemantics() {
        // ORs together the flags of every filter in all three lists; with no filters the result is
        // None.
        MaskSemantic semanticMask = MaskSemantic.None;
        foreach (var filter in GraduatedFilters) {
            semanticMask |= filter.Semantics;
        }
        foreach (var filter in RadialFilters) {
            semanticMask |= filter.Semantics;
        }
        foreach (var filter in PaintFilters) {
            semanticMask |= filter.Semantics;
        }
        return semanticMask;
    }

    public MaskSemantic GetSemantics(Int32Rect sourceRect) {
        // Same union as the parameterless overload, but only over filters whose area intersects
        // sourceRect.
        Rect abc = sourceRect.AsRect();
        MaskSemantic semanticMask = MaskSemantic.None;
        foreach (var filter in GraduatedFilters.Where((f) => f.IntersectsWith(abc))) {
            semanticMask |= filter.Semantics;
        }
        foreach (var filter in RadialFilters.Where((f) => f.IntersectsWith(abc))) {
            semanticMask |= filter.Semantics;
        }
        foreach (var filter in PaintFilters.Where((f) => f.IntersectsWith(abc))) {
            semanticMask |= filter.Semantics;
        }
        return semanticMask;
    }

    /// <summary>
    /// Gets the appropriate mask given the maskRect and requested semantic.
    /// </summary>
    /// <param name="requestedRect">The requested rect.</param>
    /// <param name="semantic">The requested semantic.</param>
    /// <param name="mask">The found mask.</param>
    /// <param name="maskValue">The value of the mask if it is a single pixel.</param>
    /// <param name="borderType">The border type of the mask. Will be copied to new mask if needed.</param>
    /// <param name="borderValue">The border value in case of constant borders. Will be copied to new mask if needed.</param>
    /// <returns></returns>
    public unsafe bool GetMask(Int32Rect requestedRect, MaskSemantic semantic, Int32Thickness requestedBorder, out IppImage mask, out float maskValue, IppiBorderType borderType, float borderValue = 0f) {
        // Walks cached rectangles in dictionary order and uses the first one that fully contains
        // requestedRect.
        lock (masksLock) {
            foreach (var kvp in masks) {
                Int32Rect maskSrcRoi = kvp.Key;
                if (!maskSrcRoi.Contains(requestedRect)) {
                    continue;
                }
                // The first enclosing rectangle without this semantic ends the search, so the
                // method then reports no mask even if a later rectangle has one.
                if (!kvp.Value.TryGetValue(semantic, out IppImage maskImage)) {
                    break;
                }
                // A 1x1 mask is constant over its whole rectangle: no image is returned, the
                // constant goes out through maskValue, and the result is true only when it is
                // nonzero, so a zero constant reads as no effect.
                if (IsSingleValueMask(maskImage)) {
                    mask = null;
                    maskValue = *(float*)maskImage.Buffer;
                    return maskValue != 0f;
                } else {
                    // requestedRect is a struct parameter, so this shifts only the local copy into
                    // coordinates relative to the cached image. Example: cached at (100,100), a
                    // request at (150,120,50,50) becomes (50,20,50,50).
                    requestedRect.X -= maskSrcRoi.X;
                    requestedRect.Y -= maskSrcRoi.Y;
                    // IppImage.Create builds the crop from the cached image with requestedBorder
                    // filled per borderType and borderValue; maskValue is 0 in this branch.
                    mask = IppImage.Create(maskImage, requestedRect, requestedBorder, borderType: borderType, borderValue: borderValue);
                    maskValue = 0f;
                    return true;
                }
            }
        }

        // Reached when no cached rectangle encloses the request or the enclosing one lacks the
        // semantic.
        mask = null;
        maskValue = 0;
        return false;
    }

    /// <summary>
    /// Points at the cached mask of a semantic at the origin of sourceRect, for kernels that read
    /// the mask in place. A constant mask is expanded once into a full image of its cached rect,
    /// kept in tempImages. Without a cached mask the buffer and stride are 0.
    /// </summary>
    public unsafe void GetMaskRoi(Int32Rect sourceRect, MaskSemantic semantic, out IntPtr maskBuffer, out int maskStride) {
        // Same lookup as GetMask: first cached rectangle containing sourceRect, stopping if that
        // one lacks the semantic.
        lock (masksLock) {
            foreach (var kvp in masks) {
                Int32Rect maskSrcRoi = kvp.Key;
                if (!maskSrcRoi.Contains(sourceRect)) {
                    continue;
                }
                if (!kvp.Value.TryGetValue(semantic, out IppImage maskImage)) {
                    break;
                }
                if (IsSingleValueMask(maskImage)) {
                    // Kernels reading in place need a real buffer and stride, so a constant is
                    // expanded into an image the size of the cached rectangle filled with it; the
                    // tuple key lets later calls reuse that image.
                    var key = (maskSrcRoi, semantic);
                    if (!tempImages.TryGetValue(key, out IppImage fullMask)) {
                        fullMask = new IppImage(maskSrcRoi.Width, maskSrcRoi.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
                        IPP.Set_32f_C1R(*(float*)maskImage.Buffer, fullMask.Buffer, fullMask.Stride, fullMask.Bounds);
                        tempImages.Add(key, fullMask);
                    }
                    maskImage = fullMask;
                }
                // The indexer offset is sourceRect's origin relative to the cached rectangle, so
                // the pointer lands on the matching pixel; the stride is the cached image's and
                // the memory stays in masks or tempImages.
                maskBuffer = maskImage[sourceRect.X - maskSrcRoi.X, sourceRect.Y - maskSrcRoi.Y];
                maskStride = maskImage.Stride;
                return;
            }
        }

        maskBuffer = IntPtr.Zero;
        maskStride = 0;
    }

    /// <summary>
    /// Shape alone decides the constant form; no separate flag is stored.
    /// </summary>
    private bool IsSingleValueMask(IppImage image) {
        return image.Width == 1 && image.Height == 1;
    }

    /// <summary>
    /// Adds a filter that covers the whole rectangle uniformly: a new semantic gets a 1x1 mask
    /// holding fillValue, an existing constant grows by fillValue, and an existing full image has
    /// fillValue added to each pixel inside r. Example: covering filters of 0.4 and 0.3 leave a
    /// constant of 0.7.
    /// </summary>
    private unsafe void SetMaskC_With_Constant(Dictionary<MaskSemantic, IppImage> existingMasks, Int32Rect r, MaskSemantic semantic, float fillValue) {
        if (!existingMasks.TryGetValue(semantic, out IppImage mask)) {
            mask = new IppImage(1, 1, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
            existingMasks.Add(semantic, mask);
            *(float*)mask.Buffer = fillValue;
        } else {
            if (IsSingleValueMask(mask)) {
                // we have a single value
                *(float*)mask.Buffer += fillValue;
            } else {
                // we have a full image
                IPP.AddC_32f_C1IR(fillValue, mask.Buffer, mask.Stride, r);
            }
        }
    }

    /// <summary>
    /// Adds a spatially varying contribution; filterMask is the current filter's weight map, and
    /// the SetMaskC or AddMaskC helpers write or add fillValue through it, the Inv variants through
    /// its inverse, all limited to r.
    /// </summary>
    private unsafe void MakeMask_And_Add(Dictionary<MaskSemantic, IppImage> existingMasks, Int32Rect r, MaskSemantic semantic, IppImage filterMask, float fillValue, bool invertMask = false) {
        if (!existingMasks.TryGetValue(semantic, out IppImage mask)) {
            // Create
            mask = new IppImage(filterMask.Width, filterMask.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
            existingMasks.Add(semantic, mask);
            if (invertMask) {
                IPP.SetInvMaskC_32f_C1R(filterMask.Buffer, filterMask.Stride, fillValue, mask.Buffer, mask.Stride, r);
            } else {
                IPP.SetMaskC_32f_C1R(filterMask.Buffer, filterMask.Stride, fillValue, mask.Buffer, mask.Stride, r);
            }
        } else {
            // A constant cannot hold per-pixel values, so it is replaced by a full image: the
            // filter contribution is written first and the old constant is added back over r.
            // Example: constant 0.2 followed by a gradient gives the gradient contribution plus
            // 0.2 at each pixel.
            if (IsSingleValueMask(mask)) {
                // Transform single value mask into a full image
                float constant = *(float*)mask.Buffer;
                mask.Dispose();

                mask = new IppImage(filterMask.Width, filterMask.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
                existingMasks[semantic] = mask;
                if (invertMask) {
                    IPP.SetInvMaskC_32f_C1R(filterMask.Buffer, filterMask.Stride, fillValue, mask.Buffer, mask.Stride, r);
                } else {
                    IPP.SetMaskC_32f_C1R(filterMask.Buffer, filterMask.Stride, fillValue, mask.Buffer, mask.Stride, r);
                }

                IPP.AddC_32f_C1IR(constant, mask.Buffer, mask.Stride, r);
            } else {
                if (invertMask) {
                    IPP.AddInvMaskC_32f_C1IR(filterMask.Buffer, filterMask.Stride, fillValue, mask.Buffer, mask.Stride, r);
                } else {

                    IPP.AddMaskC_32f_C1IR(filterMask.Buffer, filterMask.Stride, fillValue, mask.Buffer, mask.Stride, r);
                }
            }
        }
    }

    public IppiInterpolationType CoerceInterpolationType(IppiInterpolationType interpolationType, Int32Size srcSize) {
        // Linear and cubic need at least 2 pixels along the shorter side; smaller sources fall
        // back to ippSuper and other types pass through. Example: a 1x800 source with ippCubic
        // returns ippSuper.
        int minDim = Math.Min(srcSize.Width, srcSize.Height);
        switch (interpolationType) {
            case IppiInterpolationType.ippLinear:
            case IppiInterpolationType.ippCubic:
                // Limits from OpenCV: https://docs.opencv.org/4.5.2/da/d54/group__imgproc__transform.html#ga47a974309e9102f5f08231edc7e7529d
                if (minDim >= 2) {
                    return interpolationType;
                }
                return IppiInterpolationType.ippSuper;

                // Spec: We have no real limit (even 1px)
            default:
                return interpolationType;
        }
    }

    /// <summary>
    /// Caches the mask areas. This will allow GetMask to return masks per area.
    /// </summary>
    public void CacheMasks(Int32Rect sourceRect, List<LocalAdjustment> localAdjustments, Int32Size imageSize, int scale = 0) {
        // requestedRect keeps the caller's full-size rectangle for containment tests, the final
        // resize and the cache key; sourceRect may be replaced below by the reduced-resolution
        // region actually rendered.
        Int32Rect requestedRect = sourceRect;

        // scale counts halvings: scale 2 gives scaleMul 0.25.
        float scaleMul = (float)Math.Pow(0.5, scale);
        Int32Thickness exactBorder = new Int32Thickness(0);

        Int32Size fullsizeImageSize = new Int32Size(imageSize.Width, imageSize.Height);
        Int32Size scaledFullSize = fullsizeImageSize;

        // Chosen from full-size dimensions, since scaledFullSize still equals fullsizeImageSize
        // here.
        var interpolationType = CoerceInterpolationType(IppiInterpolationType.ippCubic, scaledFullSize);

        // ResizeGetSrcRoi gives the reduced-image region behind the full-size request and the
        // border that interpolation reads; sourceRect becomes that region inflated by the border,
        // and exactBorder is used later to skip it when resizing back.
        if (scale > 0) {
            // Rounds up: a 4001x3000 image at scale 1 renders at 2001x1500.
            scaledFullSize = new Int32Size(
                (int)Math.Ceiling(imageSize.Width * scaleMul),
                (int)Math.Ceiling(imageSize.Height * scaleMul)
           );

            // Rounded down values
            IPP.ResizeGetSrcRoi_32f(scaledFullSize, fullsizeImageSize, sourceRect, interpolationType, out var unrounded, out exactBorder, 0u, 3u);
            // Note : bleeding fix: we use round up values
            sourceRect = unrounded.Inflate(exactBorder);
        }

        // Reduced-to-full ratios per axis, exactly 1 when scale is 0; filter geometry stored in
        // full-size coordinates is multiplied by them.
        float scaleFactorX = (float)scaledFullSize.Width / (float)fullsizeImageSize.Width;
        float scaleFactorY = (float)scaledFullSize.Height / (float)fullsizeImageSize.Height;

        List<MaskSemantic> allMaskTypes = new List<MaskSemantic>();

        Dictionary<MaskSemantic, IppImage> existingMasks = new Dictionary<MaskSemantic, IppImage>();

        foreach (var localAdjustment in localAdjustments) {
            // Collects the distinct flags used by the local adjustments. Enum.HasFlag with a zero
            // value is always true, so None enters the list as soon as there is at least one
            // adjustment.
            foreach (MaskSemantic maskSemantic in Enum.GetValues(typeof(MaskSemantic))) {
                if (localAdjustment.Semantics.HasFlag(maskSemantic)) {
                    if (!allMaskTypes.Contains(maskSemantic)) {
                        allMaskTypes.Add(maskSemantic);
                    }
                }
            }
        }

        IppImage filterMask = null;

        // Working masks have their origin at sourceRect's top-left, so every ROI passed to the
        // mask helpers uses this zero-based copy.
        Int32Rect sourceOffset = sourceRect.OffsetTo(0, 0);
        // hasFilters is therefore true whenever localAdjustments is non-empty; it lets a
        // None-tagged filter feed every collected semantic.
        bool hasFilters = allMaskTypes.Any((s) => s == MaskSemantic.None);

        // Maps stroke points from full-size to reduced pixel-centre coordinates, truncating toward
        // zero. Example: x = 101 at factor 0.5 gives 50.
        Func<System.Windows.Point, Int32Point> convertFromSubImageSpace = (p) => new Int32Point((int)(p.X * scaleFactorX - 0.5), (int)(p.Y * scaleFactorY - 0.5));

        foreach (var filter in GraduatedFilters) {
            // Containment is tested against the full-size request: Disjoint skips the filter,
            // Contains means one uniform value, anything else needs a per-pixel map.
            var containment = filter.Contains(requestedRect);
            if (containment == ContainmentType.Disjoint) {
                continue;
            }

            // A None-tagged filter applies to every collected semantic, others only to collected
            // flags they share; the None entry is matched only by the first case, since ANDing
            // with zero gives zero.
            var usedTypes = allMaskTypes.FindAll((m) => {
                return (hasFilters && filter.Semantics == MaskSemantic.None) || ((filter.Semantics & m) != 0);
            });

            if (containment == ContainmentType.Contains) {
                foreach (var type in usedTypes) {
                    SetMaskC_With_Constant(existingMasks, sourceOffset, type, filter.GetValue(type));
                }
            } else {
                // filterMask is allocated once at sourceRect size and reused by later filters of
                // all three kinds.
                if (filterMask == null) {
                    filterMask = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
                }

                // Apply around pixel centers
                PointF start = new PointF((float)filter.StartPoint.X * scaleFactorX - 0.5f, (float)filter.StartPoint.Y * scaleFactorY - 0.5f);
                PointF end = new PointF((float)filter.EndPoint.X * scaleFactorX - 0.5f, (float)filter.EndPoint.Y * scaleFactorY - 0.5f);

                // Dual gradients run from the midpoint of start and end out to end with
                // filter.MidPoint as an extra parameter, linear ones from start to end; both are
                // evaluated over sourceRect's position and size.
                if (filter.FilterType == GraduatedFilterType.Dual) {
                    PointF midPoint = new PointF((start.X + end.X) * 0.5f, (start.Y + end.Y) * 0.5f);
                    IPP.CreateMapDualGradient_32f_C1R(filterMask.Buffer, filterMask.Stride, sourceRect.TopLeft(), sourceRect.Size(), midPoint, end, (float)filter.MidPoint);
                } else {
                    IPP.CreateMapLinearGradient_32f_C1R(filterMask.Buffer, filterMask.Stride, sourceRect.TopLeft(), sourceRect.Size(), start, end);
                }
                foreach (var type in usedTypes) {
                    MakeMask_And_Add(existingMasks, sourceOffset, type, filterMask, filter.GetValue(type));
                }
            }
        }

        foreach (var filter in RadialFilters) {
            var containment = filter.Contains(requestedRect);
            if (containment == ContainmentType.Disjoint) {
                continue;
            }

            var usedTypes = allMaskTypes.FindAll((m) => {
                return (hasFilters && filter.Semantics == MaskSemantic.None) || ((filter.Semantics & m) != 0);
            });

            if (containment == ContainmentType.Contains) {
                foreach (var type in usedTypes) {
                    SetMaskC_With_Constant(existingMasks, sourceOffset, type, filter.GetValue(type));
                }
            } else {

                if (filterMask == null) {
                    filterMask = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
                }

                // Apply around pixel centers
                PointF center = new PointF((float)filter.Center.X * scaleFactorX - 0.5f, (float)filter.Center.Y * scaleFactorY - 0.5f);

                // Radii scale per axis, so a circle stays round only when both factors match;
                // InvertMask is applied later by MakeMask_And_Add rather than by the map.
                IPP.CreateMapRadialGradient_32f_C1R(filterMask.Buffer, filterMask.Stride, sourceRect.TopLeft(), sourceRect.Size(), center, (float)filter.RadiusX * scaleFactorX, (float)filter.RadiusY * scaleFactorY, (float)filter.Angle, (float)filter.Feather, false, 1f, 2f / 7f);

                foreach (var type in usedTypes) {
                    MakeMask_And_Add(existingMasks, sourceOffset, type, filterMask, filter.GetValue(type), filter.InvertMask);
                }
            }
        }

        // Scratch copy for strokes with opacity other than 1 drawn on an existing filterMask;
        // allocated on first need and disposed after all paint filters.
        IppImage tempMask = null;

        foreach (var filter in PaintFilters) {
            var containment = filter.Contains(requestedRect, out var intersectingStrokes);
            if (containment == ContainmentType.Disjoint) {
                continue;
            }

            var usedTypes = allMaskTypes.FindAll((m) => {
                return (hasFilters && filter.Semantics == MaskSemantic.None) || ((filter.Semantics & m) != 0);
            });

            if (containment == ContainmentType.Contains) {
                foreach (var type in usedTypes) {
                    SetMaskC_With_Constant(existingMasks, sourceOffset, type, filter.GetValue(type));
                }
            } else {

                // A reused filterMask still holds the previous filter's map, so it is reset to the
                // background first: 0, or 1 for an inverted paint filter.
                if (filterMask != null) {
                    IPP.Set_32f_C1R(filter.InvertMask ? 1f : 0, filterMask.Buffer, filterMask.Stride, filterMask.Bounds);
                }

                Int32Rect changedBounds = Int32Rect.Empty;

                foreach (var stroke in intersectingStrokes) {
                    // The point count is what DrawStroke receives as its stride argument.
                    int stride = stroke.Points.Count;

                    // Brush diameter in reduced pixels, rounded up: a brush of 25 at scale 1 gives
                    // 13.
                    var r = (int)Math.Ceiling(stroke.ActualBrushSize * scaleMul);

                    var brushMask = new IppImage(r, r, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
                    // The stamp is a radial falloff centred in the r by r image, with feather 1
                    // minus Hardness, so hardness 1 gives no feather.
                    IPP.CreateMapRadialGradient_32f_C1R(brushMask.Buffer, brushMask.Stride, new Int32Point(0, 0), brushMask.Size, new PointF((brushMask.Width * 0.5f) + 0.5f, (brushMask.Height * 0.5f) + 0.5f), (float)stroke.Radius * scaleMul, (float)stroke.Radius * scaleMul, 0f, 1f - (float)stroke.Hardness, false, 1f, 2f / 7f);

                    bool fromOwnImage = false;
                    if (filterMask == null) {
                        // If we're not yet using an image, allocate the image as a temporary buffer to draw on.
                        filterMask = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
                        if (filter.InvertMask) {
                            IPP.Set_32f_C1R(1f, filterMask.Buffer, filterMask.Stride, filterMask.Bounds);
                        }
                    } else {
                        // When filterMask existed before this stroke, an opacity other than 1
                        // makes the draw read from a copy of the current pixels; a freshly
                        // allocated one is drawn on directly.
                        fromOwnImage = stroke.Opacity != 1f;
                    }

                    Int32Point[] points = stroke.Points.Select(convertFromSubImageSpace).ToArray();

                    // Get the pixels that are affected by this stroke.
                    // To make this a bit quicker we use the roi to draw the stroke.

                    System.Windows.Rect boundingBox = stroke.BoundingBox;
                    // The bounding box is scaled to reduced coordinates, rounded outward, clipped
                    // to sourceRect and made relative to it, so roi indexes filterMask.
                    boundingBox.Scale(scaleFactorX, scaleFactorY);

                    Int32Rect roi = boundingBox.AsInt32RectRoundOut().Intersect(sourceRect).Offset(-sourceRect.X, -sourceRect.Y);

                    // Recalculate the affected area for the final mask set
                    changedBounds = changedBounds.Union(roi);

                    // tempMask receives only the roi area; DrawStroke reads it as the source while
                    // writing into filterMask.
                    if (fromOwnImage) {
                        // We have to apply the flow (including accumulation on itself)
                        if (tempMask == null) {
                            tempMask = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
                        }

                        // It's easier to copy the area around the stroke
                        // Ideally: we should be able to have the current image as the dest for drawing
                        IPP.Copy_32f_C1R(filterMask.Buffer, filterMask.Stride, tempMask.Buffer, tempMask.Stride, roi);

                        IPP.DrawStroke_32f_C1R(tempMask.Buffer, tempMask.Stride, filterMask.Buffer, filterMask.Stride, sourceRect.TopLeft(), sourceRect.Size(), brushMask.Buffer, brushMask.Size, brushMask.Stride, stride, points, (float)stroke.Opacity, (float)stroke.Flow, (float)stroke.Value);
                    } else {
                        // With no source pointer DrawStroke writes into filterMask alone.
                        IPP.DrawStroke_32f_C1R(IntPtr.Zero, 0, filterMask.Buffer, filterMask.Stride, sourceRect.TopLeft(), sourceRect.Size(), brushMask.Buffer, brushMask.Size, brushMask.Stride, stride, points, (float)stroke.Opacity, (float)stroke.Flow, (float)stroke.Value);
                    }

                    // Each stroke's stamp is disposed right after it is drawn.
                    brushMask.Dispose();
                }

                // After all strokes, the painted map is added per semantic like the gradients;
                // InvertMask only changed the starting background and is not passed here.
                foreach (var type in usedTypes) {
                    MakeMask_And_Add(existingMasks, sourceOffset, type, filterMask, filter.GetValue(type));
                }
            }
        }

        tempMask?.Dispose();

        // When no filter touched the rectangle nothing is stored for it.
        if (existingMasks.Count > 0) {

            // Full images were rendered over the inflated reduced region; each is resampled to
            // requestedRect at full size, while constants need no resampling.
            if (scale > 0) {

                // Iterates a snapshot so dictionary entries can be replaced inside the loop.
                var items = new List<KeyValuePair<MaskSemantic, IppImage>>(existingMasks);

                for (int i = 0; i < items.Count; i++) {
                    var m = items[i].Value;
                    if (IsSingleValueMask(m)) {
                        continue;
                    }

                    IppImage resized = new IppImage(requestedRect.Width, requestedRect.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(0), true);
                    // The source pointer starts exactBorder into the image, so border pixels serve
                    // only as interpolation input; replicated borders fill beyond them.
                    IPP.Resize_32f(m[exactBorder.Left, exactBorder.Top], scaledFullSize, m.Stride, resized.Buffer, fullsizeImageSize, resized.Stride, requestedRect.TopLeft(), requestedRect.Size(), 1, interpolationType, 0.0f, 0.5f, 3, IppiBorderType.ippBorderRepl);
                    existingMasks[items[i].Key] = resized;
                    // The reduced image is disposed once its resized replacement is stored.
                    m.Dispose();
                }

            }

            // The first set cached for a rectangle is kept; a later call with the same
            // requestedRect leaves the cache unchanged and its newly built masks are not stored.
            lock (masksLock) {
                if (!masks.ContainsKey(requestedRect)) {
                    masks.Add(requestedRect, existingMasks);
                }
            }
        }
        // filterMask is only a working buffer; results live in the separate images inside
        // existingMasks.
        filterMask?.Dispose();
    }
}

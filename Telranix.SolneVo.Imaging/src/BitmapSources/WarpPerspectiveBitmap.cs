/*
 * Presents its source warped by a 3x3 perspective homography through the IPP wrapper. Each
 * constructor sets the forward matrix, either from four corner points or directly, picks the
 * output size, and stores the inverse; a failed transform or a singular matrix marks the bitmap
 * trivial. CopyPixelsCore maps each requested output rectangle back through the inverse and loads
 * only the needed part of the source into an IppImage. It then fills the target with white and
 * runs the warp chosen by channel count, bytes per channel and interpolation. Cubic, border and
 * direction settings are read on each copy, so changing them affects later reads.
 */
using System.Windows.Media;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.Memory;

using CoreMath = System.Math;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class WarpPerspectiveBitmap : ChainedBitmap
{
    /// <summary>
    /// _mat is the forward source-to-output matrix passed to every warp call; _matInv, set only
    /// when _mat has a nonzero determinant, maps requested output rectangles back into source
    /// coordinates.
    /// </summary>
    private HomographyMatrix _mat;
    private HomographyMatrix _matInv;

    /// <summary>
    /// Output size returned by the PixelWidth and PixelHeight overrides; CopyPixelsCore reads
    /// base.PixelWidth and base.PixelHeight for the source size instead.
    /// </summary>
    private int _dstWidth;
    private int _dstHeight;

    // For cubic interpolation
    double _cubicB;
    /// <summary>
    /// Read only on the cubic path. Constructors start from B = 0 (the field default) and C = 0.5,
    /// which the plain Cubic case keeps and the spline presets overwrite.
    /// </summary>
    double _cubicC;
    /// <summary>
    /// Chosen in the constructors from WarpInterpolationType; an unmatched value leaves the enum
    /// default. CopyPixelsCore runs cubic or linear warps only for those exact values and nearest
    /// for anything else.
    /// </summary>
    IppiInterpolationType _interpolationType;

    //For the border
    IppiBorderType _borderTypeParam;
    bool _smoothEdgeParam;
    /// <summary>
    /// Up to four per-channel values, all 1.0 by default; CopyPixelsCore passes the first one, the
    /// first three, or the whole array according to channel count.
    /// </summary>
    double[] _borderVal;

    // For the direction
    IppiWarpDirection _wDirection;

    /// <summary>
    /// Set when no usable matrix exists; CopyPixelsCore then zeroes the requested rows and returns,
    /// and the output keeps the source size.
    /// </summary>
    bool _trivial = false;


    /// <summary>
    /// Sets the same defaults as the public constructors but leaves both matrices at their
    /// defaults, the output size at 0 by 0 and _trivial false.
    /// </summary>
    protected WarpPerspectiveBitmap()
        : base()
    {
        _cubicC = 0.5;
        _borderTypeParam = IppiBorderType.ippBorderTransp;
        _smoothEdgeParam = true;
        _borderVal = new double[] { 1.0, 1.0, 1.0, 1.0 }; //White=No information
    }

    // Cubic B parameter
    public double CubicB
    {
        get { return _cubicB; }
        set { _cubicB = value; }
    }

    // Cubic C parameter
    public double CubicC
    {
        get { return _cubicC; }
        set { _cubicC = value; }
    }

    /// <summary>
    /// Passed unchanged to every warp routine; left at the enum default unless set.
    /// </summary>
    public IppiWarpDirection Direction
    {
        get { return _wDirection; }
        set { _wDirection = value; }
    }

    /// <summary>
    /// Corner points are fractions of the source size, in the order top-left, top-right,
    /// bottom-right, bottom-left: on a 200x100 source, topRight (0.9, 0.1) becomes pixel (180, 10).
    /// With canResize the output takes the size of the warped bound.
    /// </summary>
    public WarpPerspectiveBitmap(BitmapSource source,
                                        Point topLeft,
                                        Point topRight,
                                        Point bottomRight,
                                        Point bottomLeft,
                                        WarpInterpolationType interpolationType,
                                        bool canResize = false)
        : base(source)
    {
        _cubicC = 0.5;
        _borderTypeParam = IppiBorderType.ippBorderTransp;
        _smoothEdgeParam = true;
        _borderVal = new double[] { 1.0, 1.0, 1.0, 1.0 }; //White=No information

        double[,] src = new double[4, 2]{{ source.PixelWidth * topLeft.X, source.PixelHeight * topLeft.Y},
                                         { source.PixelWidth * topRight.X, source.PixelHeight * topRight.Y},
                                         { source.PixelWidth * bottomRight.X, source.PixelHeight * bottomRight.Y},
                                         { source.PixelWidth * bottomLeft.X, source.PixelHeight * bottomLeft.Y}};

        double[,] coeffs = new double[3, 3];

        // Asks IPP for the coefficients mapping the source bounds onto the quadrilateral in src;
        // any status other than no-error leaves the bitmap trivial at source size.
        IppStatus result = IPP.GetPerspectiveTransform(source.Bounds(), src, coeffs);

        if ((int)result == (int)IppStatus.ippStsNoErr)
        {
            // Each column of coeffs becomes a matrix row, narrowed to float. coeffs[0..2, 0] fill
            // M11..M13, coeffs[0..2, 1] fill M21..M23, and coeffs[0..2, 2] fill OffsetX, OffsetY
            // and M33, so the matrix is the transpose of the IPP array.
            var mat = HomographyMatrix.Identity;
            mat.M11 = (float)coeffs[0, 0];
            mat.M12 = (float)coeffs[1, 0];
            mat.M13 = (float)coeffs[2, 0];

            mat.M21 = (float)coeffs[0, 1];
            mat.M22 = (float)coeffs[1, 1];
            mat.M23 = (float)coeffs[2, 1];

            mat.OffsetX = (float)coeffs[0, 2];
            mat.OffsetY = (float)coeffs[1, 2];
            mat.M33 = (float)coeffs[2, 2];

            // Cubic keeps B = 0, C = 0.5; Cubic_BSpline uses B = 1, C = 0; Cubic_CatmullRom uses B
            // = 0, C = 0.5; Cubic_B05C03 uses B = 0.5, C = 0.3. This switch runs only after a
            // successful transform, so on failure _interpolationType stays at its default.
            switch (interpolationType)
            {
                case WarpInterpolationType.Nearest:
                    _interpolationType = IppiInterpolationType.ippNearest;
                    break;
                case WarpInterpolationType.Linear:
                    _interpolationType = IppiInterpolationType.ippLinear;
                    break;
                case WarpInterpolationType.Cubic:
                    _interpolationType = IppiInterpolationType.ippCubic;
                    break;
                case WarpInterpolationType.Cubic_BSpline:
                    _interpolationType = IppiInterpolationType.ippCubic;
                    _cubicB = 1.0;
                    _cubicC = 0.0;
                    break;
                case WarpInterpolationType.Cubic_CatmullRom:
                    _interpolationType = IppiInterpolationType.ippCubic;
                    _cubicB = 0.0;
                    _cubicC = 0.5;
                    break;
                case WarpInterpolationType.Cubic_B05C03:
                    _interpolationType = IppiInterpolationType.ippCubic;
                    _cubicB = 0.5;
                    _cubicC = 0.3;
                    break;
                default:
                    break;
            }

            _mat = mat;

            if (canResize)
            {
                // The output size is the rounded-out bound of the source rectangle under the
                // forward matrix; only Width and Height are kept.
                var i = _mat.GetPerspectiveBound(source.Bounds()).AsInt32RectRoundOut();
                _dstWidth = i.Width;
                _dstHeight = i.Height;
            }
            else
            {
                _dstWidth = source.PixelWidth;
                _dstHeight = source.PixelHeight;
            }

            // Calculate the determinant
            var det = _mat.Determinant;
            // Cleared before the check so that only the branches below decide it.
            _trivial = false;

            // A zero determinant has no inverse, so the bitmap becomes trivial and the output size
            // falls back to the source size, replacing any canResize size. Only an exact zero is
            // caught here.
            if(det != 0) // Check singularity
            {
                _matInv = _mat;
                _matInv.Invert();
            }
            else
            {
                _dstWidth = source.PixelWidth;
                _dstHeight = source.PixelHeight;

                // Source is too small to be transformed
                _trivial = true;
            }
        }
        else // Source is too small to be transformed
        {
            _dstWidth = source.PixelWidth;
            _dstHeight = source.PixelHeight;

            _trivial = true;
        }
    }

    /// <summary>
    /// Takes the forward matrix directly and applies the same interpolation mapping, size rule and
    /// singularity check as the corner-point constructor, plus a translation when canResize is set.
    /// </summary>
    public WarpPerspectiveBitmap(BitmapSource source, 
                                 HomographyMatrix coeffs, 
                                 WarpInterpolationType interpolationType, 
                                 bool canResize = false)
        : base(source)
    {
        _cubicC = 0.5;
        _borderTypeParam = IppiBorderType.ippBorderTransp;
        _smoothEdgeParam = true;
        _borderVal = new double[] { 1.0, 1.0, 1.0, 1.0 }; //White=No information

        switch (interpolationType)
        {
            case WarpInterpolationType.Nearest:
                _interpolationType = IppiInterpolationType.ippNearest;
                break;
            case WarpInterpolationType.Linear:
                _interpolationType = IppiInterpolationType.ippLinear;
                break;
            case WarpInterpolationType.Cubic:
                _interpolationType = IppiInterpolationType.ippCubic;
                break;
            case WarpInterpolationType.Cubic_BSpline:
                _interpolationType = IppiInterpolationType.ippCubic;
                _cubicB = 1.0;
                _cubicC = 0.0;
                break;
            case WarpInterpolationType.Cubic_CatmullRom:
                _interpolationType = IppiInterpolationType.ippCubic;
                _cubicB = 0.0;
                _cubicC = 0.5;
                break;
            case WarpInterpolationType.Cubic_B05C03:
                _interpolationType = IppiInterpolationType.ippCubic;
                _cubicB = 0.5;
                _cubicC = 0.3;
                break;
            default:
                break;
        }

        _mat = coeffs;

        if (canResize)
        {
            // The bound of the warped source can start away from the origin. After its size is
            // taken, the matrix is translated by (-i.X, -i.Y) so the content lands inside the
            // output. For a bound at (-30, 12) sized 260 by 140, the output is 260 by 140 and the
            // translation is (30, -12).
            var i = _mat.GetPerspectiveBound(source.Bounds()).AsInt32RectRoundOut();
            _dstWidth = i.Width;
            _dstHeight = i.Height;

            // Translation of (-i.X,-i.Y)
            _mat.Translate(-i.X, -i.Y);
        }
        else
        {
            _dstWidth = source.PixelWidth;
            _dstHeight = source.PixelHeight;
        }

        // Calculate the determinant
        var det = _mat.Determinant;
        _trivial = false;

        if (det != 0) // Check singularity
        {
            // Even with a nonzero determinant, Invert can throw InvalidOperationException; that
            // case is handled like a singular matrix, with the source size and _trivial set.
            try
            {
                _matInv = _mat;
                _matInv.Invert();
            }
            catch (System.InvalidOperationException)
            {
                _dstWidth = source.PixelWidth;
                _dstHeight = source.PixelHeight;

                // Source is too small to be transformed
                _trivial = true;
            }
        }
        else
        {
            _dstWidth = source.PixelWidth;
            _dstHeight = source.PixelHeight;

            // Source is too small to be transformed
            _trivial = true;
        }
    }

    /// <summary>
    /// Reports the output size, which differs from the source size only when canResize produced a
    /// different bound.
    /// </summary>
    public override int PixelWidth
    {
        get
        {
            return _dstWidth;
        }
    }

    public override int PixelHeight
    {
        get
        {
            return _dstHeight;
        }
    }

    public IppiBorderType BorderType
    {
        get { return _borderTypeParam; }
        set { _borderTypeParam = value; }
    }

    public bool SmoothEdge
    {
        get { return _smoothEdgeParam; }
        set { _smoothEdgeParam = value; }
    }

    /// <summary>
    /// The setter keeps the given array; CopyPixelsCore reads its entries on every copy.
    /// </summary>
    public double[] BorderValue
    {
        get { return _borderVal; }
        set { _borderVal = value; }
    }

    /// <summary>
    /// sourceRect is in output coordinates, and buffer holds that rectangle starting at its
    /// top-left, which is why fills use sourceRect.OffsetTo(0, 0). Only channel counts 1, 3 and 4
    /// with 1, 2 or 4 bytes per channel are handled; other formats leave the buffer untouched.
    /// </summary>
    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        // A 1x1 source is copied through unwarped, ahead of the trivial check.
        if ((base.PixelWidth == 1) && (base.PixelHeight == 1))
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            return;
        }

        // Trivial bitmaps yield zero bytes, not white: sourceRect.Height rows of stride bytes are
        // cleared.
        if (_trivial)
        {
            MemoryUtil.ZeroMemory(buffer, sourceRect.Height * stride);
            return;
        }

        // Built from the base size, so this rectangle covers the source extent; it serves both as
        // the full-request test and as the clip for the computed source region.
        var fullDstRect = new Int32Rect(0, 0, base.PixelWidth, base.PixelHeight);
        // Placeholder bound; the full branch replaces it with the complete source bounds and
        // loads the complete source.
        var srcRect = new Int32Rect(-1 << 30, -1 << 30, int.MaxValue, int.MaxValue); //Bounding Rectangle in Src
        IppImage srcBuffer = null;
        // Channel count and bytes per channel select both the fill value and the warp routine;
        // 4-byte channels go to the 32f routines.
        var c = Format.ChannelCount();
        var byteByChannel = Format.BytesPerChannel();

        // A request equal to the full source extent loads the whole source and sets srcRect to
        // that full extent.
        if (sourceRect == fullDstRect)
        {
            srcBuffer = IppImage.Create(Source);
            srcRect = fullDstRect;

            Rect BoundOnSrc;
            IPP.GetPerspectiveBound(sourceRect, out BoundOnSrc, _matInv.ToArray2D());
            Rect ClipedRectOnSrc = BoundOnSrc;
            ClipedRectOnSrc.IntersectsWith(fullDstRect.AsRect());

            Rect BoundOnDst;
            IPP.GetPerspectiveBound(sourceRect, out BoundOnDst, _mat.ToArray2D());
        }
        else
        {
            // For a partial request, the inverse matrix gives the source area that feeds it,
            // rounded out to whole pixels. It is then grown by the interpolation footprint: 1 for
            // nearest, 2 for linear, 3 for cubic or anything else, so a cubic warp gets a wider
            // margin of neighbouring source pixels than a nearest one.
            Rect BoundOnSrc;
            IPP.GetPerspectiveBound(sourceRect, out BoundOnSrc, _matInv.ToArray2D());
            srcRect = BoundOnSrc.AsInt32RectRoundOut();

            if (_interpolationType == IppiInterpolationType.ippLinear)
            {
                srcRect = srcRect.Inflate(2);
            }
            else if (_interpolationType == IppiInterpolationType.ippNearest)
            {
                srcRect = srcRect.Inflate(1);
            }
            else
            {
                srcRect = srcRect.Inflate(3);
            }

            // Clipping to the source extent leaves nothing when the requested output maps entirely
            // outside the source. The request is then filled with the maximum value for its type
            // (255, 65535 or 1.0) and returns without loading any source pixels.
            srcRect = srcRect.Intersect(fullDstRect);
            if (!srcRect.HasArea)
            {
                //Empty Buffer

                if (c == 1)
                {
                    if (byteByChannel == 1)
                    {
                        IPP.Set_8u_C1R(255, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                    else if (byteByChannel == 2)
                    {
                        IPP.Set_16u_C1R(65535, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                    else
                    {
                        IPP.Set_32f_C1R(1.0f, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                }
                else if (c == 3)
                {
                    if (byteByChannel == 1)
                    {
                        byte[] src = new byte[] { 255, 255, 255 };
                        IPP.Set_8u_C3R(src, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                    else if (byteByChannel == 2)
                    {
                        ushort[] src = new ushort[] { 65535, 65535, 65535 };
                        IPP.Set_16u_C3R(src, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                    else
                    {
                        float[] src = new float[] { 1.0f, 1.0f, 1.0f };
                        IPP.Set_32f_C3R(src, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                }
                else if (c == 4)
                {
                    if (byteByChannel == 1)
                    {
                        byte[] src = new byte[] { 255, 255, 255, 255 };
                        IPP.Set_8u_C4R(src, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                    else if (byteByChannel == 2)
                    {
                        ushort[] src = new ushort[] { 65535, 65535, 65535, 65535 };
                        IPP.Set_16u_C4R(src, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                    else
                    {
                        float[] src = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
                        IPP.Set_32f_C4R(src, buffer, stride, sourceRect.OffsetTo(0, 0));
                    }
                }
                
                return;
            }

            // Only the clipped srcRect is copied into the IppImage, and srcRect goes with it into
            // the warp call.
            srcBuffer = IppImage.Create(Source, srcRect);
        }


        // The warp routines get the forward matrix. src_size uses the base (source) size, dst_size
        // uses the output size, and dst_pt with dst_size2 place the requested rectangle within the
        // output.
        double[,] mat = _mat.ToArray2D();

        Int32Size src_size = new Int32Size(base.PixelWidth, base.PixelHeight);
        Int32Size dst_size = new Int32Size(this.PixelWidth, this.PixelHeight);
        Int32Point dst_pt = sourceRect.TopLeft();
        Int32Size dst_size2 = sourceRect.Size();
        // Properties are read once here, so every routine in this call sees the same settings.
        IppiBorderType bordeType = BorderType;
        bool smoothedge = SmoothEdge;

        if (c == 1)
        {
            // Each branch first paints the requested area white and then warps over it. With the
            // default ippBorderTransp, output pixels whose source lies outside the image are left
            // as they are, so they stay white rather than holding earlier buffer contents.
            double[] _BorderVal = BorderValue.Take(1).ToArray();

            if (byteByChannel == 1)
            {
                IPP.Set_8u_C1R(255, buffer, stride, sourceRect.OffsetTo(0, 0));

                if (_interpolationType == IppiInterpolationType.ippCubic)
                    IPP.WarpPerspectiveCubic_8u_C1R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect,
                                                    buffer, dst_size, stride, dst_pt, dst_size2,
                                                    mat, Direction, _cubicB, _cubicC, bordeType, _BorderVal, smoothedge);
                else if (_interpolationType == IppiInterpolationType.ippLinear)
                    IPP.WarpPerspectiveLinear_8u_C1R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect,
                                                     buffer, dst_size, stride, dst_pt, dst_size2,
                                                     mat, Direction, bordeType, _BorderVal, smoothedge);
                else
                    IPP.WarpPerspectiveNearest_8u_C1R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect,
                                                      buffer, dst_size, stride, dst_pt, dst_size2,
                                                      mat, Direction, bordeType, _BorderVal, smoothedge);

            }
            else if (byteByChannel == 2)
            {
                IPP.Set_16u_C1R(65535, buffer, stride, sourceRect.OffsetTo(0, 0));

                if (_interpolationType == IppiInterpolationType.ippCubic)
                    IPP.WarpPerspectiveCubic_16u_C1R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect,
                                                    buffer, dst_size, stride, dst_pt, dst_size2,
                                                    mat, Direction, _cubicB, _cubicC, bordeType, _BorderVal, smoothedge);
                else if (_interpolationType == IppiInterpolationType.ippLinear)
                    IPP.WarpPerspectiveLinear_16u_C1R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect,
                                                     buffer, dst_size, stride, dst_pt, dst_size2,
                                                     mat, Direction, bordeType, _BorderVal, smoothedge);
                else
                    IPP.WarpPerspectiveNearest_16u_C1R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect,
                                                      buffer, dst_size, stride, dst_pt, dst_size2,
                                                      mat, Direction, bordeType, _BorderVal, smoothedge);

            }
            else if (byteByChannel == 4)
            {
                // Four-byte channels are handled as 32-bit float, with 1.0 as white.
                IPP.Set_32f_C1R(1.0f, buffer, stride, sourceRect.OffsetTo(0, 0));
                if (_interpolationType == IppiInterpolationType.ippCubic)
                    IPP.WarpPerspectiveCubic_32f_C1R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect,
                                                    buffer, dst_size, stride, dst_pt, dst_size2,
                                                    mat, Direction, _cubicB, _cubicC, bordeType, _BorderVal, smoothedge);
                else if (_interpolationType == IppiInterpolationType.ippLinear)
                    IPP.WarpPerspectiveLinear_32f_C1R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect,
                                                     buffer, dst_size, stride, dst_pt, dst_size2,
                                                     mat, Direction, bordeType, _BorderVal, smoothedge);
                else
                    IPP.WarpPerspectiveNearest_32f_C1R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect,
                                                      buffer, dst_size, stride, dst_pt, dst_size2,
                                                      mat, Direction, bordeType, _BorderVal, smoothedge);
            }
        }
        else if (c == 3)
        {
            // Three-channel formats take the first three border values; the fourth default entry
            // is dropped.
            double[] _BorderVal = BorderValue.Take(3).ToArray();

            if (byteByChannel == 1)
            {
                byte[] src = new byte[] { 255, 255, 255 };
                IPP.Set_8u_C3R(src, buffer, stride, sourceRect.OffsetTo(0, 0));

                if (_interpolationType == IppiInterpolationType.ippCubic)
                    IPP.WarpPerspectiveCubic_8u_C3R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                    buffer, dst_size, stride, dst_pt, dst_size2, 
                                                    mat, Direction, _cubicB, _cubicC, bordeType, _BorderVal, smoothedge);
                else if (_interpolationType == IppiInterpolationType.ippLinear)
                    IPP.WarpPerspectiveLinear_8u_C3R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                     buffer, dst_size, stride, dst_pt, dst_size2, 
                                                     mat, Direction, bordeType, _BorderVal, smoothedge);
                else
                    IPP.WarpPerspectiveNearest_8u_C3R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                      buffer, dst_size, stride, dst_pt, dst_size2, 
                                                      mat, Direction, bordeType, _BorderVal, smoothedge);
            }
            else if (byteByChannel == 2)
            {
                ushort[] src = new ushort[] { 65535, 65535, 65535 };
                IPP.Set_16u_C3R(src, buffer, stride, sourceRect.OffsetTo(0, 0));

                if (_interpolationType == IppiInterpolationType.ippCubic)
                    IPP.WarpPerspectiveCubic_16u_C3R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                     buffer, dst_size, stride, dst_pt, dst_size2, 
                                                     mat, Direction, _cubicB, _cubicC, bordeType, _BorderVal, smoothedge);
                else if (_interpolationType == IppiInterpolationType.ippLinear)
                    IPP.WarpPerspectiveLinear_16u_C3R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                      buffer, dst_size, stride, dst_pt, dst_size2, 
                                                      mat, Direction, bordeType, _BorderVal, smoothedge);
                else
                    IPP.WarpPerspectiveNearest_16u_C3R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                       buffer, dst_size, stride, dst_pt, dst_size2, 
                                                       mat, Direction, bordeType, _BorderVal, smoothedge);
            }
            else if (byteByChannel == 4)
            {
                float[] src = new float[] { 1.0f, 1.0f, 1.0f };
                IPP.Set_32f_C3R(src, buffer, stride, sourceRect.OffsetTo(0, 0));

                if (_interpolationType == IppiInterpolationType.ippCubic)
                    IPP.WarpPerspectiveCubic_32f_C3R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                     buffer, dst_size, stride, dst_pt, dst_size2, 
                                                     mat, Direction, _cubicB, _cubicC, bordeType, _BorderVal, smoothedge);
                else if (_interpolationType == IppiInterpolationType.ippLinear)
                    IPP.WarpPerspectiveLinear_32f_C3R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                      buffer, dst_size, stride, dst_pt, dst_size2, 
                                                      mat, Direction, bordeType, _BorderVal, smoothedge);
                else
                    IPP.WarpPerspectiveNearest_32f_C3R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                       buffer, dst_size, stride, dst_pt, dst_size2, 
                                                       mat, Direction, bordeType, _BorderVal, smoothedge);
            }
        }
        else if (c == 4)
        {
            // Four-channel formats pass the whole array, so its length is whatever BorderValue
            // holds.
            double[] _BorderVal = BorderValue;

            if (byteByChannel == 1)
            {
                byte[] src = new byte[] { 255, 255, 255, 255 };
                IPP.Set_8u_C4R(src, buffer, stride, sourceRect.OffsetTo(0, 0));

                if (_interpolationType == IppiInterpolationType.ippCubic)
                    IPP.WarpPerspectiveCubic_8u_C4R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                    buffer, dst_size, stride, dst_pt, dst_size2, 
                                                    mat, Direction, _cubicB, _cubicC, bordeType, _BorderVal, smoothedge);
                else if (_interpolationType == IppiInterpolationType.ippLinear)
                    IPP.WarpPerspectiveLinear_8u_C4R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                     buffer, dst_size, stride, dst_pt, dst_size2, 
                                                     mat, Direction, bordeType, _BorderVal, smoothedge);
                else
                    IPP.WarpPerspectiveNearest_8u_C4R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                      buffer, dst_size, stride, dst_pt, dst_size2, 
                                                      mat, Direction, bordeType, _BorderVal, smoothedge);
            }
            else if (byteByChannel == 2)
            {
                ushort[] src = new ushort[] { 65535, 65535, 65535, 65535 };
                IPP.Set_16u_C4R(src, buffer, stride, sourceRect.OffsetTo(0, 0));

                if (_interpolationType == IppiInterpolationType.ippCubic)
                    IPP.WarpPerspectiveCubic_16u_C4R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                     buffer, dst_size, stride, dst_pt, dst_size2, 
                                                     mat, Direction, _cubicB, _cubicC, bordeType, _BorderVal, smoothedge);
                else if (_interpolationType == IppiInterpolationType.ippLinear)
                    IPP.WarpPerspectiveLinear_16u_C4R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                      buffer, dst_size, stride, dst_pt, dst_size2, 
                                                      mat, Direction, bordeType, _BorderVal, smoothedge);
                else
                    IPP.WarpPerspectiveNearest_16u_C4R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                       buffer, dst_size, stride, dst_pt, dst_size2, 
                                                       mat, Direction, bordeType, _BorderVal, smoothedge);
            }
            else if (byteByChannel == 4)
            {
                float[] src = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
                IPP.Set_32f_C4R(src, buffer, stride, sourceRect.OffsetTo(0, 0));

                if (_interpolationType == IppiInterpolationType.ippCubic)
                    IPP.WarpPerspectiveCubic_32f_C4R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                     buffer, dst_size, stride, dst_pt, dst_size2, 
                                                     mat, Direction, _cubicB, _cubicC, bordeType, _BorderVal, smoothedge);
                else if (_interpolationType == IppiInterpolationType.ippLinear)
                    IPP.WarpPerspectiveLinear_32f_C4R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                      buffer, dst_size, stride, dst_pt, dst_size2, 
                                                      mat, Direction, bordeType, _BorderVal, smoothedge);
                else
                    IPP.WarpPerspectiveNearest_32f_C4R((nint)srcBuffer, src_size, srcBuffer.Stride, srcRect, 
                                                       buffer, dst_size, stride, dst_pt, dst_size2, 
                                                       mat, Direction, bordeType, _BorderVal, smoothedge);
            }
        }

        // srcBuffer is non-null here: both paths that reach this point create it, and the
        // empty-region path has already returned.
        srcBuffer.Dispose();
    }
}

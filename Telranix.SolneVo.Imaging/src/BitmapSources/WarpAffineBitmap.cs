/*
 * Produces a bitmap whose pixels are the source bitmap warped by a 2x3 affine transform, rendered
 * on demand for each requested region. The constructor turns a WPF Matrix or a coefficient array
 * into row-major coefficients. It maps the chosen interpolation mode onto a native interpolation
 * type plus cubic B and C parameters. When resizing is allowed, it also shifts the translation so
 * the whole warped image starts at the origin and sizes the output to fit. CopyPixelsCore maps
 * each requested output rectangle back to the source region it needs, loads only that region
 * padded for the interpolation kernel, and calls the warp routine that matches channel count,
 * channel depth and interpolation.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class WarpAffineBitmap : ChainedBitmap
{
    // important: row major; Web or .NET convention; subtle difference with OpenCV convention
    // m11, m12, Tx
    // m21, m22, Ty
    private double[,] mCoeffs;
    /// <summary>
    /// Output size in pixels, either the fitted bound computed in the constructor or the source
    /// size; PixelWidth and PixelHeight report these values unchanged.
    /// </summary>
    private int mWidth;
    private int mHeight;
    /// <summary>
    /// Native interpolation kind; every cubic variant becomes ippCubic and the variants differ only
    /// in mCubicB and mCubicC.
    /// </summary>
    private IppiInterpolationType mInterpolationType;
    /// <summary>
    /// Cubic filter parameters, passed only to the cubic warp calls; B stays 0 unless a cubic
    /// variant or the CubicB setter changes it.
    /// </summary>
    private double mCubicB;
    private double mCubicC;
    private IppiBorderType mBorderType;
    private bool mSmoothEdge;
    /// <summary>
    /// Per-channel fill values, four by default; CopyPixelsCore uses only as many as the pixel
    /// format has channels.
    /// </summary>
    private double[] mBorderValue;
    /// <summary>
    /// Left at its default by the constructors; it goes both to the source-region calculation and
    /// to every warp call, so both apply mCoeffs the same way.
    /// </summary>
    private IppiWarpDirection mDirection;


    /// <summary>
    /// A WPF Matrix transforms row vectors (x' = x*M11 + y*M21 + OffsetX, y' = x*M12 + y*M22 +
    /// OffsetY), so M21 and M12 swap places to give the column-vector layout of mCoeffs. For
    /// example M11=0, M12=1, M21=-1, M22=0 gives rows [0, -1, Tx] and [1, 0, Ty], and the point
    /// (1,0) maps to (0,1) in both forms.
    /// </summary>
    public static double[,] GetAffineCoeffs(Matrix m)
    {
        double[,] coeffs = new double[2, 3];
        coeffs[0, 0] = m.M11;
        coeffs[0, 1] = m.M21;
        coeffs[0, 2] = 0;
        coeffs[1, 0] = m.M12;
        coeffs[1, 1] = m.M22;
        coeffs[1, 2] = 0;
        // The third column of each row carries the matrix offsets as the translation.
        coeffs[0, 2] = m.OffsetX;
        coeffs[1, 2] = m.OffsetY;
        return coeffs;
    }

    /// <summary>
    /// Leaves every field at its default, so mCoeffs and mBorderValue stay null until CopyCore or a
    /// subclass fills them.
    /// </summary>
    protected WarpAffineBitmap()
    {
    }

    /// <summary>
    /// The matrix is turned into coefficients by GetAffineCoeffs.
    /// </summary>
    public WarpAffineBitmap(BitmapSource source, Matrix matrix, WarpInterpolationType interpolationType = WarpInterpolationType.Linear, bool canResize = true)
        : this(source, GetAffineCoeffs(matrix), interpolationType, canResize)
    {
    }

    /// <summary>
    /// Output size is fixed here, once; changing interpolation or border settings later does not
    /// change PixelWidth or PixelHeight.
    /// </summary>
    public WarpAffineBitmap(BitmapSource source, double[,] coeffs, WarpInterpolationType interpolationType, bool canResize = true) : base(source)
    {
        mCoeffs = new double[2, 3]; //corresponding https://en.wikipedia.org/wiki/Affine_transformation#/media/File:2D_affine_transformation_matrix.svg (one can prefer to start coeffs at index [1,1]
        // C starts at 0.5 and B keeps its default of 0, so plain Cubic ends up with the same
        // parameters as Cubic_CatmullRom.
        mCubicC = 0.5;
        // Defaults are a transparent border type, four zero fill values, and edge smoothing off.
        mBorderType = IppiBorderType.ippBorderTransp;
        mBorderValue = new double[4];
        mCoeffs = coeffs;
        switch (interpolationType)
        {
            case WarpInterpolationType.Nearest:
                mInterpolationType = IppiInterpolationType.ippNearest;
                break;
            case WarpInterpolationType.Linear:
                mInterpolationType = IppiInterpolationType.ippLinear;
                break;
            case WarpInterpolationType.Cubic:
                mInterpolationType = IppiInterpolationType.ippCubic;
                break;
            // B=1, C=0 is the cubic B-spline of the Mitchell-Netravali family, which smooths
            // rather than passing exactly through the sample values.
            case WarpInterpolationType.Cubic_BSpline:
                mInterpolationType = IppiInterpolationType.ippCubic;
                mCubicB = 1;
                mCubicC = 0;
                break;
            case WarpInterpolationType.Cubic_CatmullRom:
                mInterpolationType = IppiInterpolationType.ippCubic;
                mCubicB = 0;
                mCubicC = 0.5;
                break;
            case WarpInterpolationType.Cubic_B05C03:
                mInterpolationType = IppiInterpolationType.ippCubic;
                mCubicB = 0.5;
                mCubicC = 0.3;
                break;
        }

        // The translation is shifted by the bound's X and Y so the warped image's top-left lands
        // at (0,0), and the size spans the bound with fractional edges rounded outward. For
        // example, a bound from X=2.3 to Right=10.6 gives a width of 11 - 2 = 9 and subtracts 2.3
        // from Tx, so the content covers 0 to 8.3. A bound at X=-40 adds 40 to Tx instead.
        if (canResize)
        {
            Rect resize;
            IPP.GetAffineBound(source.Bounds(), out resize, mCoeffs);
            mCoeffs[0, 2] -= resize.X;
            mCoeffs[1, 2] -= resize.Y;
            mWidth = (int)System.Math.Ceiling(resize.Right) - (int)System.Math.Floor(resize.Left);
            mHeight = (int)System.Math.Ceiling(resize.Bottom) - (int)System.Math.Floor(resize.Top);
        }
        else
        {
            // Without resizing, the output keeps the source size, so warped content that falls
            // outside it is cut off.
            mWidth = source.PixelWidth;
            mHeight = source.PixelHeight;
        }
    }

    /// <summary>
    /// Setting CubicB or CubicC after construction replaces the values chosen by the interpolation
    /// variant; only the cubic warp calls read them.
    /// </summary>
    public double CubicB
    {
        get => mCubicB;
        set => mCubicB = value;
    }

    public double CubicC
    {
        get => mCubicC;
        set => mCubicC = value;
    }

    public override int PixelWidth => mWidth;
    public override int PixelHeight => mHeight;

    /// <summary>
    /// Base state is copied first, then the two arrays are cloned so the copy and the original do
    /// not share coefficients or fill values.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var other = (WarpAffineBitmap)sourceBitmap;
        mCoeffs = (double[,])other.mCoeffs.Clone();
        mWidth = other.mWidth;
        mHeight = other.mHeight;
        mInterpolationType = other.mInterpolationType;
        mCubicB = other.mCubicB;
        mCubicC = other.mCubicC;
        mBorderType = other.mBorderType;
        mSmoothEdge = other.mSmoothEdge;
        mBorderValue = (double[])other.mBorderValue.Clone();
        mDirection = other.mDirection;
    }


    public IppiBorderType BorderType
    {
        get => mBorderType;
        set => mBorderType = value;
    }

    public bool SmoothEdge
    {
        get => mSmoothEdge;
        set => mSmoothEdge = value;
    }

    /// <summary>
    /// The getter hands out the live array, so writing into it affects later renders; a null array
    /// would make the Take call in CopyPixelsCore and the Clone in CopyCore throw.
    /// </summary>
    public double[] BorderValue
    {
        get => mBorderValue;
        set => mBorderValue = value;
    }

    public IppiWarpDirection Direction
    {
        get => mDirection;
        set => mDirection = value;
    }


    /// <summary>
    /// Renders one rectangle of this bitmap's output. Despite its name, sourceRect is in output
    /// coordinates: offset and targetSize describe it, and destinationSize is the full output size.
    /// </summary>
    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        int c = Format.ChannelCount();
        int b = Format.BytesPerChannel();

        Int32Size sourceSize = new Int32Size(Source.PixelWidth, Source.PixelHeight);
        Int32Size destinationSize = new Int32Size(PixelWidth, PixelHeight);
        Int32Point offset = sourceRect.TopLeft();
        Int32Size targetSize = sourceRect.Size();
        // Take yields at most c values, so extra entries are ignored and a shorter array gives
        // fewer fill values than channels.
        double[] borderValue = BorderValue.Take(c).ToArray();
        //remap rect to source image 
        Int32Rect source;
        // Finds the source rectangle that the requested output tile maps back to under mCoeffs and
        // Direction, so only that part of the source needs to be read.
        IPP.GetAffineSrcRoi(sourceSize, mCoeffs, Direction, offset, targetSize, out source);
        // Pads the region for the interpolation footprint. Linear reads a 2x2 neighbourhood, so
        // one pixel per side is enough; cubic reads 4x4, so it needs two; nearest needs none.
        if (mInterpolationType == IppiInterpolationType.ippLinear)
        {
            source = source.Inflate(1, 1, 1, 1);
        }
        else if (mInterpolationType != IppiInterpolationType.ippNearest)
        {
            source = source.Inflate(2, 2, 2, 2);
        }
        // Clipping to the source keeps the padding in range; near the top-left edge, a padded
        // region starting at (-2,-2) is cut back to start at (0,0).
        source = source.Intersect(sourceSize);

        // Only the clipped region is loaded, so a small tile reads a small part of the source
        // rather than the whole image.
        IppImage s = IppImage.Create(Source, source);

        // The negative offsets move the pointer back to where pixel (0,0) of the full source would
        // be. The warp can then work in full-source coordinates with sourceSize while only the
        // loaded region is read.
        nint src = s.FastGetBuffer(-source.X, -source.Y);
        // Dispatch is by channel count (1, 3 or 4) and bytes per channel (1, 2 or 4, mapped to the
        // 8u, 16u and 32f routines); any other combination calls no warp and leaves the buffer
        // untouched.
        if (c == 1)
        {
            if (b == 1)
            {
                // Only the cubic routines take mCubicB and mCubicC; any type that is neither cubic
                // nor linear falls through to the nearest-neighbour routine.
                if (mInterpolationType == IppiInterpolationType.ippCubic)
                {
                    IPP.WarpAffineCubic_8u_C1R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, mCubicB, mCubicC, BorderType, borderValue,
                        mSmoothEdge);
                }
                else if (mInterpolationType == IppiInterpolationType.ippLinear)
                {
                    IPP.WarpAffineLinear_8u_C1R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
                else
                {
                    IPP.WarpAffineNearest_8u_C1R(src, sourceSize, s.Stride, buffer, destinationSize, stride, offset,
                        targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
            }
            else if (b == 2)
            {
                if (mInterpolationType == IppiInterpolationType.ippCubic)
                {
                    IPP.WarpAffineCubic_16u_C1R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, mCubicB, mCubicC, BorderType, borderValue,
                        mSmoothEdge);
                }
                else if (mInterpolationType == IppiInterpolationType.ippLinear)
                {
                    IPP.WarpAffineLinear_16u_C1R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
                else
                {
                    IPP.WarpAffineNearest_16u_C1R(src, sourceSize, s.Stride, buffer, destinationSize, stride, offset,
                        targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
            }
            else if (b == 4)
            {
                // Four bytes per channel is handled as 32-bit float data.
                if (mInterpolationType == IppiInterpolationType.ippCubic)
                {
                    IPP.WarpAffineCubic_32f_C1R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, mCubicB, mCubicC, BorderType, borderValue,
                        mSmoothEdge);
                }
                else if (mInterpolationType == IppiInterpolationType.ippLinear)
                {
                    IPP.WarpAffineLinear_32f_C1R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
                else
                {
                    IPP.WarpAffineNearest_32f_C1R(src, sourceSize, s.Stride, buffer, destinationSize, stride, offset,
                        targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
            }
        }
        else if (c == 3)
        {
            // Three-channel formats follow the same depth and interpolation pattern as the
            // single-channel branch, using the C3R routines.
            if (b == 1)
            {
                if (mInterpolationType == IppiInterpolationType.ippCubic)
                {
                    IPP.WarpAffineCubic_8u_C3R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, mCubicB, mCubicC, BorderType, borderValue,
                        mSmoothEdge);
                }
                else if (mInterpolationType == IppiInterpolationType.ippLinear)
                {
                    IPP.WarpAffineLinear_8u_C3R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
                else
                {
                    IPP.WarpAffineNearest_8u_C3R(src, sourceSize, s.Stride, buffer, destinationSize, stride, offset,
                        targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
            }
            else if (b == 2)
            {
                if (mInterpolationType == IppiInterpolationType.ippCubic)
                {
                    IPP.WarpAffineCubic_16u_C3R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, mCubicB, mCubicC, BorderType, borderValue,
                        mSmoothEdge);
                }
                else if (mInterpolationType == IppiInterpolationType.ippLinear)
                {
                    IPP.WarpAffineLinear_16u_C3R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
                else
                {
                    IPP.WarpAffineNearest_16u_C3R(src, sourceSize, s.Stride, buffer, destinationSize, stride, offset,
                        targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
            }
            else if (b == 4)
            {
                if (mInterpolationType == IppiInterpolationType.ippCubic)
                {
                    IPP.WarpAffineCubic_32f_C3R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, mCubicB, mCubicC, BorderType, borderValue,
                        mSmoothEdge);
                }
                else if (mInterpolationType == IppiInterpolationType.ippLinear)
                {
                    IPP.WarpAffineLinear_32f_C3R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
                else
                {
                    IPP.WarpAffineNearest_32f_C3R(src, sourceSize, s.Stride, buffer, destinationSize, stride, offset,
                        targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
            }
        }
        else if (c == 4)
        {
            // Four-channel formats use the C4R routines, with the same fill-value list trimmed to
            // four entries.
            if (b == 1)
            {
                if (mInterpolationType == IppiInterpolationType.ippCubic)
                {
                    IPP.WarpAffineCubic_8u_C4R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, mCubicB, mCubicC, BorderType, borderValue,
                        mSmoothEdge);
                }
                else if (mInterpolationType == IppiInterpolationType.ippLinear)
                {
                    IPP.WarpAffineLinear_8u_C4R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
                else
                {
                    IPP.WarpAffineNearest_8u_C4R(src, sourceSize, s.Stride, buffer, destinationSize, stride, offset,
                        targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
            }
            else if (b == 2)
            {
                if (mInterpolationType == IppiInterpolationType.ippCubic)
                {
                    IPP.WarpAffineCubic_16u_C4R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, mCubicB, mCubicC, BorderType, borderValue,
                        mSmoothEdge);
                }
                else if (mInterpolationType == IppiInterpolationType.ippLinear)
                {
                    IPP.WarpAffineLinear_16u_C4R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
                else
                {
                    IPP.WarpAffineNearest_16u_C4R(src, sourceSize, s.Stride, buffer, destinationSize, stride, offset,
                        targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
            }
            else if (b == 4)
            {
                if (mInterpolationType == IppiInterpolationType.ippCubic)
                {
                    IPP.WarpAffineCubic_32f_C4R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, mCubicB, mCubicC, BorderType, borderValue,
                        mSmoothEdge);
                }
                else if (mInterpolationType == IppiInterpolationType.ippLinear)
                {
                    IPP.WarpAffineLinear_32f_C4R(src, sourceSize, s.Stride,
                        buffer, destinationSize, stride,
                        offset, targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
                else
                {
                    IPP.WarpAffineNearest_32f_C4R(src, sourceSize, s.Stride, buffer, destinationSize, stride, offset,
                        targetSize, mCoeffs, mDirection, BorderType, borderValue, mSmoothEdge);
                }
            }
        }

        // The loaded source region is released once the warp has written into the caller's buffer.
        s.Dispose();
    }
}

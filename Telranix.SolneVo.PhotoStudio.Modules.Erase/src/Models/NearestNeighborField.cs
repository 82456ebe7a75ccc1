using System;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

/// <summary>
/// Nearest neighbor field, which is an approximate correspondence map that contains, for
/// every voxel in image A, the offsets to the most similar voxel in image B.
/// The similarity measure is sum-of-squared-differences of patches centered at both
/// the voxels in A and the respective voxels in B.
/// </summary>
public partial class NearestNeighborField
{
    private Random _rnd = new();
    private int _patchDiamater;
    private int _boundedWidth;
    private int _boundedHeight;
    private IppImage _src;
    private IppImage _dst;
    private IppImage _mask;
    internal IppImage dilatedMask;
    private IppImage _scaledDistances;
    private Int32Rect _maskBounds;
    private Int32Rect _sourceBounds;
    private int _skipPels;
    private int _skip;

    #region Addressors, etc.

    private int Width => _boundedWidth;

    private int Height => _boundedHeight;

    private int BoundedWidth => _boundedWidth;

    private int BoundedHeight => _boundedHeight;

    /// <summary>
    /// Builds a copy of the mask grown by the patch size, so that pixels whose patch touches the
    /// selection also count as masked. The structuring element is a (4r+1) square with only its
    /// lower-right (2r+1) quadrant set, so the anchor is at one corner of the set block. With r =
    /// 2, the kernel is 9x9 and cells 4..8 are set on both axes.
    /// </summary>
    private IppImage Dilate(IppImage mask, int radius)
    {
        IppImage dilatedImage = new(
            mask.Width,
            mask.Height,
            mask.Format,
        new Int32Thickness() /* none */, true, "1");
        // Equals 2r: the "+ 1 - 1" cancels out. This value is used both as the offset of the set
        // quadrant and as its last index.
        int diameter = 2 * radius + 1 - 1;
        Int32Size dilateMaskSize = new(diameter * 2 + 1, diameter * 2 + 1);
        byte[,] dilateMask = new byte[dilateMaskSize.Width, dilateMaskSize.Height];
        for (int ydm = 0; ydm <= diameter; ++ydm)
        {
            for (int xdm = 0; xdm <= diameter; ++xdm)
            {
                dilateMask[diameter + xdm, diameter + ydm] = 1;
            }
        }

        // Pixels outside the image are read as 0, so the image border does not grow the mask.
        IPP.DilateBorder_8u_C1R(
            mask, mask.Stride, dilatedImage, dilatedImage.Stride, mask.Bounds,
            dilateMask, dilateMaskSize, IppiBorderType.Constant, 0);
        return dilatedImage;
    }

    /// <summary>
    /// Returns the smallest rectangle containing all of the pixels in the source mask that are
    /// marked as being selected.
    /// </summary>
    /// <param name="mask">The mask.</param>
    /// <returns>
    /// An integer rectangle that contains the bounding rectangle of all of the pixels in the source
    /// mask that are marked as being selected.
    /// </returns>
    public unsafe Int32Rect GetBoundingBox(IppImage mask)
    {
        int xmin = int.MaxValue;
        int ymin = int.MaxValue;
        int xmax = 0;
        int ymax = 0;
        for (int yy = 0; yy < mask.Height; ++yy)
        {
            byte* row = (byte*)mask[yy];
            for (int xx = 0; xx < mask.Width; ++xx)
            {
                if (*row++ > 127)
                {
                    if (yy < ymin)
                    {
                        ymin = yy;
                    }

                    if (yy > ymax)
                    {
                        ymax = yy;
                    }

                    if (xx < xmin)
                    {
                        xmin = xx;
                    }

                    if (xx > xmax)
                    {
                        xmax = xx;
                    }
                }
            }
        }

        // Width and height are inclusive. For example, xmin 3 and xmax 7 give a width of 5.
        return new Int32Rect(xmin, ymin, xmax - xmin + 1, ymax - ymin + 1);
    }

    #endregion

    #region Construction and initialization

    /// <summary>
    /// Constructor with a target image and a source image, and a mask region.
    /// </summary>
    /// <param name="src">Source image - RGBA 8-bit.</param>
    /// <param name="dst">Target image - RGBA 8-bit.</param>
    /// <param name="mask">Mask of the pixels that must be reconstructed.</param>
    /// <param name="radius">Radius of patch.</param>
    public NearestNeighborField(IppImage src, IppImage dst, IppImage mask, int radius)
    {
        _src = src;
        _dst = dst;
        _patchDiamater = radius * 2 + 1;
        _mask = mask;
        dilatedMask = Dilate(mask, radius);
        _boundedWidth = _src.Width - 2 * radius;
        _boundedHeight = _src.Height - 2 * radius;
        _scaledDistances =
            new IppImage(_boundedWidth, _boundedHeight, IppFormat.S32Gray, new Int32Thickness() /* none */, true,
                "1");
        int bpc = IPP.GetBytesPerChannel(_src.Format);
        // These values are in channel units, not bytes. They move a pointer from the end of one
        // patch row to the start of the next. For RGBA8 with a stride of 400 and a diameter of 5,
        // the step is (400 - 20) / 1 = 380.
        _skipPels = (_src.Stride - _patchDiamater * _src.BytesPerPixel) / bpc;
        _skip = (_dst.Stride - _patchDiamater * _dst.BytesPerPixel) / bpc;

        _maskBounds = GetBoundingBox(mask);
        // The mask bounds are grown by r on the left and top. The result is then clipped to the
        // image shrunk by r on the right and bottom, so that a patch corner stays inside the
        // image.
        _sourceBounds = _maskBounds.Inflate(radius, radius, 0, 0).Intersect(mask.Bounds.Inflate(0, 0, -radius, -radius));
    }

    /// <summary>
    /// Initializes a new NNF from a smaller level in the Gaussian pyramid.
    /// </summary>
    /// <param name="nnf">NNF from a smaller level in the Gaussian pyramid.</param>
    public void Initialize(NearestNeighborField nnf)
    {
        // The coarser level is scaled up with nearest-neighbor sampling into this level's grid.
        // InitializeScaleDistances must then run, because the copied values belong to the smaller
        // level.
        IPP.Resize_16u(nnf._scaledDistances, nnf._scaledDistances.Size, nnf._scaledDistances.Stride,
            _scaledDistances, _scaledDistances.Size, _scaledDistances.Stride, new Int32Point(0, 0), _scaledDistances.Size,
            2, IppiInterpolationType.Nearest,
            1.0f / 3.0f, 1.0f / 3.0f, 3, IppiBorderType.Replicate);
        InitializeScaleDistances();
    }

    #endregion

    /// <summary>
    /// Tests the dilated mask, not the raw one. A position is treated as unknown if any pixel in
    /// its patch is selected.
    /// </summary>
    private unsafe bool IsMaskSet(int x, int y)
    {
        byte* maskValue = (byte*)dilatedMask[x, y];
        return *maskValue > 127;
    }

    /// <summary>
    /// Each of these overloads sums squared differences over the first three channels of each pixel
    /// in a (2r+1)-square patch. The pointer steps over the fourth channel of each pixel, and the
    /// skip values move it to the start of the next row.
    /// </summary>
    private unsafe uint DistRgb(ushort* a, ushort* b)
    {
        ulong dist = 0;
        for (int ya = 0; ya < _patchDiamater; ++ya)
        {
            for (int xa = 0; xa < _patchDiamater; ++xa)
            {
                long diffR = (*a++) - (*b++);
                long diffG = (*a++) - (*b++);
                long diffB = (*a++) - (*b++);
                a++;
                b++;
                dist += (ulong)(diffR * diffR + diffG * diffG + diffB * diffB);
            }

            a += _skipPels;
            b += _skip;
        }

        return (uint)Math.Min(dist, uint.MaxValue);
    }

    private unsafe uint DistRgb(byte* a, byte* b)
    {
        uint dist = 0;
        for (int ya = 0; ya < _patchDiamater; ++ya)
        {
            for (int xa = 0; xa < _patchDiamater; ++xa)
            {
                int diffR = (*a++) - (*b++);
                int diffG = (*a++) - (*b++);
                int diffB = (*a++) - (*b++);
                a++;
                b++;
                dist += (uint)(diffR * diffR + diffG * diffG + diffB * diffB);
            }

            a += _skipPels;
            b += _skip;
        }

        return dist;
    }

    /// <summary>
    /// Single-channel version. It advances one value per pixel.
    /// </summary>
    private unsafe uint DistIntensity(ushort* a, ushort* b)
    {
        uint dist = 0;
        for (int ya = 0; ya < _patchDiamater; ++ya)
        {
            for (int xa = 0; xa < _patchDiamater; ++xa)
            {
                int diffR = (*a++) - (*b++);
                dist += (uint)(diffR * diffR);
            }

            a += _skipPels;
            b += _skip;
        }

        return dist;
    }

    private unsafe uint DistIntensity(byte* a, byte* b)
    {
        uint dist = 0;

        for (int ya = 0; ya < _patchDiamater; ++ya)
        {
            for (int xa = 0; xa < _patchDiamater; ++xa)
            {
                int diffR = (*a++) - (*b++);
                dist += (uint)(diffR * diffR);
            }

            a += _skipPels;
            b += _skip;
        }

        return dist;
    }

    /// <summary>
    /// Checked only after each full row, so the returned value can exceed maxDist. Callers only
    /// need to know that it is not smaller than maxDist.
    /// </summary>
    private unsafe uint DistRgb(ushort* a, ushort* b, uint maxDist)
    {
        ulong dist = 0;
        for (int ya = 0; ya < _patchDiamater; ++ya)
        {
            for (int xa = 0; xa < _patchDiamater; ++xa)
            {
                long diffR = (*a++) - (*b++);
                long diffG = (*a++) - (*b++);
                long diffB = (*a++) - (*b++);
                a++;
                b++;
                dist += (ulong)(diffR * diffR + diffG * diffG + diffB * diffB);
            }

            if (dist >= maxDist)
            {
                return (uint)Math.Min(dist, uint.MaxValue);
            }

            a += _skipPels;
            b += _skip;
        }

        return (uint)Math.Min(dist, uint.MaxValue);
    }

    private unsafe uint DistRgb(byte* a, byte* b, uint maxDist)
    {
        uint dist = 0;
        for (int ya = 0; ya < _patchDiamater; ++ya)
        {
            for (int xa = 0; xa < _patchDiamater; ++xa)
            {
                int diffR = (*a++) - (*b++);
                int diffG = (*a++) - (*b++);
                int diffB = (*a++) - (*b++);
                a++;
                b++;
                dist += (uint)(diffR * diffR + diffG * diffG + diffB * diffB);
            }

            if (dist >= maxDist)
            {
                return dist;
            }

            a += _skipPels;
            b += _skip;
        }

        return dist;
    }

    private unsafe uint DistIntensity(ushort* a, ushort* b, uint maxDist)
    {
        uint dist = 0;
        for (int ya = 0; ya < _patchDiamater; ++ya)
        {
            for (int xa = 0; xa < _patchDiamater; ++xa)
            {
                int diffR = (*a++) - (*b++);
                dist += (uint)(diffR * diffR);
            }

            if (dist >= maxDist)
            {
                return dist;
            }

            a += _skipPels;
            b += _skip;
        }

        return dist;
    }

    private unsafe uint DistIntensity(byte* a, byte* b, uint maxDist)
    {
        uint dist = 0;
        for (int ya = 0; ya < _patchDiamater; ++ya)
        {
            for (int xa = 0; xa < _patchDiamater; ++xa)
            {
                int diffR = (*a++) - (*b++);
                dist += (uint)(diffR * diffR);
            }

            if (dist >= maxDist)
            {
                return dist;
            }

            a += _skipPels;
            b += _skip;
        }

        return dist;
    }

    /// <summary>
    /// Picks the distance routine from the source format. Any format other than the three named
    /// ones is read as 16-bit single-channel.
    /// </summary>
    private unsafe uint CompareColor(int x1, int y1, int x2, int y2, uint maxDist)
    {
        uint dist;
        if (_src.Format == IppFormat.Rgba8u)
        {
            dist = DistRgb((byte*)_src[x1, y1], (byte*)_dst[x2, y2], maxDist);
        }
        else if (_src.Format == IppFormat.Rgba16u)
        {
            dist = DistRgb((ushort*)_src[x1, y1], (ushort*)_dst[x2, y2], maxDist);
        }
        else if (_src.Format == IppFormat.Gray8u)
        {
            dist = DistIntensity((byte*)_src[x1, y1], (byte*)_dst[x2, y2], maxDist);
        }
        else
        {
            dist = DistIntensity((ushort*)_src[x1, y1], (ushort*)_dst[x2, y2], maxDist);
        }

        return dist;
    }

    /// <summary>
    /// Keeps the candidate only if it is strictly better. A position is never compared with itself,
    /// so a patch cannot match its own location. The direction value is not read here.
    /// </summary>
    private void Improve(int xin, int yin, ref int px, ref int py, ref uint minDist, int x2, int y2, int direction)
    {
        if ((xin != x2) || (yin != y2))
        {
            uint newDist = CompareColor(xin, yin, x2, y2, minDist);
            if (newDist < minDist)
            {
                px = x2;
                py = y2;
                minDist = newDist;
            }
        }
    }
}

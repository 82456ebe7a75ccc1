/*
 * Matches patches within a single image: Improve tests whether a candidate location's
 * (2r+1)-square patch is closer to a given patch than the best so far. The constructor derives the
 * patch size, the range of centres whose whole patch fits, a row-skip value, a dilated mask and
 * the box around the selected pixels. createCounterpart builds a field at a new radius seeded from
 * this one. Distances read RGBA 8-bit pixels.
 */
using System;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

/// <summary>
/// Nearest neighbor field, which is an approximate correspondence map that contains, for
/// every voxel in image A, the offsets to the most similar voxel in the same image.
/// The similarity measure is sum-of-squared-differences of patches centered at both voxels.
/// </summary>
public partial class NearestNeighborField2
{
    private Random _rnd = new();
    private IppImage src;
    private IppImage _maskBorder;
    private IppImage mask;
    private int _boundedWidth;
    private int _boundedHeight;
    private int _patchSize;
    private IppImage _scaledDistances;
    private int _skip;
    private Int32Rect _maskBounds;
    private Int32Rect _sourceBounds;

    #region Construction and initialization

    ///<summary>Compute dilated mask image</summary>
    IppImage Dilate(IppImage mask, int radius)
    {
        IppImage dilatedImage = new IppImage(mask.Width, mask.Height, mask.Format,
            new Int32Thickness() /* none */, true, "1");
        // Here diameter is 2r, so the kernel is 4r+1 wide; for r = 2 it is 9 by 9, and the loop
        // sets indices 4 through 8, a 5-square from the centre cell to the far corner.
        int diameter = 2 * radius + 1 - 1;
        Int32Size dilateMaskSize = new Int32Size(diameter * 2 + 1, diameter * 2 + 1);
        byte[, ] dilateMask = new byte[dilateMaskSize.Width, dilateMaskSize.Height];
        for(int ydm = 0; ydm <= diameter; ++ydm)
        {
            for(int xdm = 0; xdm <= diameter; ++xdm)
            {
                dilateMask[diameter + xdm, diameter + ydm] = 1;
            }
        }

        // A constant border of 0 treats pixels outside the image as unselected, so edges add
        // nothing to the dilation.
        IPP.DilateBorder_8u_C1R(
            mask, mask.Stride, dilatedImage, dilatedImage.Stride, mask.Bounds,
            dilateMask, dilateMaskSize, IppiBorderType.Constant, 0);
        return dilatedImage;
    }

    private unsafe Int32Rect GetBoundingBox(IppImage mask)
    {
        int xMin = int.MaxValue;
        int yMin = int.MaxValue;
        int xMax = 0;
        int yMax = 0;
        for(int yy = 0; yy < mask.Height; ++yy)
        {
            byte* row = (byte*)mask[yy];
            for(int xx = 0; xx < mask.Width; ++xx)
            {
                // Only values above 127 count as selected; set pixels at (3,5) and (7,6) give the
                // rectangle (3,5,5,2).
                if(*row++ > 127)
                {
                    if(yy < yMin)
                    {
                        yMin = yy;
                    }

                    if(yy > yMax)
                    {
                        yMax = yy;
                    }

                    if(xx < xMin)
                    {
                        xMin = xx;
                    }

                    if(xx > xMax)
                    {
                        xMax = xx;
                    }
                }
            }
        }

        return new Int32Rect(xMin, yMin, xMax - xMin + 1, yMax - yMin + 1);
    }

    /// <summary>
    /// Constructor with source image.
    /// </summary>
    /// <param name="src">Source image - RGBA 8-bit.</param>
    /// <param name="mask">Mask of the pixels that must be reconstructed.</param>
    /// <param name="radius">Radius of patch.</param>
    public NearestNeighborField2(IppImage src, IppImage mask, int radius)
    {
        this.src = src;
        this._patchSize = radius * 2 + 1;
        this.mask = mask;
        this._maskBorder = Dilate(mask, radius);
        // Only centres at least r from every edge have a full patch, so a 100-wide image with r =
        // 2 has 96 usable columns.
        this._boundedWidth = this.src.Width - 2 * radius;
        this._boundedHeight = this.src.Height - 2 * radius;
        this._scaledDistances = new IppImage(_boundedWidth, _boundedHeight, IppFormat.S32Gray,
            new Int32Thickness() /* none */, true, "1");

        int bpc = IPP.GetBytesPerChannel(this.src.Format);
        // In channel units, this moves a pointer from the end of one patch row to the start of the
        // next; stride 400 with r = 2 gives (400 − 5·4)/1 = 380.
        this._skip = (this.src.Stride - _patchSize * this.src.BytesPerPixel) / bpc;

        this._maskBounds = GetBoundingBox(mask);
        this._sourceBounds = _maskBounds.Inflate(radius, radius, 0, 0).Intersect(mask.Bounds.Inflate(0, 0, -radius, -radius));
    }

    internal NearestNeighborField2 createCounterpart(IppImage src, IppImage mask, int newRadius)
    {
        NearestNeighborField2 clone = new NearestNeighborField2(src, mask, newRadius);
        // Initialize runs after construction, so the counterpart's buffers, sized for newRadius,
        // already exist.
        clone.Initialize(this, newRadius);
        return clone;
    }

    #endregion Initialization

    private unsafe bool IsMaskSet(int x, int y)
    {
        byte* maskValue = (byte*)_maskBorder[x, y];
        // Reads the dilated mask and counts any non-zero value as set, unlike the 127 threshold in
        // GetBoundingBox.
        return *maskValue++ > 0;
    }

    /// <summary>
    /// Both pointers walk the same image, so one _skip serves both; each pixel adds squared
    /// differences of the first three channels and steps over the fourth.
    /// </summary>
    private unsafe uint DistRgb(byte* a, int x2, int y2, uint maxDist = uint.MaxValue)
    {
        byte* b = (byte*)src[x2, y2];
        uint dist = 0;
        for(int ya = 0; ya < _patchSize; ++ya)
        {
            for(int xa = 0; xa < _patchSize; ++xa)
            {
                int diffR = (*a++) - (*b++);
                int diffG = (*a++) - (*b++);
                int diffB = (*a++) - (*b++);
                a++;
                b++;
                dist += (uint)(diffR * diffR + diffG * diffG + diffB * diffB);
            }

            // Checked once per row; reaching maxDist returns maxDist itself, so Improve's strict
            // comparison rejects the candidate. For r = 2 the full sum is at most 4,876,875.
            if (dist >= maxDist)
            {
                return maxDist;
            }

            a += _skip;
            b += _skip;
        }

        return dist;
    }

    private unsafe void Improve(int xIn, int yIn, ref int px, ref int py, ref uint minDist, int x2, int y2)
    {
        // Skips the patch's own position, which would match itself at distance zero.
        if ((xIn != x2) || (yIn != y2))
        {
            uint newDist = DistRgb((byte*)src[xIn, yIn], x2, y2, minDist);
            if (newDist < minDist)
            {
                px = x2;
                py = y2;
                minDist = newDist;
            }
        }
    }
}

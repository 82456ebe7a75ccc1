/*
 * Holds a nearest-neighbour field for patch-based erasing: for each pixel of Input, _nf stores the
 * centre and distance of a matching patch in Output. The field is seeded either randomly
 * (Randomize) or by scaling a coarser level (FromLowSolution), and both then hand it to
 * InpaintHelper's native minimiser. Patch distance is a weighted sum of squared channel
 * differences, where an out-of-range or masked target pixel costs maxDif. GetRandomNearest and
 * RandomSearch pick candidate centres clear of the dilated mask OccDilated, and SavePng renders
 * the field as an image.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

public class NNFLegacy
{
    public IppImage Input;
    public readonly IppImage Output;
    public readonly IppImage Mask;
    public readonly IppImage OccDilated;
    public readonly Int32Rect MaskBounds;
    public readonly Int32Rect MaskDilatedBounds;
    public readonly IppImage Weight;

    private readonly int _radius;
    private readonly int _patchSize;
    private readonly Random _random;

    int maxDif;
    int weightDif;
    int weightDif2;

    private IppImage _nf;
    private int _stride;

    internal NNFLegacy(IppImage input, IppImage output, IppImage mask, int radius)
    {
        _random = new Random();
        _radius = radius;
        _patchSize = _radius * 2 + 1;

        // maxDif equals the largest possible per-pixel cost, 255² times the channel weights 3+6+1
        // = 650250; weightDif is one patch row of that and weightDif2 a whole patch, e.g. radius 2
        // gives 3251250 and 16256250.
        maxDif = 10 * 255 * 255;
        weightDif = maxDif * _patchSize;
        weightDif2 = weightDif * _patchSize;

        this.Input = input;
        this.Output = output;
        this.Mask = mask;
		
        MaskBounds = InpaintHelper.GetOcclusionBounds(Mask, default(Int32Rect));            
        MaskDilatedBounds = Mask.Bounds.Inflate(_radius).Intersect(Mask.Bounds);
        // OccDilated is Mask dilated by InpaintHelper.Dilate with the patch size; its zero pixels
        // are the only centres GetRandomNearest and RandomSearch accept.
        OccDilated = InpaintHelper.Dilate(mask, _patchSize, false, true);


        // _nf holds one NearestMatch (X, Y, D) per input pixel; SavePng, both Minimize methods and
        // the helper calls read and write it in place.
        _nf = new IppImage(input.Width, input.Height, IppFormat.P2L, default, true, "1");

        // Byte gap from the end of one patch row to the start of the next, assuming 3 bytes per
        // pixel; the pointer walkers apply it to both Input and Output, so both must share Input's
        // stride.
        _stride = input.Stride - 3 * _patchSize;
    }

    // Naive distance function.
    int PatchDistance(int xa, int ya, int xb, int yb, int trunk = Int32.MaxValue)
    {
        int dist = 0;
        for (int dy = -_radius; dy <= _radius; ++dy)
        {
            int yap = ya + dy;
            int ybp = yb + dy;

            for (int dx = -_radius; dx <= _radius; ++dx)
            {
                int xap = xa + dx;
                int xbp = xb + dx;

                // A source pixel outside Input, a target outside Output, or a target set in Mask
                // costs the worst-case maxDif, so patches at borders or over the hole lose to
                // fully valid ones.
                if (xap < 0 || yap < 0 || xbp < 0 || ybp < 0 || xap >= Input.Width || yap >= Input.Height || xbp >= Output.Width || ybp >= Output.Height || IsMasked(Mask, xbp, ybp))
                {
                    dist += maxDif;
                    continue; // boundary
                }

                unsafe
                {
                    byte* pa = GetIppPointer(Input, xap, yap);
                    byte* pb = GetIppPointer(Output, xbp, ybp);

                    // Channels are weighted 3, 6 and 1 in memory order; e.g. differences of 10, 0
                    // and 0 add 300.
                    int dd = *pa - *pb;
                    dist += dd * dd * 3;

                    dd = *(pa + 1) - *(pb + 1);
                    dist += dd * dd * 3 * 2;

                    dd = *(pa + 2) - *(pb + 2);
                    dist += dd * dd;
                }
            }
        }

        return dist;
    }

    // Same distance, walking the rows with pointers and clipping at the borders and the mask
    int PatchDistance_Clipped(int xa, int ya, int xb, int yb)
    {
        int dist = 0;
        
        var expandedOriginX = xa - _radius;
        var expandedOriginY = ya - _radius;
        var expandedGeneratedX = xb - _radius;
        var expandedGeneratedY = yb - _radius;

        unsafe
        {
            byte* p1Row = GetIppPointer(Input, expandedOriginX, expandedOriginY);
            byte* p2Row = GetIppPointer(Output, expandedGeneratedX, expandedGeneratedY);

            for (int iy = 0; iy < _patchSize; ++iy, ++expandedOriginY, ++expandedGeneratedY, p1Row += _stride, p2Row += _stride)
            {
                // out of bounds, fast skip
                if ((uint)expandedOriginY >= Input.Height ||
                    (uint)expandedGeneratedY >= Output.Height)
                {
                    // A row out of range costs weightDif and moves both pointers past one patch
                    // row, so the loop's += _stride still lands on the next row; the (uint) casts
                    // make negative coordinates fail the test too.
                    p1Row += 3 * _patchSize;
                    p2Row += 3 * _patchSize;
                    dist += weightDif;
                    continue;
                }

                int xap = expandedOriginX;
                int xbp = expandedGeneratedX;
                
                for (int ix = 0; ix < _patchSize; ++ix, ++xap, ++xbp, p1Row += 3, p2Row += 3)
                {
                    // Only the target pixel is checked against Mask, matching PatchDistance.
                    if ((uint)xap >= Input.Width || (uint)xbp >= Output.Width || IsMasked(Mask, xbp, expandedGeneratedY))
                    {
                        dist += maxDif;
                        continue;
                    }

                    int dd = *p1Row - *p2Row;
                    dist += dd * dd * 3;

                    dd = *(p1Row + 1) - *(p2Row + 1);
                    dist += dd * dd * 3 * 2;

                    dd = *(p1Row + 2) - *(p2Row + 2);
                    dist += dd * dd;
                }
            }
        }

        return dist;
    }

    // Same distance without any bounds or mask checks, with early termination
    int PatchDistance_NoMask(int xa, int ya, int xb, int yb, int trunk = Int32.MaxValue)
    {
        int dist = 0;
        
        var expandedOriginX = xa - _radius;
        var expandedOriginY = ya - _radius;
        var expandedGeneratedX = xb - _radius;
        var expandedGeneratedY = yb - _radius;

        unsafe
        {
            byte* p1RowCell = GetIppPointer(Input, expandedOriginX, expandedOriginY);
            byte* p2RowCell = GetIppPointer(Output, expandedGeneratedX, expandedGeneratedY);

            for (int iy = 0; iy < _patchSize; ++iy)
            {
                for (int ix = 0; ix < _patchSize; ++ix)
                {
                    int dd = *p1RowCell - *p2RowCell;
                    dist += dd * dd * 3;

                    dd = *(p1RowCell + 1) - *(p2RowCell + 1);
                    dist += dd * dd * 3 * 2;

                    dd = *(p1RowCell + 2) - *(p2RowCell + 2);
                    dist += dd * dd;

                    p1RowCell += 3;
                    p2RowCell += 3;
                }

                // Checked after each completed row; returning trunk means only that the candidate
                // is not better, not its real distance. Nothing is bounds-checked, so both patches
                // must lie fully inside the images.
                if (dist >= trunk)
                {
                    return trunk;
                }

                p1RowCell += _stride;
                p2RowCell += _stride;
            }
        }

        return dist;
    }

    unsafe bool IsMasked(IppImage img, int x, int y)
    {
        // Any nonzero first byte at the pixel counts as masked.
        return *(byte*)img[x, y] != 0;
    }

    unsafe byte* GetIppPointer(IppImage img, int x, int y)
    {
        return (byte*)img[x, y];
    }

    public unsafe void SavePng(string fileName)
    {
        IppMemoryBitmap bmp = new IppMemoryBitmap(Input.Width, Input.Height, System.Windows.Media.PixelFormats.Rgb24);

        for (int y = 0; y < Input.Height; ++y)
        {
            byte* p = (byte*)bmp.BufferAt(0, y);

            for (int x = 0; x < Input.Width; ++x)
            {
                NearestMatch nn = *(NearestMatch*)_nf[x, y];

                // Red encodes the match X scaled to 0..255 and green its Y, e.g. X 50 in a
                // 101-wide image gives 0.5 and red 128; matches landing in OccDilated are drawn
                // black.
                float fr = nn.X / (Input.Width - 1f);
                float fg = nn.Y / (Input.Height - 1f);

                if (*(byte*)OccDilated[nn.X, nn.Y] != 0)
                {
                    p[0] = p[1] = p[2] = 0;
                }
                else
                {
                    p[0] = (byte)(fr * 255 + 0.5f);
                    p[1] = (byte)(fg * 255 + 0.5f);
                    p[2] = 128;
                }

                p += 3;
            }
        }

        bmp.SavePng(fileName);
    }

    internal NNFLegacy Randomize()
    {
        // Seeds _nf through InpaintHelper.Randomize with OccDilated and weightDif2, then refines
        // it with the native minimiser; returns this for chaining.
        InpaintHelper.Randomize(_nf, OccDilated, _radius, true, weightDif2);

        Minimize(0, 0);
        return this;
    }

    internal NNFLegacy FromLowSolution(NNFLegacy src)
    {
        // Scales the coarser field src._nf onto this level's size before minimising, so src must
        // already hold a solved field.
        InpaintHelper.ResizeNNF(src._nf, _nf, false);
        Minimize(0, 0);

        return this;
    }

    /// Helper function: get a random location in a small window around 'xbest' or 'xold'
    /// such as the new location is a valid location in A.
    /// Used in RandomSearch as a 'personal best' for smoother random stream
    public unsafe void GetRandomNearest(ref int xbest, ref int ybest)
    {
        int boundSize = 1;
        int len = boundSize * 2 + 1;
        var halfRegion = new List<uint>(len*len); // reused for each halfSquare step
        uint pixel;

        // Grows a square ring around (xbest, ybest), clamped so a whole patch fits inside Input,
        // until the ring holds at least one pixel clear in OccDilated; a window collapsed by the
        // clamp is widened without scanning.
        while (halfRegion.Count == 0)
        {
            int lbound = Math.Max(xbest - boundSize, _radius);
            int rbound = Math.Min(xbest + boundSize, Input.Width - _radius - 1);

            int dbound = Math.Max(ybest - boundSize, _radius);
            int ubound = Math.Min(ybest + boundSize, Input.Height - _radius - 1);

            if (lbound >= rbound || dbound >= ubound)
            {
                boundSize += 1;
                len = boundSize * 2 + 1;
                continue;
            }

            unsafe
            {
                // Collect all pixels in half perimeter (only one half is ok, plot yourself!)
                byte* psrc1Start = (byte*)OccDilated[lbound, dbound];
                byte* psrc2End = (byte*)OccDilated[lbound, ubound];
                byte* psrc1Body = (byte*)OccDilated[lbound, dbound + 1];
                byte* psrc2Body = (byte*)OccDilated[rbound, dbound + 1];

                // Top and bottom rows are scanned in full, then the left and right columns between
                // them, so each ring pixel is visited once; only the ring at the current size is
                // scanned because smaller rings yielded nothing.
                for (int x = lbound; x <= rbound; ++x, ++psrc1Start, ++psrc2End)
                {
                    if (*psrc1Start == 0)
                    {
                        // Candidates pack x into the high 16 bits and y into the low 16, decoded
                        // after the loop.
                        halfRegion.Add((uint)x << 16 | (uint)dbound);
                    }

                    if (*psrc2End == 0)
                    {
                        halfRegion.Add((uint)x << 16 | (uint)ubound);
                    }
                }

                for (int y = dbound + 1; y < ubound; ++y, psrc1Body += OccDilated.Stride, psrc2Body += OccDilated.Stride)
                {
                    if (*psrc1Body == 0)
                    {
                        halfRegion.Add((uint)lbound << 16 | (uint)y);
                    }

                    if (*psrc2Body == 0)
                    {
                        halfRegion.Add((uint)rbound << 16 | (uint)y);
                    }
                }
            }

            // Enlarge half-square
            boundSize += 1;
            len = boundSize * 2 + 1;
        } // while halfRegion.Count==0

        // Pick the point randomly and return it as the center of the next search
        pixel = halfRegion[_random.Next() % halfRegion.Count];
        xbest = (short)((pixel & 0xffff0000) >> 16);
        ybest = (short)((pixel & 0x0000ffff));
    }

    /// RandomSearch (Normal version)
    /// RandomSearch iterations for NearestNeighborField A[x,y] = B[xbest, ybest]
    /// For each step, a best point (xbest, ybest) is given with a smaller
    /// distance err. The window of the neighbors around (xbest, ybest) is
    /// w=max(size(B,1),size(B,2)). The window is decreasing exponentially until
    /// it goes below 1 pixel.
    /// A randomwalk occurs around this window in which a new novel candidate
    /// is computed. Should the new candidate be better then a new 'personal'
    /// best is set, the NNF is updated at that point to reflect these changes.
    public unsafe bool RandomSearch(int x, int y, ref int xbest, ref int ybest, ref int err)
    {
        bool foundBetterPoint = false;

        // The window starts at the larger image side and halves each step, e.g. 640×480 gives
        // radii 640, 320, …, 2, 1, ten candidates in all.
        for (var searchWindowRadius = Math.Max(Input.Width, Input.Height); searchWindowRadius >= 1; searchWindowRadius /= 2)
        {
            int lbound = Math.Max(xbest - searchWindowRadius, _radius);
            int dbound = Math.Max(ybest - searchWindowRadius, _radius);
            // Candidates fall in [lbound, rbound) and [dbound, ubound), so a patch centred on them
            // stays at least _radius from every edge.
            int rbound = Math.Min(xbest + searchWindowRadius + 1, Input.Width - _radius);
            int ubound = Math.Min(ybest + searchWindowRadius + 1, Input.Height - _radius);
            int newx = lbound + _random.Next() % (rbound - lbound);
            int newy = dbound + _random.Next() % (ubound - dbound);

            // Reject final point if it collides with another :(
            if (newx == xbest && newy == ybest)
            {
                continue;
            }

            // Centres flagged in OccDilated are never accepted.
            if (IsMasked(OccDilated, newx, newy))
            {
                continue;
            }

            // The full distance is compared with err; a candidate replaces the best only if
            // strictly smaller, and the later, smaller windows then centre on the updated best.
            int d = PatchDistance(x, y, newx, newy, err);

            if (d < err)
            {
                err = d;
                xbest = newx;
                ybest = newy;

                foundBetterPoint = true;
            }
        }

        return foundBetterPoint;
    }


    unsafe void Minimize()
    {
        // Visits pixels from the bottom-right corner to the top-left, refreshing each stored D.
        for (int y = Input.Height - 1; y > -1; --y)
        {
            for (int x = Input.Width - 1; x > -1; --x)
            {
                NearestMatch nn = *(NearestMatch*)_nf[x, y];
                int tries = 0;

                nn.D = PatchDistance(x, y, nn.X, nn.Y);

                // A match costing at least weightDif2, a whole patch of worst-case pixels, is
                // replaced by up to 20 random positions anywhere in Output, stopping at the first
                // cheaper one; the last try is kept even if it still reaches that cost.
                while (nn.D >= weightDif2 && tries++ < 20)
                {
                    nn.X = (short)(_random.Next(Output.Width));
                    nn.Y = (short)(_random.Next(Output.Height));
                    nn.D = PatchDistance(x, y, nn.X, nn.Y);
                }

                *(NearestMatch*)_nf[x, y] = nn;
            }
        }
    }

    internal void Minimize(int direction, int option)
    {
        // Hands the field, Input, OccDilated and the patch geometry to
        // InpaintHelper.MinimizeNNF_8u_C3R, limited to MaskDilatedBounds; direction and option
        // pass through unchanged.
        InpaintHelper.MinimizeNNF_8u_C3R(
            (IntPtr)_nf, _nf.Size, _nf.Stride, this.MaskDilatedBounds,
            (IntPtr)Input, Input.Stride, 
            (IntPtr)OccDilated, OccDilated.Size, OccDilated.Stride, _patchSize, true, this.OccDilated.LongEdge,
            direction, option
            );
    }
}

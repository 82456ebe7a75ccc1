/*
 * Holds the nearest-neighbour field between an input and an output masked image, with one float
 * entry per input patch position stored in nnfImage. dist compares a patch of Input with a patch
 * of Output anchored at their top-left corners, charging the per-pixel maximum for each masked
 * output pixel.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging;

public partial class NNFTest
{
    /// <summary>
    /// Number of patch positions across: width 100 with patch 3 gives 98.
    /// </summary>
    private readonly int inputColumns;

    private readonly int inputRows;

    private readonly int outputColumns;

    private readonly int outputRows;

    public MaskedImageTest Input;

    public readonly MaskedImageTest Output;

    private readonly int halfPatch;

    private readonly int patchWidth;

    /// <summary>
    /// Fixed seed, so every run produces the same random sequence.
    /// </summary>
    private readonly Random random;

    private static readonly double[] similarityTable;

    internal IppImage nnfImage;

    private readonly long maxPatchDistance;

    public const int PatchRadius = 1;

    public const int PatchSize = 3;

    /// <summary>
    /// Largest squared RGB difference of one pixel, 3 × 255 × 255; LineSSDMax covers 3 pixels and
    /// PatchSSDMax covers 9.
    /// </summary>
    public const long SSDMax = 195075L;

    public const long LineSSDMax = 585225L;

    public const long PatchSSDMax = 1755675L;

    internal NNFTest(MaskedImageTest input, MaskedImageTest output, int patch_w)
    {
        random = new Random(12345);
        inputColumns = input.Width - patch_w + 1;
        inputRows = input.Height - patch_w + 1;
        outputColumns = output.Width - patch_w + 1;
        outputRows = output.Height - patch_w + 1;
        patchWidth = patch_w;
        halfPatch = patch_w / 2;
        // For patch width 3 this equals PatchSSDMax.
        maxPatchDistance = patchWidth * patchWidth * 3 * 255 * 255;
        Input = input;
        Output = output;
        nnfImage = new IppImage(inputColumns, inputRows, IppFormat.ippFormat_32f_C3, default(Int32Thickness), isRGB: true, "1");
    }

    /// <summary>
    /// Checks the cutoff after each full row and then returns the cutoff itself, so a result equal
    /// to cutoff means the distance is at least that large.
    /// </summary>
    public unsafe int dist(int ax, int ay, int bx, int by, int cutoff)
    {
        int sum = 0;
        for (int row = 0; row < patchWidth; row++)
        {
            byte* src = (byte*)Input.Image.FastGetBuffer(ax, ay + row);
            byte* dst = (byte*)Output.Image.FastGetBuffer(bx, by + row);
            byte* mask = (byte*)Output.Mask.FastGetBuffer(bx, by + row);
            for (int col = 0; col < patchWidth; col++)
            {
                if (*mask == 0)
                {
                    int dr = *src - *dst;
                    int dg = src[1] - dst[1];
                    int db = src[2] - dst[2];
                    sum += dr * dr + dg * dg + db * db;
                }
                else
                {
                    sum += 195075;
                }

                src += 3;
                dst += 3;
                mask++;
            }

            if (sum >= cutoff)
            {
                return cutoff;
            }
        }

        return sum;
    }

    public unsafe int dist(int ax, int ay, int bx, int by)
    {
        int sum = 0;
        for (int row = 0; row < patchWidth; row++)
        {
            byte* src = (byte*)Input.Image.FastGetBuffer(ax, ay + row);
            byte* dst = (byte*)Output.Image.FastGetBuffer(bx, by + row);
            byte* mask = (byte*)Output.Mask.FastGetBuffer(bx, by + row);
            for (int col = 0; col < patchWidth; col++)
            {
                if (*mask == 0)
                {
                    int dr = *src - *dst;
                    int dg = src[1] - dst[1];
                    int db = src[2] - dst[2];
                    sum += dr * dr + dg * dg + db * db;
                }
                else
                {
                    sum += 195075;
                }

                src += 3;
                dst += 3;
                mask++;
            }
        }

        return sum;
    }

    /// <summary>
    /// Reinterprets the float entry at (x, y) of nnfImage as an NNFPatch.
    /// </summary>
    public unsafe NNFPatch GetPatch(int x, int y)
    {
        return *(NNFPatch*)(void*)nnfImage.GetBuffer(x, y);
    }

    /// <summary>
    /// Branch-free maximum: for 3 and 7, (3 + 7 + 4) / 2 gives 7, and Min subtracts the difference
    /// instead to give 3.
    /// </summary>
    private double Max(double first, double second)
    {
        return (first + second + Math.Abs(first - second)) / 2.0;
    }

    private double Min(double first, double second)
    {
        return (first + second - Math.Abs(first - second)) / 2.0;
    }
}

using System.Windows;

namespace Telranix.SolneVo.Imaging;

public static class MaskHelper
{
    /// <summary>
    /// A trimap holds only the values 0, 128 and 255, each at least once; the histogram is returned
    /// for later use.
    /// </summary>
    public static bool IsTrimap(this IppImage mask, out int[] hist)
    {
        hist = IPP.Histogram_8u_C1R(mask, mask.Stride, mask.Bounds);
        // must have unknown|fg|bg (could expect single pixels < 10)
        // total histogram must be width*height of image, no excess
        return hist[0] > 0 && hist[128] > 0 && hist[255] > 0 && hist[0] + hist[128] + hist[255] == mask.Width * mask.Height;
    }

    // Gets the bounding rect containing all the pixels of the given label in a mask, e.g. foreground=255
    public static unsafe Int32Rect GetBBox(this IppImage mask, byte label)
    {
        // scan T & keep track of row/column extrema
        int minCol = int.MaxValue;
        int minRow = int.MaxValue;
        int maxCol = int.MinValue;
        int maxRow = int.MinValue;
        for (int row = 0; row < mask.Height; row++)
        {
            var data = (byte*)mask[row];
            // Marks whether the current row had the label, so row extrema change only on such
            // rows.
            bool bFlag = false;
            for (int col = 0; col < mask.Width; col++)
            {
                if (data[col] == label)
                {
                    minCol = minCol < col ? minCol : col;
                    maxCol = maxCol > col ? maxCol : col;
                    bFlag = true;
                }
            }
            if (bFlag)
            {
                minRow = minRow < row ? minRow : row;
                maxRow = maxRow > row ? maxRow : row;
            }
        }

        if (minCol == int.MaxValue) return Int32Rect.Empty;
        return new Int32Rect(minCol, minRow, maxCol - minCol + 1, maxRow - minRow + 1);
    }
}

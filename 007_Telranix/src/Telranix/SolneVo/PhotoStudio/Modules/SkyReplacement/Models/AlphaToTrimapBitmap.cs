using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;

/// <summary>
/// Gray8 trimap built from a soft mask, with outputs 0, 128 and 255.
/// </summary>
public class AlphaToTrimapBitmap : CancellableChainedBitmap
{
    private byte _lowThreshold;

    private byte _highThreshold;

    private int _bandSize;

    private byte _notSkyReplacement;

    private byte _foregroundValue;

    private byte _unknownValue;

    public AlphaToTrimapBitmap(BitmapSource mask, byte lowThreshold, byte highThreshold, CancellationToken token = default(CancellationToken))
        : base(mask, token)
    {
        _lowThreshold = lowThreshold;
        _highThreshold = highThreshold;
        _bandSize = 0;
        _notSkyReplacement = 0;
        _foregroundValue = 255;
        _unknownValue = 128;
    }

    /// <summary>
    /// Band mode: both thresholds are 128 and bandSize sets the width of the unknown region.
    /// </summary>
    public AlphaToTrimapBitmap(BitmapSource mask, int bandSize, CancellationToken token = default(CancellationToken))
        : base(mask, token)
    {
        _lowThreshold = 128;
        _highThreshold = 128;
        _bandSize = bandSize;
        _notSkyReplacement = 0;
        _foregroundValue = 255;
        _unknownValue = 128;
    }

    public override PixelFormat Format => PixelFormats.Gray8;

    /// <summary>
    /// Returns a size x size disk of 255 inside and 0 outside, testing each pixel's centre; size 0
    /// gives an empty array.
    /// </summary>
    public static byte[,] CreateCircularMask(int size)
    {
        byte[,] array = new byte[size, size];
        double num = (double)size * 0.5;
        // Centre offset: coordinates run from 0.5 - size/2 in unit steps, so the disk is symmetric
        // for odd and even sizes.
        double num2 = 0.5 - num;
        double num3 = 0.5 - num;
        double num4 = num * num;
        for (int i = 0; i < size; i++)
        {
            num2 = 0.5 - num;
            double num5 = num3 * num3;
            for (int j = 0; j < size; j++)
            {
                double num6 = num2 * num2 + num5;
                array[i, j] = (byte)((num6 <= num4) ? 255u : 0u);
                num2 += 1.0;
            }
            num3 += 1.0;
        }
        return array;
    }
}

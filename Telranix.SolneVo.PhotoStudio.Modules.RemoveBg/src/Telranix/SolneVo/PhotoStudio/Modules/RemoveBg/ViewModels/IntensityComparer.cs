using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;

/// <summary>
/// Orders pixels by a weighted sum of their three channel differences, with weights 3, 6 and 1.
/// </summary>
public class IntensityComparer : Comparer<Int32Point>
{
    private unsafe readonly byte* _pBuffer;
    private readonly int _stride;
    private readonly int _channels;

    public unsafe IntensityComparer(byte* pBuffer, int stride, int channels)
    {
        _pBuffer = pBuffer;
        _stride = stride;
        _channels = channels;
    }

    // defines if x is smaller, bigger or equal to y and returns different positive or negative values in each case.
    public override unsafe int Compare(Int32Point p1, Int32Point p2)
    {
        // Byte offset = row * stride + column * channels; e.g. (2,1) with stride 40 and 4 channels
        // is byte 48.
        var pPixel1 = _pBuffer + p1.Y * _stride + p1.X * _channels;
        var pPixel2 = _pBuffer + p2.Y * _stride + p2.X * _channels;

        // E.g. channel differences (10, 0, -5) give 30 + 0 - 5 = 25, so p1 sorts after p2.
        return (pPixel1[0] - pPixel2[0]) * 3 + (pPixel1[1] - pPixel2[1]) * 6 + (pPixel1[2] - pPixel2[2]);
    }
}

using System;
using System.Windows;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

public partial class NearestNeighborField2
{
    /// <summary>
    /// Seeds this field from the field of the coarser level (as NearestNeighborField.Initialize):
    /// its entries, the match position as two 16-bit values, are scaled up with nearest-neighbor
    /// sampling, then their coordinates are doubled and kept inside this level's bounded area,
    /// which already accounts for newRadius.
    /// </summary>
    private unsafe void Initialize(NearestNeighborField2 nnf, int newRadius)
    {
        IPP.Resize_16u(nnf._scaledDistances, nnf._scaledDistances.Size, nnf._scaledDistances.Stride,
            _scaledDistances, _scaledDistances.Size, _scaledDistances.Stride, new Int32Point(0, 0), _scaledDistances.Size,
            2, IppiInterpolationType.Nearest,
            1.0f / 3.0f, 1.0f / 3.0f, 3, IppiBorderType.Replicate);

        for (int y = 0; y < _scaledDistances.Height; y++)
        {
            ushort* entry = (ushort*)_scaledDistances[y];
            for (int x = 0; x < _scaledDistances.Width; x++)
            {
                entry[0] = (ushort)Math.Min(_boundedWidth - 1, entry[0] * 2);
                entry[1] = (ushort)Math.Min(_boundedHeight - 1, entry[1] * 2);
                entry += 2;
            }
        }
    }
}

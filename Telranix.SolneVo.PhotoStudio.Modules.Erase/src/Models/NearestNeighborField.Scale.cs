using System;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

public partial class NearestNeighborField
{
    /// <summary>
    /// Each entry holds the match position as two 16-bit values (x, y). After Initialize copied
    /// the entries of the coarser level, they still hold that level's coordinates: they are
    /// doubled and kept inside this level's bounded area.
    /// </summary>
    private unsafe void InitializeScaleDistances()
    {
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

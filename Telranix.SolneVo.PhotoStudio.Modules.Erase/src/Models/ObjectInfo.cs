using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;

/// <summary>
/// Object info.
/// </summary>
public class ObjectInfo
{
    /// <summary>
    /// Geometry.
    /// </summary>
    public Geometry Geometry { get; set; }

    /// <summary>
    /// Mask.
    /// </summary>
    public IppMemoryBitmap Mask { get; set; }

    /// <summary>
    /// Bounds.
    /// </summary>
    public Int32Rect Bounds { get; set; }

    /// <summary>
    /// Object type.
    /// </summary>
    public DetectedObjectType ObjectType { get; set; }

    /// <summary>
    /// Score.
    /// </summary>
    public double Score { get; set; }

    /// <summary>
    /// Tests if the mask has a pixel above the threshold inside an image area.
    /// </summary>
    public unsafe bool IntersectsWith(Int32Rect area, byte threshold)
    {
        area = Bounds.Intersect(area);
        if (!area.HasArea)
        {
            return false;
        }

        for (int y = 0; y < area.Height; y++)
        {
            byte* mask = (byte*)Mask.BufferAt(area.X - Bounds.X, area.Y - Bounds.Y + y);
            for (int x = 0; x < area.Width; x++)
            {
                if (mask[x] > threshold)
                {
                    return true;
                }
            }
        }

        return false;
    }
}

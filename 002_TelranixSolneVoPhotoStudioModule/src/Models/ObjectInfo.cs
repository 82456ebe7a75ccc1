using System.Windows;
using System.Windows.Media;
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
}

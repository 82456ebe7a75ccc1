using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Describes how the items of a RatingControl are drawn.
    /// </summary>
    public class RatingItemInfo : DependencyObject
    {
    }
}

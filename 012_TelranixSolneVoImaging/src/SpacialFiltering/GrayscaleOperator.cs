using System.Windows;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    /// <summary>
    /// Converts a source to its grayscale.
    /// </summary>
    public class GrayscaleOperator : OperatorBase
    {
    }
}

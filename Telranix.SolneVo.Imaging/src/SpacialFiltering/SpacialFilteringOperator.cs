/*
 * Intermediate abstract base for spatial filters such as GaussianBlurFilter; it adds no members of
 * its own.
 */
using System.Windows;
using Color = System.Windows.Media.Color;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    public abstract class SpacialFilteringOperator : OperatorBase
    {
        protected SpacialFilteringOperator()
        {
        }
    }
}

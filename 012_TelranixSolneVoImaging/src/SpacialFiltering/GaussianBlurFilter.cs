using System.Windows;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    public partial class GaussianBlurFilter : SpacialFilteringOperator
    {
        /// <summary>
        /// This class is not abstract, so it must provide both FilterInPlace overloads from
        /// OperatorBase.
        /// </summary>
        public GaussianBlurFilter()
        {
        }
    }
}

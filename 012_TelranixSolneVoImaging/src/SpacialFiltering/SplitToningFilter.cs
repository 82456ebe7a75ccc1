using System.Windows;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    /// <summary>
    /// Split the color toning in the highlights and shadows.
    /// </summary>
    public class SplitToningFilter : OperatorBase
    {
        public int ShadowHue { get; set; }

        public int ShadowSaturation { get; set; }

        public int HighlightHue { get; set; }

        public int HighlightSaturation { get; set; }

        public int Balance { get; set; }


        /// <summary>
        /// Only the two hues are set here; the saturations and Balance start at 0.
        /// </summary>
        public SplitToningFilter()
        {
            HighlightHue = 0;
            ShadowHue = 122;
        }
    }
}

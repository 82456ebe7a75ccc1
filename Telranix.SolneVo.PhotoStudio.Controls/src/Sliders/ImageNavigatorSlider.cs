/*
 * Declares a slider derived from SliderBase whose constructor calls InitializeComponent to build
 * its markup-defined parts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Telranix.SolneVo.PhotoStudio.Controls.Sliders
{
    public partial class ImageNavigatorSlider : SliderBase
    {
        public ImageNavigatorSlider()
        {
            InitializeComponent();
        }
    }
}

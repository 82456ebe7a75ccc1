using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    /// Panel for the radial gradient background; its behaviour is in the view model.
    /// </summary>
    public partial class RadialGradientView : UserControl
    {
        public RadialGradientView()
        {
            InitializeComponent();
        }
    }
}

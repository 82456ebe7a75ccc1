using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    /// Panel for the linear gradient background; its behaviour is in the view model.
    /// </summary>
    public partial class LinearGradientView : UserControl
    {
        public LinearGradientView()
        {
            InitializeComponent();
        }
    }
}

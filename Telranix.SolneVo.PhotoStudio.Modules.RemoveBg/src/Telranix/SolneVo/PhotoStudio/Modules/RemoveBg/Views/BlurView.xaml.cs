using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    /// Panel for the blur background presets; its behaviour is in the view model.
    /// </summary>
    public partial class BlurView : UserControl
    {
        public BlurView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    /// Panel for the edge smoothing and contrast; its behaviour is in the view model.
    /// </summary>
    public partial class EdgeView : UserControl
    {
        public EdgeView()
        {
            InitializeComponent();
        }
    }
}

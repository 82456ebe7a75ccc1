using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    /// Panel for the solid colour backgrounds and recent colours; its behaviour is in the view model.
    /// </summary>
    public partial class ColorView : UserControl
    {
        public ColorView()
        {
            InitializeComponent();
        }
    }
}

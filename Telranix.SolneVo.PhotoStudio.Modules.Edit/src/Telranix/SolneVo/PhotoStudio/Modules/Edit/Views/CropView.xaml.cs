using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views
{
    /// <summary>
    /// Interaction logic for CropView
    /// </summary>
    public partial class CropView : UserControl
    {
        public CropView() => InitializeComponent();
    }
}

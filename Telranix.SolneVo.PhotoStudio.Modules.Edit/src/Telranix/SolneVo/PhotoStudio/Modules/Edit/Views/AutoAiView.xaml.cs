using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views {
    /// <summary>
    /// Interaction logic for Auto AI View
    /// </summary>
    public partial class AutoAiView : UserControl {
        public AutoAiView() => InitializeComponent();
    }
}

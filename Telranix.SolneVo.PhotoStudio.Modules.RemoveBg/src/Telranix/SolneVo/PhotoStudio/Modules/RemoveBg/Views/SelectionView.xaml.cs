using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    /// Panel for the foreground, background and edge brush; its behaviour is in the view model.
    /// </summary>
    public partial class SelectionView : UserControl
    {
        public SelectionView()
        {
            InitializeComponent();
        }
    }
}

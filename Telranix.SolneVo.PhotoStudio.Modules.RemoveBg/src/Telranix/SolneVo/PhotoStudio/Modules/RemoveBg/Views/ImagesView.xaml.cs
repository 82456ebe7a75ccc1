using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    /// Panel for the embedded and user background images; its behaviour is in the view model.
    /// </summary>
    public partial class ImagesView : UserControl
    {
        public ImagesView()
        {
            InitializeComponent();
        }
    }
}

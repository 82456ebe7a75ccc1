/*
 * Code-behind that loads the automatic AI view's XAML markup on construction.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    public partial class AutoAiView
    {
        public AutoAiView()
        {
            InitializeComponent();
        }
    }
}

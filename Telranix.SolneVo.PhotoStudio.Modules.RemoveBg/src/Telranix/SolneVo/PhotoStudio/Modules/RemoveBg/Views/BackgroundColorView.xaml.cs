/*
 * Code-behind that loads the background colour view's XAML markup on construction.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    public partial class BackgroundColorView
    {
        public BackgroundColorView()
        {
            InitializeComponent();
        }
    }
}

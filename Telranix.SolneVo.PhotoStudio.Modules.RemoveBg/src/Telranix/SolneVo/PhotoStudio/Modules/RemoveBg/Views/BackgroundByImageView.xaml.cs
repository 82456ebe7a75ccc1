/*
 * Code-behind that loads the image background view's XAML markup on construction.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    public partial class BackgroundByImageView
    {
        public BackgroundByImageView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the blur background view; its constructor only loads the XAML markup and adds no
 * behaviour.
 */
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Views
{
    /// <summary>
    ///     Interaction logic for BackgroundByBlurView.xaml
    /// </summary>
    public partial class BackgroundByBlurView : UserControl
    {
        public BackgroundByBlurView()
        {
            InitializeComponent();
        }
    }
}

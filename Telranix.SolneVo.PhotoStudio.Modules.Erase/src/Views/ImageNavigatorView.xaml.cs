/*
 * Code-behind for the image navigator control. Its constructor only loads the layout defined in
 * XAML through InitializeComponent.
 */
#pragma warning disable SA1512 // SingleLineCommentsMustNotBeFollowedByBlankLine

using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Views
{
    /// <summary>
    /// Interaction logic for ImageNavigatorView.xaml.
    /// </summary>
    public partial class ImageNavigatorView : UserControl
    {
        public ImageNavigatorView()
        {
            InitializeComponent();
        }
    }
}

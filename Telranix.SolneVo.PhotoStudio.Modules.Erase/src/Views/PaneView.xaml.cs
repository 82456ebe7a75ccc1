/*
 * Code-behind for the pane grid. Its constructor only loads the layout defined in XAML through
 * InitializeComponent.
 */
#pragma warning disable SA1512 // SingleLineCommentsMustNotBeFollowedByBlankLine

using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Views
{
    /// <summary>
    /// Interaction logic for PaneView.xaml.
    /// </summary>
    public partial class PaneView : Grid
    {
        public PaneView()
        {
            InitializeComponent();
        }
    }
}

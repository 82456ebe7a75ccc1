/*
 * Code-behind for the clone tool control. Its constructor only loads the layout defined in XAML
 * through InitializeComponent.
 */
#pragma warning disable SA1512 // SingleLineCommentsMustNotBeFollowedByBlankLine

using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Views.Tools
{
    /// <summary>
    /// Interaction logic for CloneView.xaml.
    /// </summary>
    public partial class CloneView : UserControl
    {
        public CloneView()
        {
            InitializeComponent();
        }
    }
}

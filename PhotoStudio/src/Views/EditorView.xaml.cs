/*
 * Code-behind for the editor page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Shell.Views
{
    public partial class EditorView : UserControl
    {
        public EditorView()
        {
            InitializeComponent();
        }
    }
}

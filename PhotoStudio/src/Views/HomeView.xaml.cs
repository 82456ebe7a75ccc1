/*
 * Code-behind for the home page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Shell.Views
{
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }
}

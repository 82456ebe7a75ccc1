/*
 * Code-behind for a Grid-based view whose constructor only loads the content declared in
 * MoreItemsView.xaml.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    /// <summary>
    /// Interaction logic for MoreItemsView.xaml
    /// </summary>
    public partial class MoreItemsView : Grid
    {
        public MoreItemsView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Shell.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Shell.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // Items dragged from the modules' lists (images, graphics, texts) drop through the
            // window's content.
            DragAndDropManager.SetRootVisual(Root);
        }
    }
}

using System.Windows;
using Telranix.SolneVo.PhotoStudio.Shell.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Shell.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

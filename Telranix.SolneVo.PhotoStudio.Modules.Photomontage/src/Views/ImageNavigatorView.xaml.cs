/*
 * Code-behind for the image navigator control; the constructor only loads the content declared in
 * ImageNavigatorView.xaml through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    /// <summary>
    /// Interaction logic for ImageNavigatorView.xaml
    /// </summary>
    public partial class ImageNavigatorView : UserControl
    {
        public ImageNavigatorView()
        {
            InitializeComponent();
        }
    }
}

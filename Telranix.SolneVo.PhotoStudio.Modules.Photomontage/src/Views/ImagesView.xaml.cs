/*
 * Code-behind for the images list control; the constructor only loads the content declared in
 * ImagesView.xaml through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    /// <summary>
    /// Interaction logic for ImagesView.xaml
    /// </summary>
    public partial class ImagesView : UserControl
    {
        public ImagesView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a user control whose layout and bindings are defined in its XAML; the
 * constructor only builds that markup through InitializeComponent.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views
{
    /// <summary>
    /// Interaction logic for ImageNavigatorView.xaml
    /// </summary>
    public partial class ImageNavigatorView : UserControl
    {
        #region Constructors

        public ImageNavigatorView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

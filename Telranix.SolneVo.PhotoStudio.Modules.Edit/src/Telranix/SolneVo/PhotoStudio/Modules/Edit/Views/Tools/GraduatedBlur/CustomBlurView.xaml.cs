/*
 * Code-behind for a user control whose content comes from XAML, built in the constructor.
 */
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools.GraduatedBlur
{
    /// <summary>
    /// Interaction logic for CustomBlurView.xaml
    /// </summary>
    public partial class CustomBlurView : UserControl
    {
        #region Constructors

        public CustomBlurView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

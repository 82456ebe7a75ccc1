/*
 * Code-behind for a user control defined in XAML; the constructor only builds that markup.
 */
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools.GraduatedBlur
{
    /// <summary>
    /// Interaction logic for LinearBlurView.xaml
    /// </summary>
    public partial class LinearBlurView : UserControl
    {
        #region Constructors

        public LinearBlurView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

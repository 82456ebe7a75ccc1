/*
 * Code-behind for a user control whose layout comes from XAML, built in the constructor.
 */
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools.GraduatedBlur
{
    /// <summary>
    /// Interaction logic for RadialBlurView.xaml
    /// </summary>
    public partial class RadialBlurView : UserControl
    {
        #region Constructors

        public RadialBlurView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

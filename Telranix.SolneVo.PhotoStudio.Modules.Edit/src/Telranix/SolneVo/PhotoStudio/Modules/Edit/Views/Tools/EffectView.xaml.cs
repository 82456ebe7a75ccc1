/*
 * Code-behind for a user control defined by its XAML; the constructor builds that markup with
 * InitializeComponent and does nothing else.
 */
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools
{
    /// <summary>
    /// Interaction logic for EffectView.xaml
    /// </summary>
    public partial class EffectView : UserControl
    {
        #region Constructors

        public EffectView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

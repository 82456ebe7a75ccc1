/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent, with no further logic or state.
 */
using System.Windows;
using System.Windows.Controls;
using Telranix.SolneVo.PhotoStudio.Core.Views;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views
{
    /// <summary>
    /// Interaction logic for SkyView.xaml
    /// </summary>
    public partial class SkyView : UserControl
    {
        #region Constructors

        public SkyView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

/*
 * Code-behind for a Grid-derived view whose content comes from its XAML, built in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views
{
    /// <summary>
    /// Interaction logic for PaneView.xaml
    /// </summary>
    public partial class PaneView : Grid
    {
        #region Constructors

        public PaneView()
        {
            InitializeComponent();
        }

        #endregion

      
    }
}

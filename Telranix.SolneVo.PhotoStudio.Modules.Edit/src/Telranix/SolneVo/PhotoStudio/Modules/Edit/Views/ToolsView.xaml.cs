/*
 * Code-behind for a view that derives from Grid rather than UserControl; its content comes from
 * XAML and the constructor only builds that markup through InitializeComponent.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools.GraduatedBlur;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views
{
    /// <summary>
    /// Interaction logic for ToolsView.xaml
    /// </summary>
    public partial class ToolsView : Grid
    {
        #region Constructors

        public ToolsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

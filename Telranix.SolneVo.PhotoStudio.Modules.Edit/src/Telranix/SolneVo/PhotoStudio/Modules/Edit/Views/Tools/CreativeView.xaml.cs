/*
 * Code-behind for a user control whose layout comes from its XAML; the constructor only builds
 * that markup through InitializeComponent and adds no other logic.
 */
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Prism.Commands;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.Tools
{
    /// <summary>
    /// Interaction logic for CreativeView.xaml
    /// </summary>
    public partial class CreativeView : UserControl
    {
        #region Constructors

        public CreativeView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

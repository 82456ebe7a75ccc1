/*
 * Code-behind for the pane control; apart from loading the content declared in PaneView.xaml
 * through InitializeComponent, it holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Properties;

using WPFControls = System.Windows.Controls;
using System.Windows.Ink;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    /// <summary>
    /// Interaction logic for PaneView.xaml
    /// </summary>
    public partial class PaneView : UserControl
    {
        public PaneView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the pane view, a Grid registered as the module's toolbar view; it only loads its
 * XAML.
 */
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

public partial class PaneView : Grid
{
	public PaneView()
	{
		InitializeComponent();
	}
}

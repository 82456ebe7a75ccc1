/*
 * Code-behind for the selection user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

public partial class SelectionView : UserControl
{
	public SelectionView()
	{
		InitializeComponent();
	}
}

/*
 * Code-behind for the artboard user control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

public partial class ArtboardView : UserControl
{
	public ArtboardView()
	{
		InitializeComponent();
	}
}

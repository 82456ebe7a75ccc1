/*
 * Code-behind for the image navigator user control; it only loads its XAML.
 */
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

public partial class ImageNavigatorView : UserControl
{
	public ImageNavigatorView()
	{
		InitializeComponent();
	}
}

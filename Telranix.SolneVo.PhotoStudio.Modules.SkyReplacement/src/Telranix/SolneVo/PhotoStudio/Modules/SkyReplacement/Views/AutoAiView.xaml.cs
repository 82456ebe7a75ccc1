/*
 * Code-behind for the sky library view, which refreshes the sky data source when it is loaded.
 */
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using Licensing;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;

public partial class AutoAiView : UserControl
{
	public AutoAiView()
	{
		InitializeComponent();
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		DataSource<SkyDataSource, SkyDataItem>.Reload();
		// The reload runs first; then, only if the view model has no sky id yet, the first
		// non-plus sky is selected.
		if (base.DataContext is SkyLibraryViewModel skyLibraryViewModel && string.IsNullOrEmpty(skyLibraryViewModel.SkyId))
		{
			skyLibraryViewModel.SelectFirstNonPlusSky();
		}
	}
}

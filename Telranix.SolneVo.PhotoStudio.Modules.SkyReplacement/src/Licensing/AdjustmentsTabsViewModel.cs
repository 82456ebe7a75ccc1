/*
 * Drives three adjustment tabs: setting a tab's flag to true asks the region manager to show that
 * tab's view in the adjustments content region. When this view is navigated to, a
 * "FurtherNavigationView" parameter names the view to open directly, with "EditSelectionEnabled"
 * set to true, and the matching tab is marked through its backing field. Without that parameter
 * the sky tab is selected through its setter. No code in this class sets a flag back to false.
 */
using Prism.Mvvm;
using Prism.Regions;

namespace Licensing
{
	internal class AdjustmentsTabsViewModel : BindableBase, INavigationAware
	{
		private readonly IRegionManager _regionManager;

		private bool _isSkyTabSelected;

		private bool _isEdgeTabSelected;

		private bool _isSelectionTabSelected;

		public bool IsSkyTabSelected
		{
			get
			{
				return _isSkyTabSelected;
			}
			set
			{
				// SetProperty runs the callback only when the stored value changes, so setting
				// false, or setting true again, requests no navigation.
				SetProperty(ref _isSkyTabSelected, value, delegate
				{
					if (value)
					{
						NavigateTo("SkyReplacement_SkyView");
					}
				});
			}
		}

		public bool IsEdgeTabSelected
		{
			get
			{
				return _isEdgeTabSelected;
			}
			set
			{
				SetProperty(ref _isEdgeTabSelected, value, delegate
				{
					if (value)
					{
						NavigateTo("SkyReplacement_EdgeView");
					}
				});
			}
		}

		public bool IsSelectionTabSelected
		{
			get
			{
				return _isSelectionTabSelected;
			}
			set
			{
				SetProperty(ref _isSelectionTabSelected, value, delegate
				{
					if (value)
					{
						NavigateTo("SkyReplacement_SelectionView");
					}
				});
			}
		}

		public AdjustmentsTabsViewModel(IRegionManager regionManager)
		{
			_regionManager = regionManager;
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			if (navigationContext.Parameters.TryGetValue<string>("FurtherNavigationView", out var value))
			{
				NavigationParameters navigationParameters = new NavigationParameters();
				navigationParameters.Add("EditSelectionEnabled", true);
				_regionManager.RequestNavigate("SkyReplacement_AdjustmentsContentRegion", value, navigationParameters);
				// Writing the field and raising the change by hand skips the setter's NavigateTo,
				// which would replace the navigation just made with one that has no parameters; an
				// unknown view name is still navigated to but marks no tab.
				switch (value)
				{
				case "SkyReplacement_SkyView":
					_isSkyTabSelected = true;
					RaisePropertyChanged("IsSkyTabSelected");
					break;
				case "SkyReplacement_EdgeView":
					_isEdgeTabSelected = true;
					RaisePropertyChanged("IsEdgeTabSelected");
					break;
				case "SkyReplacement_SelectionView":
					_isSelectionTabSelected = true;
					RaisePropertyChanged("IsSelectionTabSelected");
					break;
				}
			}
			else
			{
				// If the sky flag is already true, this set changes nothing and requests no
				// navigation.
				IsSkyTabSelected = true;
			}
		}

		/// <summary>
		/// Returning true lets Prism reuse this instance for every navigation to its view.
		/// </summary>
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			return true;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		private void NavigateTo(string viewName)
		{
			_regionManager.RequestNavigate("SkyReplacement_AdjustmentsContentRegion", viewName);
		}
	}
}

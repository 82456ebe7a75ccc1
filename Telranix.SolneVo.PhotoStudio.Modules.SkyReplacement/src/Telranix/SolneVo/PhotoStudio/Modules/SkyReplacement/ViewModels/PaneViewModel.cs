/*
 * Runs the pane's two top tabs, auto AI and adjustments, each navigating the top tabs region to
 * its view when set to true. It follows the active sky replacement view model's StateChanged
 * event, moving the subscription from the old view to the new one on each active view change and
 * selecting auto AI again. When rendering is Ready and no sky is detected, it opens the
 * adjustments view with "FurtherNavigationView" set so that view starts on its selection tab.
 */
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using Prism.Regions;
using System;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels
{
	public class PaneViewModel : SharedViewModel
	{
		private readonly IRegionManager _regionManager;

		private bool _isAutoAiTabSelected;

		private bool _isAdjustmentsTabSelected;

		public bool IsAutoAiTabSelected
		{
			get
			{
				return _isAutoAiTabSelected;
			}
			set
			{
				// Navigation happens only when the flag changes to true.
				if (SetProperty(ref _isAutoAiTabSelected, value, "IsAutoAiTabSelected") && value)
				{
					NavigateTo("SkyReplacement_AutoAiView");
				}
			}
		}

		public bool IsAdjustmentsTabSelected
		{
			get
			{
				return _isAdjustmentsTabSelected;
			}
			set
			{
				if (SetProperty(ref _isAdjustmentsTabSelected, value, "IsAdjustmentsTabSelected") && value)
				{
					NavigateTo("SkyReplacement_AdjustmentsView");
				}
			}
		}

		public PaneViewModel(IViewService viewService, ToolManager toolManager, IRegionManager regionManager)
			: base(viewService, toolManager)
		{
			_regionManager = regionManager;
			// Subscribes to the view model active at construction, if any (the host opens the photo
			// after this pane is built); later views are handled in ViewService_ActiveViewChanged.
			ActiveViewModel?.StateChanged += OnViewModelStateChanged;
		}

		protected override void ViewLoaded()
		{
			IsAutoAiTabSelected = true;
		}

		protected override void ViewService_ActiveViewChanged(object sender, ViewChangedEventArgs e)
		{
			base.ViewService_ActiveViewChanged(sender, e);
			if (e.OldView is Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views.SkyReplacementView oldView)
			{
				oldView.ViewModel.StateChanged -= OnViewModelStateChanged;
			}
			if (e.NewView is Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views.SkyReplacementView newView)
			{
				newView.ViewModel.StateChanged += OnViewModelStateChanged;
			}
			// If auto AI is already selected, this set changes nothing and requests no navigation.
			IsAutoAiTabSelected = true;
		}

		private void OnViewModelStateChanged(object sender, EventArgs e)
		{
			// Reads the current active view model rather than the sender.
			if (ActiveViewModel.State == RenderingEngineState.Ready && !ActiveViewModel.IsSkyDetected)
			{
				NavigationParameters navigationParameters = new NavigationParameters();
				navigationParameters.Add("FurtherNavigationView", "SkyReplacement_SelectionView");
				_regionManager.RequestNavigate("SkyReplacement_TopTabsContentRegion", "SkyReplacement_AdjustmentsView", navigationParameters);
				// Set through the field so the setter's parameterless navigation does not replace
				// the one just made with the selection parameter.
				_isAdjustmentsTabSelected = true;
				OnPropertyChanged("IsAdjustmentsTabSelected");
			}
		}

		private void NavigateTo(string viewName)
		{
			_regionManager.RequestNavigate("SkyReplacement_TopTabsContentRegion", viewName);
		}
	}
}

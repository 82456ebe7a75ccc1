/*
 * Runs the adjustments panel's background, edge and selection tabs. Setting a tab's flag to true
 * asks the region manager to show that tab's view in "RemoveBg_AdjustmentsContentRegion". When the
 * view model is built, and again each time a background mask is created, it checks the stored
 * art-board image. If the source has a single colour or the mask has no masked pixels, it switches
 * to the selection tab and turns selection on in the image settings. Entering or leaving this view
 * publishes AdjustmentSelectionTabChanged, so listeners know whether the selection tab is showing.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace RemoveBg.Internal
{
    internal class AdjustmentsViewModel : ViewModelBase, INavigationAware
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IArtBoardImageStorage _artBoardImageStorage;
        private readonly IImageProcessor _imageProcessor;
        private DelegateCommand<string> _tabNavigateCommand;
        private bool _hasBackground;
        /// <summary>
        /// Background starts selected. The field is set directly, so this default triggers no
        /// navigation.
        /// </summary>
        private bool _isBackgroundSelected = true;
        private bool _isEdgeSelected;
        private bool _isSelectionSelected;

        public AdjustmentsViewModel(IRegionManager regionManager,
            IImageSettingsService imageSettingsService, IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage,
            IImageProcessor imageProcessor) : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _artBoardImageStorage = artBoardImageStorage;
            _imageProcessor = imageProcessor;

            DataBind();
            // If no art-board image is stored yet, the check returns early and the background tab
            // stays selected.
            OnAdjustmentSelectionTabSelected();
        }

        /// <summary>
        /// Created once on first use. The command parameter is the view name and is passed straight
        /// to navigation.
        /// </summary>
        public DelegateCommand<string> TabNavigateCommand => _tabNavigateCommand ??= new DelegateCommand<string>(OnNavigationRequested);

        public bool HasBackground
        {
            get => _hasBackground;
            set => SetProperty(ref _hasBackground, value);
        }

        public bool IsBackgroundSelected
        {
            get => _isBackgroundSelected;
            // Only a true value navigates. Clearing a flag leaves the region's current view alone.
            set => SetProperty(ref _isBackgroundSelected, value,
                () => { if (value) OnNavigationRequested(RegionNames.BackgroundView); });
        }

        public bool IsEdgeSelected
        {
            get => _isEdgeSelected;
            set => SetProperty(ref _isEdgeSelected, value,
                () => { if (value) OnNavigationRequested(RegionNames.EdgeView); });
        }

        public bool IsSelectionSelected
        {
            get => _isSelectionSelected;
            set => SetProperty(ref _isSelectionSelected, value,
                () => { if (value) OnNavigationRequested(RegionNames.SelectionView); });
        }

        private void OnNavigationRequested(string viewName) =>
            _regionManager.RequestNavigate("RemoveBg_AdjustmentsContentRegion", viewName);

        /// <summary>
        /// Intentionally empty: the tab flags are not restored from the image settings.
        /// </summary>
        protected override void DataBind(ImageSettings settings) { }

        protected override void OnBackgroundMaskCreated(ImageBackgroundMaskCreatedPayload payload)
        {
            OnAdjustmentSelectionTabSelected();
        }

        private void OnAdjustmentSelectionTabSelected()
        {
            var artBoardImage = _artBoardImageStorage.Get();
            if (artBoardImage is null) return;

			var mask = artBoardImage.Mask;
			var source = artBoardImage.Source;

            // A single-coloured source picks selection even when its mask has masked pixels. A
            // multi-coloured source picks selection only when nothing is masked. Otherwise the
            // current tab is kept.
            var showSelection = _imageProcessor.HasSingleColor(source) || !_imageProcessor.HasMaskedPixels(mask);

			if (showSelection)
            {
                // Setting this first navigates to SelectionView. Clearing the other two flags
                // afterwards does not navigate, because they get false.
                IsSelectionSelected = true;

				IsBackgroundSelected = IsEdgeSelected = false;
				// Settings change only on this path. When the check finds a usable mask, neither
				// the tabs nor the settings are touched.
				UpdateSettings(settings => { settings.Selection.Enabled = true; });
			}
		}

		public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Entering publishes true only while the selection tab is current, but leaving always
            // publishes false.
            if (IsSelectionSelected)
                _eventAggregator.GetEvent<AdjustmentSelectionTabChanged>().Publish(new AdjustmentSelectionTabChangedPayload { IsAdjustmentSelectionTabSelected = true });
        }

        /// <summary>
        /// The same instance is reused for every navigation request.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext) =>
            _eventAggregator.GetEvent<AdjustmentSelectionTabChanged>().Publish(new AdjustmentSelectionTabChangedPayload { IsAdjustmentSelectionTabSelected = false });
    }
}

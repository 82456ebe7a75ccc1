/*
 * View model for a three-tab adjustments panel (background, edge, selection) whose tab flags drive
 * navigation in a Prism content region. Setting a tab flag to true navigates the region to that
 * tab's view. At construction and whenever a background mask is created, it inspects the stored
 * artboard image and may switch to the selection tab. Entering and leaving this view publish a
 * FlagEvent carrying true or false.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace RemoveBgViewModels;

internal class AdjustmentsViewModel : SettingsViewModelBase, INavigationAware
{
    private readonly IRegionManager _regionManager;
    private readonly IEventAggregator _eventAggregator;
    private readonly IArtBoardImageStorage _artBoardImageStorage;
    private readonly IImageProcessor _imageProcessor;

    private DelegateCommand<string> _tabNavigateCommand;
    private bool _hasBackground;
    private bool _isBackgroundSelected = true;
    private bool _isEdgeSelected;
    private bool _isSelectionSelected;

    public AdjustmentsViewModel(
        IRegionManager regionManager,
        IImageSettingsService imageSettingsService,
        IEventAggregator eventAggregator,
        IArtBoardImageStorage artBoardImageStorage,
        IImageProcessor imageProcessor) : base(imageSettingsService, eventAggregator, artBoardImageStorage)
    {
        _regionManager = regionManager;
        _eventAggregator = eventAggregator;
        _artBoardImageStorage = artBoardImageStorage;
        _imageProcessor = imageProcessor;

        BindIfReady();
        // The background tab starts selected, so its view is shown at once; SelectInitialTab may
        // move to the selection tab after it.
        TabNavigate(ViewNames.BackgroundView);
        SelectInitialTab();
    }

    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public DelegateCommand<string> TabNavigateCommand =>
        _tabNavigateCommand ?? (_tabNavigateCommand = new DelegateCommand<string>(TabNavigate));

    public bool HasBackground
    {
        get => _hasBackground;
        set => SetProperty(ref _hasBackground, value);
    }

    public bool IsBackgroundSelected
    {
        get => _isBackgroundSelected;
        // Navigation happens only when the flag changes to true; clearing a flag never navigates.
        set => SetProperty(ref _isBackgroundSelected, value, () =>
        {
            if (value)
            {
                TabNavigate(ViewNames.BackgroundView);
            }
        });
    }

    public bool IsEdgeSelected
    {
        get => _isEdgeSelected;
        set => SetProperty(ref _isEdgeSelected, value, () =>
        {
            if (value)
            {
                TabNavigate(ViewNames.EdgeView);
            }
        });
    }

    public bool IsSelectionSelected
    {
        get => _isSelectionSelected;
        set => SetProperty(ref _isSelectionSelected, value, () =>
        {
            if (value)
            {
                TabNavigate(ViewNames.SelectionView);
            }
        });
    }

    private void TabNavigate(string viewName)
    {
        // The region name must match the region declared by the hosting view, or the request has
        // no target.
        _regionManager.RequestNavigate("RemoveBg_AdjustmentsContentRegion", viewName);
    }

    protected override void DataBind(ImageSettings imageSettings)
    {
    }

    /// <summary>
    /// A new mask can change the outcome of the tab choice, so it is re-evaluated here.
    /// </summary>
    protected override void OnBackgroundMaskCreated(BitmapPairPayload backgroundMask)
    {
        SelectInitialTab();
    }

    private void SelectInitialTab()
    {
        var artBoardImage = _artBoardImageStorage.Get();

        // With no image stored yet, the current tab stays as it is.
        if (artBoardImage == null)
        {
            return;
        }

        var mask = artBoardImage.Mask;
        var source = artBoardImage.Source;

        var hasSingleColor = _imageProcessor.HasSingleColor(source);

        // Only a multi-colour source with masked pixels keeps the current tab. A single-colour
        // source selects the selection tab whatever the mask holds, and so does a mask with no
        // masked pixels.
        if (!hasSingleColor && _imageProcessor.HasMaskedPixels(mask))
        {
            return;
        }

        // The setters do not clear each other, so the other two flags are cleared by hand.
        // Selection is set first so its view is requested before the others turn false.
        IsSelectionSelected = true;
        IsBackgroundSelected = IsEdgeSelected = false;
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // The true flag is published only while the selection tab is active.
        if (IsSelectionSelected)
        {
            var stateChanged = _eventAggregator.GetEvent<FlagEvent>();

            FlagPayload manipulatorState = new();
            manipulatorState.SetFlag(true);

            stateChanged.Publish(manipulatorState);
        }
    }

    /// <summary>
    /// Returning true makes the region reuse this instance.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigation) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // The false flag is published on every departure, whichever tab is active.
        var stateChanged = _eventAggregator.GetEvent<FlagEvent>();

        FlagPayload manipulatorState = new();

        manipulatorState.SetFlag(false);

        stateChanged.Publish(manipulatorState);
    }
}

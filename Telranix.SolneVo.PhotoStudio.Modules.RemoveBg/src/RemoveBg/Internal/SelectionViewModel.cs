/*
 * Backs the selection tab of the background adjustments, showing whether selection editing is on,
 * which selection type (foreground, background or edge) is active, and the brush size, all
 * mirrored from the image settings' Selection. Edits go out through UpdateSettings, and the shown
 * values come back in through DataBind. Navigating to or away from the view publishes an
 * AdjustmentSelectionTabChanged event carrying whether the tab is now shown.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;

namespace RemoveBg.Internal
{
    internal class SelectionViewModel : ViewModelWithDataBindingBase, INavigationAware
    {
        private readonly IEventAggregator _eventAggregator;

        public SelectionViewModel(
            IImageSettingsService imageSettingsService,
            IEventAggregator eventAggregator,
            IArtBoardImageStorage artBoardImageStorage
            ) : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
            _eventAggregator = eventAggregator;
        }

        private bool _editSelectionEnabled;
        public bool EditSelectionEnabled
        {
            get => _editSelectionEnabled;
            // The callback stores Selection.Enabled only when the value changes, so DataBind
            // assigning a different value also writes the settings back.
            set => SetProperty(ref _editSelectionEnabled, value, () => UpdateSettings(s => s.Selection.Enabled = value));
        }

        private bool _foregroundSelected;
        public bool ForegroundSelected
        {
            get => _foregroundSelected;
            // The three type flags are set only in DataBind and never write settings; the select
            // commands change Selection.Type, and the flags follow once the settings are bound
            // again.
            set => SetProperty(ref _foregroundSelected, value);
        }

        private bool _backgroundSelected;
        public bool BackgroundSelected
        {
            get => _backgroundSelected;
            set => SetProperty(ref _backgroundSelected, value);
        }

        private bool _edgeSelected;
        public bool EdgeSelected
        {
            get => _edgeSelected;
            set => SetProperty(ref _edgeSelected, value);
        }

        private byte _brushSize;
        public byte BrushSize
        {
            get => _brushSize;
            // As a byte the brush size ranges from 0 to 255, and like EditSelectionEnabled it is
            // stored through UpdateSettings on each change.
            set => SetProperty(ref _brushSize, value, () => UpdateSettings(settings => settings.Selection.BrushSize = value));
        }

        private DelegateCommand _selectForegroundCommand;
        public DelegateCommand SelectForegroundCommand
            => _selectForegroundCommand ??= new DelegateCommand(()
                => UpdateSettings(settings => settings.Selection.Type = SelectionType.Foreground));

        private DelegateCommand _selectBackgroundCommand;
        public DelegateCommand SelectBackgroundCommand
            => _selectBackgroundCommand ??= new DelegateCommand(()
                => UpdateSettings(settings => settings.Selection.Type = SelectionType.Background));         
        
        private DelegateCommand _selectEdgeCommand;
        public DelegateCommand SelectEdgeCommand
            => _selectEdgeCommand ??= new DelegateCommand(()
                => UpdateSettings(settings => settings.Selection.Type = SelectionType.Edge));             

        protected override void DataBind(ImageSettings settings)
        {
            // A null Selection shows editing disabled, no type flag set and a brush size of 0.
            EditSelectionEnabled = settings.Selection?.Enabled ?? false;
            ForegroundSelected = settings.Selection?.Type == SelectionType.Foreground;
            BackgroundSelected = settings.Selection?.Type == SelectionType.Background;
            EdgeSelected = settings.Selection?.Type == SelectionType.Edge;
            BrushSize = settings.Selection?.BrushSize ?? 0;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            _eventAggregator.GetEvent<AdjustmentSelectionTabChanged>().Publish(new AdjustmentSelectionTabChangedPayload
            {
                IsAdjustmentSelectionTabSelected = true
            });
        }

        /// <summary>
        /// Returning true lets the region reuse this instance for every navigation request to the
        /// view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The false payload pairs with the true one from OnNavigatedTo, so subscribers see the
            // tab as hidden once navigation leaves this view.
            _eventAggregator.GetEvent<AdjustmentSelectionTabChanged>().Publish(new AdjustmentSelectionTabChangedPayload
            {
                IsAdjustmentSelectionTabSelected = false
            });
        }
    }
}

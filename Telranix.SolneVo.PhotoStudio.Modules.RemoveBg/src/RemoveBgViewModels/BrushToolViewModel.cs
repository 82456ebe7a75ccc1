/*
 * Holds the brush selection state for the background-removal editor: which selection type is
 * active (foreground, background or edge) and the brush size. DataBind reads these from the image
 * settings, and the three commands and the BrushSize setter write them back through
 * ModifySettings. While the view is loaded it publishes FlagEvent as true and switches the dual
 * view off in splitter mode. When the view unloads it publishes false and restores the earlier
 * mode. ViewLoaded must run before ViewUnloaded, because the restored mode is the one captured in
 * _prevView.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents.DualView;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;

namespace RemoveBgViewModels
{
    internal class BrushToolViewModel : EditorViewModelBase
    {
        #region constructors and destructors

        public BrushToolViewModel(
            IImageSettingsService imageSettingsService,
            IEventAggregator eventAggregator,
            IArtBoardImageStorage artBoardImageStorage,
            DualViewService dualViewService) 
            : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
            _eventAggregator = eventAggregator;
            _dualViewService = dualViewService;
        }
        #endregion

        #region methods

        /// <summary>
        /// When Selection is null, all three flags become false and BrushSize becomes 0, so no
        /// selection type shows as chosen. Assigning BrushSize here goes through its setter, which
        /// hands a ModifySettings callback to SetProperty.
        /// </summary>
        protected override void DataBind(ImageSettings settings)
        {
            ForegroundSelected = settings.Selection?.Type == SelectionType.Foreground;
            BackgroundSelected = settings.Selection?.Type == SelectionType.Background;
            EdgeSelected = settings.Selection?.Type == SelectionType.Edge;
            BrushSize = settings.Selection?.BrushSize ?? 0;
        }

        protected override void ViewLoaded()
        {
            var payload = new FlagPayload();
            payload.SetFlag(true);
            _eventAggregator.GetEvent<FlagEvent>().Publish(payload);
            // The current mode must be captured before CurrentMode is overwritten just below.
            // Reading it afterwards would always give Splitter.
            _prevView = _dualViewService.CurrentMode.Mode;
            _dualViewService.CurrentMode = new DualViewChangedPayload
            {
                IsEnabled = false,
                Mode = BeforeAfterDisplayMode.Splitter
            };
        }

        /// <summary>
        /// Only the mode is restored. IsEnabled is set to true whatever its value was before the
        /// view loaded.
        /// </summary>
        protected override void ViewUnloaded()
        {
            var payload = new FlagPayload();
            payload.SetFlag(false);
            _eventAggregator.GetEvent<FlagEvent>().Publish(payload);
            _dualViewService.CurrentMode = new DualViewChangedPayload
            {
                IsEnabled = true,
                Mode = _prevView
            };
        }
        #endregion
        #region properties

        public bool ForegroundSelected
        {
            get { return _foregroundSelected; }
            set { SetProperty(ref _foregroundSelected, value); }
        }

        public bool BackgroundSelected
        {
            get { return _backgroundSelected; }
            set { SetProperty(ref _backgroundSelected, value); }
        }

        public bool EdgeSelected
        {
            get { return _edgeSelected; }
            set { SetProperty(ref _edgeSelected, value); }
        }

        public byte BrushSize
        {
            get { return _brushSize; }
            // The value is a byte, so brush sizes range from 0 to 255.
            set { SetProperty(ref _brushSize, value, () => ModifySettings(x => x.Selection.BrushSize = value)); }
        }

        /// <summary>
        /// Gets the select foreground command.
        /// </summary>
        /// <value>The select foreground command.</value>
        public DelegateCommand SelectForegroundCommand
        {
            // The command is created on the first get and reused afterwards. It changes only the
            // settings: the ForegroundSelected-style flags in this class are set only in DataBind.
            get { return _selectForegroundCommand ?? (_selectForegroundCommand = new DelegateCommand(() => ModifySettings(settings => settings.Selection.Type = SelectionType.Foreground))); }
        }

        /// <summary>
        /// Gets the select background command.
        /// </summary>
        /// <value>The select background command.</value>
        public DelegateCommand SelectBackgroundCommand
        {
            get { return _selectBackgroundCommand ?? (_selectBackgroundCommand = new DelegateCommand(() => ModifySettings(settings => settings.Selection.Type = SelectionType.Background))); }
        }

        /// <summary>
        /// Gets the select edge command.
        /// </summary>
        /// <value>The select edge command.</value>
        public DelegateCommand SelectEdgeCommand
        {
            get { return _selectEdgeCommand ?? (_selectEdgeCommand = new DelegateCommand(() => ModifySettings(settings => settings.Selection.Type = SelectionType.Edge))); }
        }
        #endregion
        #region attributes
        private readonly IEventAggregator _eventAggregator;
        private readonly DualViewService _dualViewService;
        private bool _foregroundSelected;
        private bool _backgroundSelected;
        private bool _edgeSelected;
        private byte _brushSize;
        private DelegateCommand _selectForegroundCommand;
        private DelegateCommand _selectBackgroundCommand;
        private DelegateCommand _selectEdgeCommand;
        /// <summary>
        /// Holds the dual-view mode that was in effect when ViewLoaded ran. Until then it holds the
        /// enum's default value.
        /// </summary>
        private BeforeAfterDisplayMode _prevView;
        
        #endregion
    }
}

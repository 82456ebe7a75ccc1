/*
 * Drives the background-removal side pane, whose two top tabs switch the content region between
 * the auto-AI view and the adjustments view. The pane opens on the auto-AI view. On each
 * BitmapPairEvent it checks whether auto-AI can be used, then checks the matching tab and
 * navigates to that tab's view. When auto-AI cannot be used, it also requests a warning dialog
 * through the event aggregator. Tab buttons navigate by view name through TabNavigateCommand.
 */
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using RemoveBgViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels
{
    public class PaneViewModel : BindableBase
    {
        #region constructors and destructors

        public PaneViewModel(
            IRegionManager regionManager, 
            IEventAggregator eventAggregator, 
            IImageProcessor imageProcessor)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _imageProcessor = imageProcessor;
            // The handler sets bound properties and navigates a region, so it is marshalled onto
            // the UI thread.
            _eventAggregator.GetEvent<BitmapPairEvent>().Subscribe(OnBoardLoaded, ThreadOption.UIThread);
            
            // This sets the field directly, so no change notification is raised.
            // IsAdjustmentsChecked keeps its default of false.
            _isAutoAiChecked = true;

            NavigateToView(ViewNames.AutoAiView);
        }
        #endregion

        #region methods
        
        private void OnBoardLoaded(BitmapPairPayload e)
        {
            // Auto-AI needs both conditions. For example, a single-color secondary bitmap makes
            // the result false even when the primary has masked pixels, so the pane falls back to
            // adjustments and shows the warning.
            var isAutoAiAvailable = !_imageProcessor.HasSingleColor(e.GetSecondary()) && _imageProcessor.HasMaskedPixels(e.GetPrimary());
            IsAutoAiChecked = isAutoAiAvailable;
            IsAdjustmentsChecked = !isAutoAiAvailable;
            NavigateToView(IsAutoAiChecked ? ViewNames.AutoAiView : ViewNames.AdjustmentsView);

            if (!isAutoAiAvailable)
            {
                _eventAggregator.GetEvent<InformationDialogRequestedEvent>().Publish(new InformationDialogRequestedPayload
                {
                    Severity = ContentDialogSeverity.Warning,
                    Title = StringTable.AiDetectBackgroundFailedTitle,
                    Message = StringTable.AiDetectBackgroundFailedMessage
                });
            }
        }

        /// <summary>
        /// The region name must match the region registered by the pane's view. Both the
        /// constructor and the tab command navigate through it.
        /// </summary>
        private void NavigateToView(string viewName) => _regionManager.RequestNavigate("RemoveBg_TopTabsContentRegion", viewName);
        
        #endregion

        #region properties

        public DelegateCommand<string> TabNavigateCommand
        {
            get
            {
                // Navigating by tab leaves IsAutoAiChecked and IsAdjustmentsChecked unchanged.
                // Only OnBoardLoaded sets them.
                return _tabNavigateCommand
                    ?? (_tabNavigateCommand = new DelegateCommand<string>(NavigateToView));
            }
        }

        public bool IsAutoAiChecked
        {
            get { return _isAutoAiChecked; }
            set { SetProperty(ref _isAutoAiChecked, value); }
        }

        public bool IsAdjustmentsChecked
        {
            get { return _isAdjustmentsChecked; }
            set { SetProperty(ref _isAdjustmentsChecked, value); }
        }

        #endregion

        #region attributes
        
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageProcessor _imageProcessor;

        private DelegateCommand<string> _tabNavigateCommand;

        private bool _isAutoAiChecked;
        private bool _isAdjustmentsChecked;
        #endregion
    }
}

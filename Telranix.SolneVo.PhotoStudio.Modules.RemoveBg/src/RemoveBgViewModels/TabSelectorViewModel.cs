/*
 * Drives tab selection for a Prism region. Selecting the colour tab or running the command
 * navigates a fixed content region, and each bitmap event switches back to the colour tab.
 */
using System;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;


namespace RemoveBgViewModels
{
    internal class TabSelectorViewModel : BindableBase
    {
        private readonly IRegionManager _regionManager;
        private bool _isColorsSelected;
        private DelegateCommand<String> _tabNavigateCommand;


        public TabSelectorViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _isColorsSelected = true;
            _regionManager = regionManager;

            eventAggregator.GetEvent<BitmapEvent>().Subscribe(OnPreviewLoad, ThreadOption.UIThread);
            // The colour tab starts selected, so its view is shown at once; setting the flag
            // again later does not navigate.
            NavigateToView(ViewNames.ColorView);
        }
        

        private void OnPreviewLoad(BitmapPayload args)
        {
            // Returns to the colour tab after a new bitmap, unless the tab is already marked
            // selected.
            IsColorsSelected = true;
        }

        
        public bool IsColorsSelected
        {
            get => _isColorsSelected;
            set
            {
                SetProperty(ref _isColorsSelected, value, () =>
                {
                    if (value)
                    {
                        NavigateToView(ViewNames.ColorView);
                    }
                });
            }
        }

        /// <summary>
        /// Takes the view name as its parameter and navigates without updating IsColorsSelected.
        /// </summary>
        public DelegateCommand<String> TabNavigateCommand => _tabNavigateCommand ?? (_tabNavigateCommand = new DelegateCommand<String>(NavigateToView));


        /// <summary>
        /// The argument is the target view; the region name is fixed.
        /// </summary>
        private void NavigateToView(String region)
        {
            _regionManager.RequestNavigate("RemoveBg_AutoAiContentRegion", region);
        }
    }
}

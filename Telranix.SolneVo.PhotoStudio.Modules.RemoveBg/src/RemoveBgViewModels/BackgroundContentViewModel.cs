/*
 * Switches the background editing panel to match the kind of background in the current image
 * settings. DataBind navigates one shared content region to the color view for color settings, to
 * the blur view for blur settings, and to the image view for anything else.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Events;
using Prism.Regions;

namespace RemoveBgViewModels
{
    internal class BackgroundContentViewModel : SettingsViewModelBase
    {
        private readonly IRegionManager regionManager;

        public BackgroundContentViewModel(IImageSettingsService imageSettingsService, IRegionManager regionManager,
            IEventAggregator eventAggregator, IArtBoardImageStorage imageStorage) : base(imageSettingsService,
            eventAggregator, imageStorage)
        {
            this.regionManager = regionManager;
            BindIfReady();
        }

        protected override void DataBind(ImageSettings settings)
        {
            switch (settings.Background)
            {
                case BackgroundColorSettings _:
                    regionManager.RequestNavigate("RemoveBg_AdjustmentsBackgroundContentRegion",
                        ViewNames.BackgroundByColorView);
                    break;
                case BackgroundBlurSettings _:
                    regionManager.RequestNavigate("RemoveBg_AdjustmentsBackgroundContentRegion",
                        ViewNames.BackgroundByBlurView);
                    break;
                // A type pattern never matches null, so a missing background also lands here and
                // shows the image view.
                default:
                    regionManager.RequestNavigate("RemoveBg_AdjustmentsBackgroundContentRegion",
                        ViewNames.BackgroundByImageView);
                    break;
            }
        }
    }
}

/*
 * Exposes the edge smoothing (pixels) and contrast (percent) from ImageSettings.Edge as bindable
 * byte properties. DataBind loads them, and any setter that changes a value writes it back through
 * ModifySettings.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Events;

namespace RemoveBgViewModels
{
    class EdgeSettingsViewModel : EditorViewModelBase
    {
        private byte smoothing;

        private byte contrast;

        public EdgeSettingsViewModel(IImageSettingsService imageSettingsManager, IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage)
            : base(imageSettingsManager, eventAggregator, artBoardImageStorage)
        {

        }

        public byte Smoothing
        {
            get => smoothing;
            set => SetProperty(ref smoothing, value, () => ModifySettings(settings => settings.Edge.SmoothingPixels = value));
        }

        public byte Contrast
        {
            get => contrast;
            set => SetProperty(ref contrast, value, () => ModifySettings(settings => settings.Edge.ContrastPercent = value));
        }

        /// <summary>
        /// Assigning through the properties means a value that differs from the cached field is
        /// also passed back through ModifySettings with the same value.
        /// </summary>
        protected override void DataBind(ImageSettings imageSettings)
        {
            Smoothing = imageSettings.Edge.SmoothingPixels;
            Contrast = imageSettings.Edge.ContrastPercent;
        }

    }
}

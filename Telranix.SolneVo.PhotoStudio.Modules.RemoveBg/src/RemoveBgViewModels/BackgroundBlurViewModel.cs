/*
 * Edits the blur and grain amounts of a blurred background. Each property change is written into
 * the current BackgroundBlurSettings through the base ModifySettings, and DataBind copies the
 * stored values back into the properties.
 */
using System;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Events;
using Prism.Mvvm;


namespace RemoveBgViewModels
{
    internal class BackgroundBlurViewModel : EditorViewModelBase
    {
        private Byte _blurPercent;
        private Byte _grainPercent;
        
        
        public BackgroundBlurViewModel(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator, IArtBoardImageStorage imageStorage)
            : base(imageSettingsService, eventAggregator, imageStorage)
        {
        }
        
        

        public Byte Blur
        {
            get => _blurPercent;
            // SetProperty runs the callback only when the value actually changes, so assigning the
            // same Blur again leaves the settings alone.
            set => SetProperty(ref _blurPercent, value, () => UpdateImage(settings =>
            {
                settings.BlurPercent = value;
            }));
        }

        public Byte Grain
        {
            get => _grainPercent;
            set => SetProperty(ref _grainPercent, value, () => UpdateImage(settings =>
            {
                settings.GrainPercent = value;
            }));
        }


        private void UpdateImage(Action<BackgroundBlurSettings> changeSettings)
        {
            ModifySettings(parameters =>
            {
                // Changes are dropped when the current background is not a blur background.
                if (parameters.Background is BackgroundBlurSettings settings)
                {
                    changeSettings(settings);
                }
            });
        }

        protected override void DataBind(ImageSettings parameters)
        {
            if (parameters.Background is BackgroundBlurSettings settings)
            {
                // Going through the properties rather than the fields raises change notifications
                // and, when a value differs, also runs UpdateImage.
                Blur = settings.BlurPercent;
                Grain = settings.GrainPercent;
            }
        }
    }
}

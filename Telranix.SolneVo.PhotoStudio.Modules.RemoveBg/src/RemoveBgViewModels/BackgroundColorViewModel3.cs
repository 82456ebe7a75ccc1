/*
 * Lets the user switch the background between a solid colour, a linear gradient and a radial
 * gradient. DataBind reads the stored background, sets one of three check flags and a display name
 * from its type, and navigates the background-colour region to the matching editor view. The three
 * commands each write a new BackgroundColorSettings through ModifySettings, reusing the previous
 * colours where the old background had them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;


namespace RemoveBgViewModels
{
    internal class BackgroundColorViewModel3 : SettingsViewModelBase
    {
        /// <summary>
        /// Used by DataBind to swap the editor view inside a fixed region name.
        /// </summary>
        private readonly IRegionManager _regionManager;
        private Boolean _isSolidColorChecked;
        private Boolean _isLinearGradientChecked;
        private Boolean _isRadialGradientChecked;
        private String _backgroundColorTypeName;
        private DelegateCommand _setSolidColorCommand;
        private DelegateCommand _setLinearGradientCommand;
        private DelegateCommand _setRadialGradientCommand;


        public BackgroundColorViewModel3(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator,
                IRegionManager regionManager, IArtBoardImageStorage imageStorage)
            : base(imageSettingsService, eventAggregator, imageStorage)
        {
            // Stored before BindIfReady runs, since any DataBind reached from it navigates through
            // this field.
            _regionManager = regionManager;

            BindIfReady();
        }


        protected override void DataBind(ImageSettings parameters)
        {
            var background = parameters.Background as BackgroundColorSettings;
            // When the background is missing or is not a colour background, the null-conditional
            // makes all three comparisons false, so every flag is cleared.
            SolidColorChecked = background?.Type == ImageColorType.SolidColor;
            LinearGradientChecked = background?.Type == ImageColorType.LinearGradient;
            RadialGradientChecked = background?.Type == ImageColorType.RadialGradient;
            // The discard arm keeps the previous name for an unknown or absent type instead of
            // clearing it.
            BackgroundColorTypeName = background?.Type switch
            {
                ImageColorType.SolidColor => StringTable.SolidColor,
                ImageColorType.LinearGradient => StringTable.LinearGradient,
                ImageColorType.RadialGradient => StringTable.RadialGradient,
                _ => BackgroundColorTypeName
            };

            // For any other type, or when there is no colour background, no navigation is
            // requested and the region keeps its current view.
            switch (background?.Type)
            {
                case ImageColorType.SolidColor:
                    _regionManager.RequestNavigate("RemoveBg_AdjustmentsBackgroundColorRegion", ViewNames.BackgroundColorView);
                    break;
                case ImageColorType.LinearGradient:
                    _regionManager.RequestNavigate("RemoveBg_AdjustmentsBackgroundColorRegion", ViewNames.BackgroundLinearGradientView);
                    break;
                case ImageColorType.RadialGradient:
                    _regionManager.RequestNavigate("RemoveBg_AdjustmentsBackgroundColorRegion", ViewNames.BackgroundRadialGradientView);
                    break;
            }
        }
        
        
        /// <summary>
        /// The three flags are set together in DataBind from distinct enum values, so at most one
        /// of them is true.
        /// </summary>
        public Boolean SolidColorChecked
        {
            get => _isSolidColorChecked;
            set => SetProperty(ref _isSolidColorChecked, value);
        }

        public Boolean LinearGradientChecked
        {
            get => _isLinearGradientChecked;
            set => SetProperty(ref _isLinearGradientChecked, value);
        }

        public Boolean RadialGradientChecked
        {
            get => _isRadialGradientChecked;
            set => SetProperty(ref _isRadialGradientChecked, value);
        }

        public String BackgroundColorTypeName
        {
            get => _backgroundColorTypeName;
            set => SetProperty(ref _backgroundColorTypeName, value);
        }


        /// <summary>
        /// Created on first access and then cached, so the view binds to the same command instance
        /// every time.
        /// </summary>
        public DelegateCommand SetSolidColorCommand => _setSolidColorCommand ?? (_setSolidColorCommand = new DelegateCommand(() =>
        {
            ModifySettings(settings =>
            {
                var background = settings.Background as BackgroundColorSettings;
                // The old settings object is replaced, not mutated. Only StartColor carries over,
                // and it falls back to RGB(55, 59, 68) when the old background had no colour.
                settings.Background = new BackgroundColorSettings
                {
                    Type = ImageColorType.SolidColor,
                    Color = new ColorSettings
                    {
                        StartColor = background?.Color?.StartColor ?? Color.FromRgb(55, 59, 68)
                    }
                };
            });
        }));

        public DelegateCommand SetLinearGradientCommand => _setLinearGradientCommand ?? (_setLinearGradientCommand = new DelegateCommand(() =>
        {
            ModifySettings(settings =>
            {
                var background = settings.Background as BackgroundColorSettings;
                // Both colours carry over and ScaleOrAngle resets to 0. For example, a radial
                // gradient from (10,20,30) to (40,50,60) at 45 becomes a linear one with the same
                // colours at 0.
                settings.Background = new BackgroundColorSettings
                {
                    Type = ImageColorType.LinearGradient,
                    Color = new ColorSettings
                    {
                        ScaleOrAngle = 0,
                        StartColor = background?.Color?.StartColor ?? Color.FromRgb(55, 59, 68),
                        EndColor = background?.Color?.EndColor ?? Color.FromRgb(66, 134, 244)
                    }
                };
            });
        }));

        public DelegateCommand SetRadialGradientCommand => _setRadialGradientCommand ?? (_setRadialGradientCommand = new DelegateCommand(() =>
        {
            ModifySettings(settings =>
            {
                var background = settings.Background as BackgroundColorSettings;
                // Same as the linear command but with the radial type; the end colour falls back
                // to RGB(66, 134, 244).
                settings.Background = new BackgroundColorSettings
                {
                    Type = ImageColorType.RadialGradient,
                    Color = new ColorSettings
                    {
                        ScaleOrAngle = 0,
                        StartColor = background?.Color?.StartColor ?? Color.FromRgb(55, 59, 68),
                        EndColor = background?.Color?.EndColor ?? Color.FromRgb(66, 134, 244)
                    }
                };
            });
        }));
    }
}

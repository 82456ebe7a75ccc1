/*
 * Keeps a color background's fill type in step with three check flags, a display name and the view
 * shown in the color-editor region. Because all three flags are compared against one Type, at most
 * one of them is ever true. Each of the three commands replaces the settings' background with a
 * new BackgroundColorSettings of one fill type through UpdateSettings. Colors carry over when the
 * old background was already a color background, and fixed defaults are used otherwise.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using RemoveBg.Internal;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels
{
    public class BackgroundByColorViewModel : ViewModelBase
    {
        private readonly IRegionManager _regionManager;

        private bool _solidColorChecked;
        private bool _linearGradientChecked;
        private bool _radialGradientChecked;

        private string _backgroundColorTypeName;

        private DelegateCommand _setSolidColorCommand;
        private DelegateCommand _setLinearGradientCommand;
        private DelegateCommand _setRadialGradientCommand;

        public BackgroundByColorViewModel(
            IImageSettingsService imageSettingsService,
            IEventAggregator eventAggregator,
            IRegionManager regionManager,
            IArtBoardImageStorage artBoardImageStorage)
            : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
            // Set ahead of the DataBind() call, because the DataBind(ImageSettings) override
            // dereferences this field when it navigates.
            _regionManager = regionManager;
            DataBind();
        }

        protected override void DataBind(ImageSettings settings)
        {
            // This is null when the background is not a color background, for example a
            // BackgroundImageSettings.
            var color = settings.Background as BackgroundColorSettings;

            // With a null color every comparison is false, so all three flags clear; otherwise
            // exactly one matches the single Type value.
            SolidColorChecked = color?.Type == ImageColorType.SolidColor;
            LinearGradientChecked = color?.Type == ImageColorType.LinearGradient;
            RadialGradientChecked = color?.Type == ImageColorType.RadialGradient;

            // A null or unlisted type falls to the discard arm, which keeps the current name
            // rather than clearing it.
            BackgroundColorTypeName = color?.Type switch
            {
                ImageColorType.SolidColor => StringTable.SolidColor,
                ImageColorType.LinearGradient => StringTable.LinearGradient,
                ImageColorType.RadialGradient => StringTable.RadialGradient,
                _ => BackgroundColorTypeName
            };

            // Only the three known types navigate; for a non-color background the region keeps
            // whatever view it last showed.
            switch (color?.Type)
            {
                case ImageColorType.SolidColor:
                    _regionManager.RequestNavigate("RemoveBg_AdjustmentsBackgroundColorRegion", RegionNames.SolidColorView);
                    break;
                case ImageColorType.LinearGradient:
                    _regionManager.RequestNavigate("RemoveBg_AdjustmentsBackgroundColorRegion", RegionNames.LinearGradientView);
                    break;
                case ImageColorType.RadialGradient:
                    _regionManager.RequestNavigate("RemoveBg_AdjustmentsBackgroundColorRegion", RegionNames.RadialGradientView);
                    break;
            }
        }

        public bool SolidColorChecked
        {
            get { return _solidColorChecked; }
            set { SetProperty(ref _solidColorChecked, value); }
        }

        public bool LinearGradientChecked
        {
            get { return _linearGradientChecked; }
            set { SetProperty(ref _linearGradientChecked, value); }
        }

        public bool RadialGradientChecked
        {
            get { return _radialGradientChecked; }
            set { SetProperty(ref _radialGradientChecked, value); }
        }

        public string BackgroundColorTypeName
        {
            get { return _backgroundColorTypeName; }
            set { SetProperty(ref _backgroundColorTypeName, value); }
        }

        /// <summary>
        /// Built on first access and cached by ??=, so bindings keep getting the same command
        /// instance.
        /// </summary>
        public DelegateCommand SetSolidColorCommand => _setSolidColorCommand ??= new DelegateCommand(() =>
        {
            UpdateSettings(settings =>
            {
                // Read before the background is replaced so its colors can carry over.
                var color = settings.Background as BackgroundColorSettings;

                // A whole new object replaces the background with only StartColor set, leaving the
                // other ColorSettings members at their defaults. Example: switching from a linear
                // gradient keeps its StartColor, while switching from an image background starts
                // at RGB 55, 59, 68.
                settings.Background = new BackgroundColorSettings
                {
                    Type = ImageColorType.SolidColor,
                    Color = new ColorSettings
                    {
                        StartColor = color?.Color?.StartColor ?? Color.FromRgb(55, 59, 68)
                    }
                };
            });
        });

        public DelegateCommand SetLinearGradientCommand => _setLinearGradientCommand ??= new DelegateCommand(() =>
        {
            UpdateSettings(settings =>
            {
                var color = settings.Background as BackgroundColorSettings;

                // ScaleOrAngle is reset to 0 on every switch. Both colors carry over from a
                // previous color background or fall back to RGB 55, 59, 68 and 66, 134, 244.
                settings.Background = new BackgroundColorSettings
                {
                    Type = ImageColorType.LinearGradient,
                    Color = new ColorSettings
                    {
                        ScaleOrAngle = 0,
                        StartColor = color?.Color?.StartColor ?? Color.FromRgb(55, 59, 68),
                        EndColor = color?.Color?.EndColor ?? Color.FromRgb(66, 134, 244)
                    }
                };
            });
        });

        public DelegateCommand SetRadialGradientCommand => _setRadialGradientCommand ??= new DelegateCommand(() =>
        {
            UpdateSettings(settings =>
            {
                var color = settings.Background as BackgroundColorSettings;

                // Identical to the linear command except for Type, so moving between the two
                // gradients keeps both colors but resets ScaleOrAngle.
                settings.Background = new BackgroundColorSettings
                {
                    Type = ImageColorType.RadialGradient,
                    Color = new ColorSettings
                    {
                        ScaleOrAngle = 0,
                        StartColor = color?.Color?.StartColor ?? Color.FromRgb(55, 59, 68),
                        EndColor = color?.Color?.EndColor ?? Color.FromRgb(66, 134, 244)
                    }
                };
            });
        });
    }
}

/*
 * Lets the user edit a radial gradient background for the current image, and keeps a stored list
 * of recently used gradients. DataBind reads the image settings. Only when the background is a
 * radial gradient does it copy the colors and scale into bindable properties and rebuild the
 * recent list from storage, flagging the entry that matches. Changing Scale or picking a recent
 * entry writes a new gradient background at once through ModifySettings. Color edits are only held
 * in the properties until a color picker closes, which writes them to the settings and adds them
 * to the recent list.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;

namespace RemoveBgViewModels
{
    internal class BackgroundColorViewModel : SettingsViewModelBase
    {
        private bool hasRecentColors;
        private GradientColor[] recentColors;
        private Color startColor;
        private Color endColor;
        private int scale;
        private DelegateCommand<GradientColor> selectRecentColorCommand;
        private DelegateCommand openStartColorPickerCommand;
        private bool isStartColorPickerOpened;
        private DelegateCommand openEndColorPickerCommand;
        private bool isEndColorPickerOpened;
        /// <summary>
        /// Stored list of recent gradients. DataBind reads it to build RecentColors, and
        /// AddRecentGradient reads it and writes it back.
        /// </summary>
        private readonly ISettingsStorage<RecentColorSettings> recentColorsSettingsStorage;

        public BackgroundColorViewModel(IImageSettingsService imageSettingsService,
            IEventAggregator eventAggregator, IArtBoardImageStorage imageStorage,
            ISettingsStorage<RecentColorSettings> recentColorsSettingsStorage)
            : base(imageSettingsService, eventAggregator, imageStorage)
        {
            this.recentColorsSettingsStorage = recentColorsSettingsStorage;
            BindIfReady();
        }

        protected override void DataBind(ImageSettings settings)
        {
            var colorSettings = settings.Background as BackgroundColorSettings;

            // Any other background, including a missing or non-color one, leaves the colors, scale
            // and recent list as they were.
            if (colorSettings?.Type != ImageColorType.RadialGradient)
                return;

            // The fixed colors are defaults used only when the gradient has no Color object. Scale
            // falls back to 0 the same way.
            StartColor = colorSettings?.Color?.StartColor ?? Color.FromRgb(55, 59, 68);
            EndColor = colorSettings?.Color?.EndColor ?? Color.FromRgb(66, 134, 244);
            Scale = colorSettings?.Color?.ScaleOrAngle ?? 0;

            // A null recent list in storage gives an empty array, so RecentColors is not null
            // after this binding.
            RecentColors = (recentColorsSettingsStorage.Get().RadialGradientRecentColors?
                               .Select(x =>
                               {
                                   var gColor = new GradientColor()
                                   {
                                       StartColor = x.StartColor,
                                       EndColor = x.EndColor,
                                       ScaleOrAngle = x.ScaleOrAngle
                                   };

                                   // Flags each stored gradient whose start color, end color and
                                   // scale all equal the current background. For example, a stored
                                   // (A, B, 10) is selected only if the background is also (A, B,
                                   // 10).
                                   gColor.IsSelected = colorSettings?.Type == ImageColorType.RadialGradient &&
                                                              x.StartColor == colorSettings?.Color?.StartColor &&
                                                              x.EndColor == colorSettings?.Color?.EndColor &&
                                                              x.ScaleOrAngle == colorSettings?.Color?.ScaleOrAngle;

                                   return gColor;
                               })
                               .ToArray())
                           ?? Array.Empty<GradientColor>();

            HasRecentColors = RecentColors.Any();
        }

        public bool HasRecentColors
        {
            get => hasRecentColors; 
            set => SetProperty(ref hasRecentColors, value);
        }

        public GradientColor[] RecentColors
        {
            get => recentColors; 
            set => SetProperty(ref recentColors, value);
        }

        public Color StartColor
        {
            get => startColor; 
            set => SetProperty(ref startColor, value); 
        }

        public Color EndColor
        {
            get => endColor; 
            set => SetProperty(ref endColor, value); 
        }

        public int Scale
        {
            get => scale;
            // Unlike the color setters, a scale change is applied to the image straight away,
            // pairing the new value with the current StartColor and EndColor.
            set =>
                SetProperty(ref scale, value,
                    () => ApplyGradient(new GradientColor()
                    {
                        StartColor = StartColor,
                        EndColor = EndColor,
                        ScaleOrAngle = value
                    }));
        }

        /// <summary>
        /// Created on first use. Choosing a recent entry applies it as the background directly,
        /// without touching the recent list.
        /// </summary>
        public DelegateCommand<GradientColor> SelectRecentColorCommand =>
            selectRecentColorCommand
            ?? (selectRecentColorCommand = new DelegateCommand<GradientColor>(ApplyGradient));

        private void ApplyGradient(GradientColor gradientColor)
        {
            // Replaces the whole background with a new radial gradient object instead of editing
            // the existing one.
            ModifySettings(settings => settings.Background = new BackgroundColorSettings()
            {
                Color = new ColorSettings()
                {
                    StartColor = gradientColor.StartColor,
                    EndColor = gradientColor.EndColor,
                    ScaleOrAngle = gradientColor.ScaleOrAngle
                },
                Type = ImageColorType.RadialGradient
            });
        }

        /// <summary>
        /// Only opens the picker. The edited color is committed when IsStartColorPickerOpened is
        /// set back to false.
        /// </summary>
        public DelegateCommand OpenStartColorPickerCommand =>
            openStartColorPickerCommand ??
            (openStartColorPickerCommand = new DelegateCommand(() => IsStartColorPickerOpened = true));

        public bool IsStartColorPickerOpened
        {
            get => isStartColorPickerOpened;
            set => SetProperty(ref isStartColorPickerOpened, value, () =>
            {
                // Closing the picker is the point where the edited colors reach the image settings
                // and the recent list.
                if (!value)
                    AddRecentGradient();
            });
        }

        public DelegateCommand OpenEndColorPickerCommand =>
            openEndColorPickerCommand ??
            (openEndColorPickerCommand = new DelegateCommand(() => IsEndColorPickerOpened = true));

        public bool IsEndColorPickerOpened
        {
            get => isEndColorPickerOpened;
            set => SetProperty(ref isEndColorPickerOpened, value, () =>
            {
                // Uses the same commit-on-close rule as the start picker, so edits to either color
                // reach the settings only through AddRecentGradient.
                if (!value)
                    AddRecentGradient();
            });
        }

        /// <summary>
        /// Builds one gradient from the current StartColor, EndColor and Scale. It adds that
        /// gradient to the stored recent list if it is new, then makes it the image background.
        /// </summary>
        private void AddRecentGradient()
        {
            ModifySettings(settings =>
            {
                var gradientColorSettings = new ColorSettings()
                {
                    StartColor = StartColor,
                    EndColor = EndColor,
                    ScaleOrAngle = Scale
                };

                var recentColors = recentColorsSettingsStorage.Get();

                // An exact match on all three values prevents a duplicate entry. For example, with
                // (A, B, 10) stored and (A, B, 20) current, the new entry is appended and the list
                // is stored again.
                if (!recentColors.RadialGradientRecentColors.Any(c =>
                        c.StartColor == StartColor && c.EndColor == EndColor && c.ScaleOrAngle == Scale))
                {
                    recentColors.RadialGradientRecentColors = recentColors.RadialGradientRecentColors
                        .Union(new[] { gradientColorSettings })
                        .ToArray();

                    recentColorsSettingsStorage.Store(recentColors);
                }

                // The background is set whether or not the recent list changed, using the same
                // ColorSettings object that may have been added to storage.
                settings.Background = new BackgroundColorSettings()
                {
                    Color = gradientColorSettings,
                    Type = ImageColorType.RadialGradient
                };
            });
        }
    }
}

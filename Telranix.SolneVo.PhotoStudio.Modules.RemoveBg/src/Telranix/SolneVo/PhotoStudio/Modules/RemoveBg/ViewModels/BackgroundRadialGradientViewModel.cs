/*
 * Edits a radial-gradient image background: it loads the current background settings into start
 * color, end color and scale, lists saved gradients from recent-color storage, and writes changes
 * back through the base class's UpdateSettings. Choosing a saved gradient or changing Scale
 * applies the change at once. Start and end colors are applied only when their color picker is
 * closed, and that also saves the combination to recent colors if it is new. The open-picker
 * commands only set the matching flag to true; setting it back to false triggers the apply.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;
using System;
using System.Linq;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels
{
    public class BackgroundRadialGradientViewModel : ViewModelBase
    {
        private bool _hasRecentColors;
        private GradientColor[] _recentColors;
        private Color _startColor;
        private Color _endColor;
        private int _scale;
        private DelegateCommand<GradientColor> _selectRecentColorCommand;
        private DelegateCommand _openStartColorPickerCommand;
        private bool _isStartColorPickerOpened;
        private DelegateCommand _openEndColorPickerCommand;
        private bool _isEndColorPickerOpened;
        private readonly ISettingsStorage<RecentColorSettings> _recentColorSettingsStorage;

        public BackgroundRadialGradientViewModel(
            IImageSettingsService imageSettingsService,
            IEventAggregator eventAggregator,
            IArtBoardImageStorage artBoardImageStorage,
            ISettingsStorage<RecentColorSettings> recentColorSettingsStorage)
            : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
            _recentColorSettingsStorage = recentColorSettingsStorage;
            DataBind();
        }

        /// <summary>
        /// Returns without changing any property unless the background is a BackgroundColorSettings
        /// of type RadialGradient, so the fields keep whatever they held before.
        /// </summary>
        protected override void DataBind(ImageSettings settings)
        {
            if (!(settings.Background is BackgroundColorSettings settingsBackground) ||
                settingsBackground.Type != ImageColorType.RadialGradient)
            {
                return;
            }

            // Scale is assigned after both colors because its change callback builds a gradient
            // from StartColor and EndColor. Missing colors fall back to fixed defaults, and a
            // missing scale falls back to 0.
            StartColor = settingsBackground?.Color?.StartColor ?? Color.FromRgb(55, 59, 68);
            EndColor = settingsBackground?.Color?.EndColor ?? Color.FromRgb(66, 134, 244);
            Scale = settingsBackground?.Color?.ScaleOrAngle ?? 0;

            var recentColorSettings = _recentColorSettingsStorage.Get();

            // A saved gradient is marked selected only when its start color, end color and
            // ScaleOrAngle all equal the current background's. For example, a saved scale of 40
            // against a current scale of 50 leaves it unselected. A null saved list produces an
            // empty array.
            RecentColors = recentColorSettings.RadialGradientRecentColors
                ?.Select(x => new GradientColor
                {
                    StartColor = x.StartColor,
                    EndColor = x.EndColor,
                    ScaleOrAngle = x.ScaleOrAngle,
                    IsSelected = settingsBackground?.Type == ImageColorType.RadialGradient
                                 && x.StartColor == settingsBackground?.Color?.StartColor
                                 && x.EndColor == settingsBackground?.Color?.EndColor
                                 && x.ScaleOrAngle == settingsBackground?.Color?.ScaleOrAngle
                })
                ?.ToArray() ?? Array.Empty<GradientColor>();

            // Derived from RecentColors each time the settings are bound, so it stays consistent
            // with the array.
            HasRecentColors = RecentColors.Any();
        }

        public bool HasRecentColors
        {
            get => _hasRecentColors;
            set => SetProperty(ref _hasRecentColors, value);
        }

        public GradientColor[] RecentColors
        {
            get => _recentColors;
            set => SetProperty(ref _recentColors, value);
        }

        public Color StartColor
        {
            get => _startColor;
            set => SetProperty(ref _startColor, value);
        }

        public Color EndColor
        {
            get => _endColor;
            set => SetProperty(ref _endColor, value);
        }

        public int Scale
        {
            get => _scale;
            // A new scale is applied immediately, combined with the current colors, through
            // SelectRecentColor. This path does not add the result to recent colors.
            set => SetProperty(ref _scale, value, () => SelectRecentColor(new GradientColor
            {
                StartColor = StartColor,
                EndColor = EndColor,
                ScaleOrAngle = value,
            }));
        }

        public DelegateCommand<GradientColor> SelectRecentColorCommand =>
            _selectRecentColorCommand ?? (_selectRecentColorCommand = new DelegateCommand<GradientColor>(SelectRecentColor));

        /// <summary>
        /// Replaces the whole background object rather than editing it. Both the recent-color
        /// command and Scale changes go through here.
        /// </summary>
        private void SelectRecentColor(GradientColor gradientColor)
        {
            UpdateSettings(settings => settings.Background = new BackgroundColorSettings
            {
                Color = new ColorSettings
                {
                    StartColor = gradientColor.StartColor,
                    EndColor = gradientColor.EndColor,
                    ScaleOrAngle = gradientColor.ScaleOrAngle,
                },
                Type = ImageColorType.RadialGradient,
            });
        }

        public DelegateCommand OpenStartColorPickerCommand =>
            _openStartColorPickerCommand ?? (_openStartColorPickerCommand = new DelegateCommand(OpenStartColorPicker));

        public bool IsStartColorPickerOpened
        {
            get => _isStartColorPickerOpened;
            // Only the transition to false, meaning the picker closed, applies the colors. Opening
            // the picker changes nothing else.
            set => SetProperty(ref _isStartColorPickerOpened, value, () =>
            {
                if (!value)
                {
                    ApplyColors();
                }
            });
        }

        public DelegateCommand OpenEndColorPickerCommand =>
            _openEndColorPickerCommand ?? (_openEndColorPickerCommand = new DelegateCommand(OpenEndColorPicker));

        public bool IsEndColorPickerOpened
        {
            get => _isEndColorPickerOpened;
            set => SetProperty(ref _isEndColorPickerOpened, value, () =>
            {
                if (!value)
                {
                    ApplyColors();
                }
            });
        }

        private void ApplyColors()
        {
            // All work runs inside the UpdateSettings callback, so the recent-color save and the
            // background change happen in the same update.
            UpdateSettings(settings =>
            {
                var newColor = new ColorSettings
                {
                    StartColor = StartColor,
                    EndColor = EndColor,
                    ScaleOrAngle = Scale,
                };

                var recentColorSettings = _recentColorSettingsStorage.Get();

                // Matches saved entries on all three values, so each combination is appended and
                // stored at most once. When an identical entry already exists, storage is not
                // written.
                if (!recentColorSettings.RadialGradientRecentColors.Any(x =>
                    x.StartColor == StartColor && x.EndColor == EndColor && x.ScaleOrAngle == Scale))
                {
                    recentColorSettings.RadialGradientRecentColors = recentColorSettings.RadialGradientRecentColors
                        .Union(new[] { newColor}).ToArray();

                    _recentColorSettingsStorage.Store(recentColorSettings);
                }

                // Runs even when the combination was already saved, so closing a picker always
                // applies the current colors and scale.
                settings.Background = new BackgroundColorSettings
                {
                    Color = newColor,
                    Type = ImageColorType.RadialGradient,
                };
            });
        }

        /// <summary>
        /// Only opens the picker; the colors are applied when IsStartColorPickerOpened returns to
        /// false.
        /// </summary>
        private void OpenStartColorPicker()
        {
            IsStartColorPickerOpened = true;
        }

        /// <summary>
        /// Like the start picker, nothing is applied until IsEndColorPickerOpened is set back to
        /// false.
        /// </summary>
        private void OpenEndColorPicker()
        {
            IsEndColorPickerOpened = true;
        }
    }
}

/*
 * Edits a linear-gradient background made of a start color, an end color and an angle. DataBind
 * loads these three values from the image settings and reads the stored recent gradients, marking
 * the one that matches the current background. Changing Angle or choosing a recent gradient writes
 * a new background through ModifySettings. Closing either color picker applies the current three
 * values and adds them to the recent list when they are new. StartColor and EndColor setters only
 * raise change notifications, so a picked color reaches the image when its picker closes.
 */
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;
using System;
using System.Linq;
using System.Windows.Media;

namespace RemoveBgViewModels
{
    internal class GradientBackgroundViewModel : SettingsViewModelBase
    {
        private bool _hasRecentColors;
        private GradientColor[] _recentColors;
        private Color _startColor;
        private Color _endColor;
        private int _angle;
        private DelegateCommand<GradientColor> _selectRecentColorCommand;
        private DelegateCommand _openStartColorPickerCommand;
        private bool _isStartColorPickerOpened;
        private DelegateCommand _openEndColorPickerCommand;
        private bool _isEndColorPickerOpened;
        private readonly ISettingsStorage<RecentColorSettings> _settingsStorage;

        public GradientBackgroundViewModel(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator,
            IArtBoardImageStorage artBoardImageStorage, ISettingsStorage<RecentColorSettings> settingsStorage) : base(
            imageSettingsService, eventAggregator, artBoardImageStorage)
        {
            // The storage is assigned before BindIfReady, so any binding run from there can
            // already read recent colors.
            _settingsStorage = settingsStorage;
            BindIfReady();
        }

        protected override void DataBind(ImageSettings settings)
        {
            // For any other background type this returns early, and the editor keeps the values it
            // held before.
            if (settings.Background is not BackgroundColorSettings background || background.Type != ImageColorType.LinearGradient) return;
            // A gradient background with a null Color falls back to these defaults, with an angle
            // of 0.
            StartColor = background.Color?.StartColor ?? Color.FromRgb(55, 59, 68);
            EndColor = background.Color?.EndColor ?? Color.FromRgb(66, 134, 244);
            Angle = background.Color?.ScaleOrAngle ?? 0;

            var recentColors = _settingsStorage.Get();
            // A recent entry is marked selected only when its start color, end color and angle all
            // equal the current background. A null stored list yields an empty array rather than
            // null.
            RecentColors = recentColors.LinearGradientRecentColors?.Select(x =>
                    new GradientColor
                    {
                        StartColor = x.StartColor,
                        EndColor = x.EndColor,
                        ScaleOrAngle = x.ScaleOrAngle,
                        IsSelected = background?.Type == ImageColorType.LinearGradient &&
                                     x.StartColor == background?.Color?.StartColor &&
                                     x.EndColor == background?.Color?.EndColor &&
                                     x.ScaleOrAngle == background?.Color?.ScaleOrAngle
                    })
                .ToArray() ?? Array.Empty<GradientColor>();

            // Recomputed on every bind, so it follows the freshly built list.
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

        public int Angle
        {
            get => _angle;
            // The callback passes the current colors and the new angle to SelectRecentColor. For
            // example, moving the angle to 45 applies a gradient with the current StartColor, the
            // current EndColor and an angle of 45.
            set => SetProperty(ref _angle,
                value,
                () => SelectRecentColor(new GradientColor
                {
                    StartColor = StartColor,
                    EndColor = EndColor,
                    ScaleOrAngle = value
                }),
                nameof(Angle));
        }

        /// <summary>
        /// Created on first access and reused afterwards. The command hands the chosen entry
        /// straight to SelectRecentColor.
        /// </summary>
        public DelegateCommand<GradientColor> SelectRecentColorCommand =>
            _selectRecentColorCommand ??= new DelegateCommand<GradientColor>(SelectRecentColor);

        private void SelectRecentColor(GradientColor recentColor)
        {
            // A new BackgroundColorSettings replaces the old background instead of being edited in
            // place. The gradient type is set explicitly, so DataBind accepts the result.
            ModifySettings(settings => settings.Background = new BackgroundColorSettings
            {
                Color = new ColorSettings
                {
                    StartColor = recentColor.StartColor,
                    EndColor = recentColor.EndColor,
                    ScaleOrAngle = recentColor.ScaleOrAngle
                },
                Type = ImageColorType.LinearGradient
            });
        }

        public DelegateCommand OpenStartColorPickerCommand =>
            _openStartColorPickerCommand ??= new DelegateCommand(OpenStartColorPicker);

        public bool IsStartColorPickerOpened
        {
            get => _isStartColorPickerOpened;
            // Only closing, when the new value is false, triggers the save. Opening just sets the
            // flag that the view binds to.
            set => SetProperty(ref _isStartColorPickerOpened,
                value,
                () => { if (!value) SaveColorPickerToRecent(); },
                nameof(IsStartColorPickerOpened));
        }

        public DelegateCommand OpenEndColorPickerCommand => _openEndColorPickerCommand ??= new DelegateCommand(OpenEndColorPicker);

        public bool IsEndColorPickerOpened
        {
            get => _isEndColorPickerOpened;
            set => SetProperty(ref _isEndColorPickerOpened,
                value,
                () => { if (!value) SaveColorPickerToRecent(); },
                nameof(IsEndColorPickerOpened));
        }

        private void SaveColorPickerToRecent()
        {
            ModifySettings(SaveColorToRecent);
        }

        private void OpenStartColorPicker()
        {
            IsStartColorPickerOpened = true;
        }

        private void OpenEndColorPicker()
        {
            IsEndColorPickerOpened = true;
        }

        private void SaveColorToRecent(ImageSettings settings)
        {
            // The current StartColor, EndColor and Angle are read here, so a color chosen in the
            // picker is captured at close time.
            var settingsItem = new ColorSettings
            {
                StartColor = StartColor,
                EndColor = EndColor,
                ScaleOrAngle = Angle
            };

            var recentColorSettings = _settingsStorage.Get();

            // Duplicates are detected by the exact color and angle triple. For example, with a
            // stored list [A], closing with B yields [A, B], while closing with A stores nothing.
            if (!recentColorSettings.LinearGradientRecentColors.Any(x => x.StartColor == StartColor &&
                                                                         x.EndColor == EndColor &&
                                                                         x.ScaleOrAngle == Angle))
            {
                recentColorSettings.LinearGradientRecentColors =
                    recentColorSettings.LinearGradientRecentColors.Union(new[] { settingsItem }).ToArray();
                _settingsStorage.Store(recentColorSettings);
            }

            // The background is applied whether or not the entry was new, so closing a picker
            // always pushes the picked colors to the image.
            settings.Background = new BackgroundColorSettings
            {
                Color = settingsItem,
                Type = ImageColorType.LinearGradient
            };
        }
    }
}

/*
 * Edits a linear-gradient background made of a start color, an end color and an angle, and keeps a
 * list of recently used gradients. DataBind(settings) loads the current background and the stored
 * recent gradients, and marks the recent entry that matches the current one. Changing the angle or
 * choosing a recent entry applies a new gradient right away through UpdateSettings. Closing either
 * color picker applies the current colors and angle, and first adds them to the stored recent list
 * if they are not already there.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels
{
    public class BackgroundLinearGradientViewModel : ViewModelBase
    {
        private bool hasRecentColors;

        private GradientColor[] recentColors;

        private Color startColor;

        private Color endColor;

        private int angle;

        private DelegateCommand<GradientColor>? selectRecentColorCommand;

        private DelegateCommand? openStartColorPickerCommand;

        private bool isStartColorPickerOpened;

        private DelegateCommand? openEndColorPickerCommand;

        private bool isEndColorPickerOpened;
        /// <summary>
        /// Recent gradients are read from here in DataBind(settings) and written back when a picker
        /// closes.
        /// </summary>
        private readonly ISettingsStorage<RecentColorSettings> recentColorSettingsStorage;

        public BackgroundLinearGradientViewModel(
            IImageSettingsService imageSettingsService,
            IEventAggregator eventAggregator,
            IArtBoardImageStorage artBoardImageStorage,
            ISettingsStorage<RecentColorSettings> recentColorSettingsStorage)
            : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
            // Assigned before the DataBind() call, so the storage is ready if that call reaches
            // the override below, which reads it.
            this.recentColorSettingsStorage = recentColorSettingsStorage;
            DataBind();
        }

        protected override void DataBind(ImageSettings settings)
        {           
            // Any other background kind or color type returns here and leaves every property at
            // its previous value.
            if (!(settings.Background is BackgroundColorSettings background) || background.Type != ImageColorType.LinearGradient)
            {
                return;
            }

            // The colors are set before Angle because the Angle setter's callback builds a
            // gradient from the current StartColor and EndColor. Assigning Angle here goes through
            // that setter, so it can also apply settings.
            StartColor = background.Color?.StartColor ?? Color.FromRgb(55, 59, 68);
            EndColor = background.Color?.EndColor ?? Color.FromRgb(66, 134, 244);
            Angle = background.Color?.ScaleOrAngle ?? 0;

            var recentSettings = recentColorSettingsStorage.Get();
            // A null stored list becomes an empty array, so RecentColors is never null after a
            // bind that gets past the type check.
            RecentColors = recentSettings.LinearGradientRecentColors?.Select(
                x =>
                {
                    var color = new GradientColor
                    {
                        StartColor = x.StartColor,
                        EndColor = x.EndColor,
                        ScaleOrAngle = x.ScaleOrAngle
                    };

                    // An entry is selected only when its start color, end color and angle all
                    // equal the current background's values.
                    color.IsSelected = background?.Type == ImageColorType.LinearGradient
                                       && x.StartColor == background.Color?.StartColor
                                       && x.EndColor == background.Color?.EndColor
                                       && x.ScaleOrAngle == background.Color?.ScaleOrAngle;

                    return color;
                })
                .ToArray() ?? Array.Empty<GradientColor>();

            // Lets the view show or hide the recent-colors area without checking the array length
            // itself.
            HasRecentColors = RecentColors.Any();
        }

        public bool HasRecentColors
        {
            get
            {
                return hasRecentColors;
            }

            set
            {
                SetProperty(ref hasRecentColors, value);
            }
        }

        public GradientColor[] RecentColors
        {
            get
            {
                return recentColors;
            }

            set
            {
                SetProperty(ref recentColors, value);
            }
        }

        public Color StartColor
        {
            get
            {
                return startColor;
            }

            set
            {
                SetProperty(ref startColor, value);
            }
        }

        public Color EndColor
        {
            get
            {
                return endColor;
            }

            set
            {
                SetProperty(ref endColor, value);
            }
        }

        public int Angle
        {
            get
            {
                return angle;
            }

            set
            {
                // An angle change applies at once, using the current colors and the new angle. It
                // does not add an entry to the recent list; that happens only when a picker
                // closes.
                SetProperty(ref angle, value, () => SelectRecentColor(new GradientColor
                {
                    StartColor = StartColor,
                    EndColor = EndColor,
                    ScaleOrAngle = value
                }));
            }
        }

        /// <summary>
        /// The command is created on first access and then reused.
        /// </summary>
        public DelegateCommand<GradientColor> SelectRecentColorCommand =>
            selectRecentColorCommand ?? (selectRecentColorCommand = new DelegateCommand<GradientColor>(SelectRecentColor));

        public DelegateCommand OpenStartColorPickerCommand =>
            openStartColorPickerCommand ?? (openStartColorPickerCommand = new DelegateCommand(OpenStartColorPickerPopup));

        public bool IsStartColorPickerOpened
        {
            get
            {
                return isStartColorPickerOpened;
            }

            set
            {
                // Only closing the picker, a change to false, applies the edited colors. Opening
                // it changes nothing in the image settings.
                SetProperty(ref isStartColorPickerOpened, value, () =>
                {
                    if (!value)
                    {
                        UpdateSettings(x => UpdateColorSetting(x));
                    }
                });
            }
        }

        public DelegateCommand OpenEndColorPickerCommand =>
            openEndColorPickerCommand ?? (openEndColorPickerCommand = new DelegateCommand(OpenEndColorPickerPopup));

        public bool IsEndColorPickerOpened
        {
            get
            {
                return isEndColorPickerOpened;
            }

            set
            {
                // Same as the start picker: the current colors and angle are applied only when the
                // picker closes.
                SetProperty(ref isEndColorPickerOpened, value, () =>
                {
                    if (!value)
                    {
                        UpdateSettings(x => UpdateColorSetting(x));
                    }
                });
            }
        }

        /// <summary>
        /// Replaces the whole Background with a new LinearGradient object rather than changing the
        /// existing one.
        /// </summary>
        private void SelectRecentColor(GradientColor recentColor)
        {
            UpdateSettings(x =>
            {
                x.Background = new BackgroundColorSettings
                {
                    Color = new ColorSettings
                    {
                        StartColor = recentColor.StartColor,
                        EndColor = recentColor.EndColor,
                        ScaleOrAngle = recentColor.ScaleOrAngle
                    },
                    Type = ImageColorType.LinearGradient
                };
            });
        }

        private void OpenStartColorPickerPopup()
        {
            IsStartColorPickerOpened = true;
        }

        private void OpenEndColorPickerPopup()
        {
            IsEndColorPickerOpened = true;
        }

        /// <summary>
        /// Applies the current StartColor, EndColor and Angle to the settings, and records them as
        /// a recent gradient if they are new.
        /// </summary>
        private void UpdateColorSetting(ImageSettings settings)
        {
            var color = new ColorSettings
            {
                StartColor = StartColor,
                EndColor = EndColor,
                ScaleOrAngle = Angle
            };

            var recentSettings = recentColorSettingsStorage.Get();
            // Example: if the stored list is [A, B] and the current gradient C differs from both
            // in some value, [A, B, C] is stored. If C matches B in all three values, the storage
            // is left unchanged.
            if (!recentSettings.LinearGradientRecentColors.Any(x => x.StartColor == StartColor && x.EndColor == EndColor && x.ScaleOrAngle == Angle))
            {
                recentSettings.LinearGradientRecentColors = recentSettings.LinearGradientRecentColors.Union(new[] { color }).ToArray();
                recentColorSettingsStorage.Store(recentSettings);
            }

            // The same ColorSettings instance built above goes into the background, so the applied
            // gradient matches the one compared against the recent list.
            settings.Background = new BackgroundColorSettings
            {
                Color = color,
                Type = ImageColorType.LinearGradient
            };
        }
    }
}

/*
 * Lets the user pick a solid background color and keeps a stored list of recent colors. When
 * DataBind receives settings whose background is a solid color, it fills SelectedColor and
 * RecentColors from those settings and the recent-color storage. A recent color chosen through
 * SelectRecentColorCommand replaces the background through UpdateSettings. Opening the picker sets
 * IsColorPickerOpened; setting it back to false takes NewRecentColor, appends it to the stored
 * list if it is new, and applies it as the background, so NewRecentColor must hold the picked
 * color before the picker closes.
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
    public class BackgroundColorViewModel : ViewModelBase
    {
        private readonly ISettingsStorage<RecentColorSettings> _recentColorSettingsStorage;
        private bool _hasRecentColors;
        private string? _selectedColor;
        private RecentColor[]? _recentColors;
        private Color _newRecentColor;
        private DelegateCommand<object>? _selectRecentColorCommand;
        private DelegateCommand? _openColorPickerCommand;
        private bool _isColorPickerOpened;

        public BackgroundColorViewModel(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage, ISettingsStorage<RecentColorSettings> recentColorSettingsStorage) : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
            _recentColorSettingsStorage = recentColorSettingsStorage;
            DataBind();
        }

        protected override void DataBind(ImageSettings settings)
        {
            // Any other background type, or a color background that is not solid, returns early
            // and leaves the previous SelectedColor and RecentColors untouched.
            if (settings.Background is not BackgroundColorSettings { Type: ImageColorType.SolidColor } bckgColor)
            {
                return;
            }

            // SelectedColor is the string form of the start color, or null when the background
            // carries no ColorSettings.
            SelectedColor = bckgColor.Type == ImageColorType.SolidColor ? bckgColor.Color?.StartColor.ToString() : null;

            var colorSettings = _recentColorSettingsStorage.Get();
            // The entry equal to the current start color is marked selected; for example, stored
            // [Red, Blue] with a Blue background marks only Blue. A null stored list becomes an
            // empty array, so HasRecentColors turns false.
            RecentColors = colorSettings.RecentColors?.Select(x => new RecentColor { Color = x, IsSelected = bckgColor.Type == ImageColorType.SolidColor && x == bckgColor.Color?.StartColor }).ToArray() ?? Array.Empty<RecentColor>();

            HasRecentColors = RecentColors.Any();
        }

        public bool HasRecentColors
        {
            get { return _hasRecentColors; }
            set { SetProperty(ref _hasRecentColors, value); }
        }

        public string? SelectedColor
        {
            get { return _selectedColor; }
            set { SetProperty(ref _selectedColor, value); }
        }

        public RecentColor[]? RecentColors
        {
            get { return _recentColors; }
            set { SetProperty(ref _recentColors, value); }
        }

        public Color NewRecentColor
        {
            get { return _newRecentColor; }
            set { SetProperty(ref _newRecentColor, value); }
        }

        public DelegateCommand<object> SelectRecentColorCommand => _selectRecentColorCommand ??= new DelegateCommand<object>(OnSelectRecentColor);

        private void OnSelectRecentColor(object color)
        {
            // The command parameter must be a boxed Color, or the unboxing cast throws before any
            // settings change.
            var selectedColor = (Color)color;
            UpdateSettings(settings =>
            {
                settings.Background = new BackgroundColorSettings()
                {
                    Color = new ColorSettings() { StartColor = selectedColor },
                    Type = ImageColorType.SolidColor
                };
            });
        }

        public DelegateCommand OpenColorPickerCommand => _openColorPickerCommand ??= new DelegateCommand(OnOpenColorPicker);

        public bool IsColorPickerOpened
        {
            get { return _isColorPickerOpened; }
            set
            {
                SetProperty(ref _isColorPickerOpened, value, () =>
                {
                    // Only the transition to closed applies the color, so whatever NewRecentColor
                    // holds at that moment is stored and used as the background.
                    if (!value)
                    {
                        // We consider a color has been added to the list if the color picker is closed
                        SortRecentColorSettings(NewRecentColor);
                    }
                });
            }
        }

        private void SortRecentColorSettings(Color newColor)
        {
            UpdateSettings(settings =>
            {
                var colorSettings = _recentColorSettingsStorage.Get();

                // A color already in the list leaves the list and the storage unchanged; for
                // example, [Red, Blue] plus Green becomes [Red, Blue, Green], while adding Blue
                // changes nothing.
                if (!colorSettings.RecentColors.Contains(newColor))
                {
                    // Union preserves order, additions happen on the tail
                    colorSettings.RecentColors = colorSettings.RecentColors.Union(new[] { newColor }).ToArray();
                    _recentColorSettingsStorage.Store(colorSettings);
                }

                // The background is replaced even when the color was already in the list.
                settings.Background = new BackgroundColorSettings()
                {
                    Color = new ColorSettings() { StartColor = newColor },
                    Type = ImageColorType.SolidColor
                };
            });
        }

        private void OnOpenColorPicker()
        {
            // Closing is handled in the IsColorPickerOpened setter, not in this command.
            IsColorPickerOpened = true;
        }
    }
}

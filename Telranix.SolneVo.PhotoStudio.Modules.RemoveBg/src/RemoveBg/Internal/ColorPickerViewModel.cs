/*
 * Drives the background color picker for an image whose background has been masked out, offering
 * fixed swatches for transparent, white and black plus a list of recently used colors kept in
 * their own settings storage. LoadImages builds the swatches, and ApplyMask renders each one as a
 * preview of the masked image on that background. Picking a swatch or a recent color, or closing
 * the custom picker, replaces the image settings' Background with a solid color. DataBind and
 * UpdateRecentColors read that background back to mark which color is selected.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RemoveBg.Internal
{
    internal class ColorPickerViewModel : ImageEditViewModelBase
    {
        private readonly ISettingsStorage<RecentColorSettings> _recentColorSettingsStorage;

        private string _selectedColor;
        public string SelectedColor
        {
            get => _selectedColor;
            set => SetProperty(ref _selectedColor, value);
        }

        public ColorPickerViewModel(
            IImageSettingsService imageSettingsService,
            IEventAggregator eventAggregator,
            IArtBoardImageStorage artBoardImageStorage,
            IImageProcessor imageProcessor,
            ISettingsStorage<RecentColorSettings> recentColorSettingsStorage) : base(imageSettingsService, eventAggregator, artBoardImageStorage, imageProcessor)
        {
            _recentColorSettingsStorage = recentColorSettingsStorage;
        }

        protected override void LoadImages(BitmapSource source)
        {
            // Each swatch's UniqueId is the color's ToString form, which ApplyMask and
            // SelectColorCommand parse back into a Color; the transparent swatch has no thumbnail
            // until ApplyMask gives it one.
            Images = new ObservableCollection<IDataItem>(new[]
            {
                new DataItem { UniqueId = Colors.Transparent.ToString() },
                new DataItem { UniqueId = Colors.White.ToString(), Thumbnail = BackgroundImageTools.FillCanvasToColor(Colors.White, 86, 86)  },
                new DataItem { UniqueId = Colors.Black.ToString(), Thumbnail = BackgroundImageTools.FillCanvasToColor(Colors.Black, 86, 86)  }
            });
            UpdateRecentColors();
        }

        protected override void ApplyMask(BitmapSource source, BitmapSource mask)
        {
            // Cast<DataItem> needs every item in Images to be a DataItem, as LoadImages creates
            // them; the transparent swatch previews the image with its background removed, and
            // each other swatch previews it on a fill of its own color.
            foreach (var item in Images.Cast<DataItem>())
            {
                var color = (Color)ColorConverter.ConvertFromString(item.UniqueId);
                item.Thumbnail = color == Colors.Transparent
                    ? source.RemoveBackground(mask)
                    : source.ChangeBackgroundToColor(color, mask);
                item.State = Telranix.SolneVo.Controls.Helpers.DataItemState.Normal;
            }
        }

        private IRecentColor[] _recentColors;
        public IRecentColor[] RecentColors
        {
            get => _recentColors;
            set => SetProperty(ref _recentColors, value);
        }

        private bool _hasRecentColors;
        public bool HasRecentColors
        {
            get => _hasRecentColors;
            set => SetProperty(ref _hasRecentColors, value);
        }

        protected override void DataBind(ImageSettings settings)
        {
            // SelectedColor holds the start color as a string only for a solid color background;
            // any other background type, or a missing Color, leaves it null.
            SelectedColor = settings.Background is BackgroundColorSettings background && background.Type == ImageColorType.SolidColor
                ? background.Color?.StartColor.ToString()
                : null;
            UpdateRecentColors();
        }

        private void UpdateRecentColors()
        {
            // Recent colors come from their own storage, but the selection mark comes from the
            // current image settings: a recent color is marked only when the background is solid
            // and its start color equals that color.
            var settings = _imageSettingsService.Get();
            var background = settings.Background as BackgroundColorSettings;

            var recentColorSettings = _recentColorSettingsStorage.Get();
            var colorModels = recentColorSettings.RecentColors?.Select(x => new RecentColor
            {
                Color = x,
                IsSelected = background?.Type == ImageColorType.SolidColor && x == background.Color?.StartColor
            }) ?? Enumerable.Empty<RecentColor>();

            // The AddNewRecentColor entry goes first, followed by the stored colors in their
            // stored order.
            RecentColors = new IRecentColor[] { new AddNewRecentColor() }
                .Union(colorModels)
                .ToArray();

            HasRecentColors = RecentColors.Any();
        }

        private DelegateCommand<IDataItem> _selectColorCommand;
        public DelegateCommand<IDataItem> SelectColorCommand
            => _selectColorCommand ??= new DelegateCommand<IDataItem>(item => SetColor((Color)ColorConverter.ConvertFromString(item.UniqueId)));

        private DelegateCommand<object> _selectRecentColorCommand;
        /// <summary>
        /// The command parameter must be a boxed Color, otherwise the cast throws.
        /// </summary>
        public DelegateCommand<object> SelectRecentColorCommand
            => _selectRecentColorCommand ??= new DelegateCommand<object>(param => SetColor((Color)param));

        private DelegateCommand _openColorPickerCommand;
        public DelegateCommand OpenColorPickerCommand
            => _openColorPickerCommand ??= new DelegateCommand(() => IsColorPickerOpened = true);

        private bool _isColorPickerOpened;
        public bool IsColorPickerOpened
        {
            get => _isColorPickerOpened;
            set
                => SetProperty(ref _isColorPickerOpened, value, () =>
                {
                    if (!value)
                    {
                        // When close color Picker, add NewRecentColor to RecentColors
                        AppendRecentColor(NewRecentColor);
                    }
                });
        }
        private Color _newRecentColor;
        public Color NewRecentColor
        {
            get => _newRecentColor;
            set => SetProperty(ref _newRecentColor, value);
        }


        /// <summary>
        /// The whole Background object is replaced rather than edited, so any earlier background
        /// type or gradient values are dropped.
        /// </summary>
        private void SetColor(Color color)
        {
            UpdateSettings(s =>
            {
                s.Background = new BackgroundColorSettings
                {
                    Color = new ColorSettings
                    {
                        StartColor = color
                    },
                    Type = ImageColorType.SolidColor
                };
            });
        }

        // Add new color to RecentColor list
        private void AppendRecentColor(Color newColor)
        {
            UpdateSettings(s =>
            {
                // Example: with stored colors Red and a new color Blue, the list becomes Red, Blue
                // and is stored; choosing Red again leaves storage untouched, and in both cases
                // the background is set to the new color in the same settings update.
                var recentColorSettings = _recentColorSettingsStorage.Get();
                if (!recentColorSettings.RecentColors.Contains(newColor))
                {
                    recentColorSettings.RecentColors = recentColorSettings.RecentColors
                    .Union(new[] { newColor })
                    .ToArray();
                    _recentColorSettingsStorage.Store(recentColorSettings);
                }
                s.Background = new BackgroundColorSettings
                {
                    Color = new ColorSettings
                    {
                        StartColor = newColor
                    },
                    Type = ImageColorType.SolidColor
                };
            });
        }
    }
}

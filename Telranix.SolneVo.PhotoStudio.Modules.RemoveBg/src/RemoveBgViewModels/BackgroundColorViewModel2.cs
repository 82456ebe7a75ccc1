/*
 * Drives the background-color picker for the background-removal editor. It offers three preset
 * swatches (transparent, white and black) whose thumbnails are re-rendered against the current
 * mask, plus a list of recent colors kept in a settings storage. Picking a preset or a recent
 * color writes a solid-color background through ModifySettings. On view load the recent list is
 * rebuilt with an add-new entry first, followed by the stored colors. Closing the color picker
 * commits NewRecentColor: it is inserted after that entry, the list is trimmed and persisted, and
 * the color is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Collections.Specialized;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Events;
using Prism.Commands;
using System.Windows.Media;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using DataItem = Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models.DataItem;

namespace RemoveBgViewModels
{
    class BackgroundColorViewModel2 : BackgroundEditorViewModel
    {
        private readonly ISettingsStorage<RecentColorSettings> recentColorSettingsStorage;

        /// <summary>
        /// Holds the string form of the current solid background color, or null when the background
        /// is not a solid color; DataBind is what fills it.
        /// </summary>
        private string selectedColor;

        /// <summary>
        /// In-memory list the view binds to; UpdateRecentColors puts the add-new entry at index 0
        /// and stored colors after it.
        /// </summary>
        private readonly ObservableCollection<IRecentColor> recentColors;

        private DelegateCommand viewLoadedCommand;
        private DelegateCommand<IDataItem> selectColorCommand;
        private DelegateCommand<object> selectRecentColorCommand;
        private DelegateCommand openColorPickerCommand;
        private DelegateCommand<System.Windows.Media.Color?> deleteColorCommand;

        private bool isColorPickerOpened = false;

        /// <summary>
        /// Color picked in the open color picker; committed only when IsColorPickerOpened turns
        /// false.
        /// </summary>
        private System.Windows.Media.Color newRecentColor;

        public BackgroundColorViewModel2(IImageSettingsService imageSettingsManager, IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage, IImageProcessor imageProcessor, ISettingsStorage<RecentColorSettings> recentColorsSettingsStorage)
            : base(imageSettingsManager, eventAggregator, artBoardImageStorage, imageProcessor)
        {
            recentColors = new ObservableCollection<IRecentColor>();
            recentColorSettingsStorage = recentColorsSettingsStorage;
            RecentColors.CollectionChanged += RecentColorsCollectionChanged;
        }

        public string SelectedColor
        {
            get => selectedColor;
            set => SetProperty(ref selectedColor, value);
        }

        protected override void LoadImages(BitmapSource output)
        {
            // Each preset's UniqueId is its color's string form, which ApplyMask and
            // SolidColorActionCommand parse back with ColorConverter; the transparent preset has
            // no thumbnail until ApplyMask runs.
            Images = new ObservableCollection<IDataItem>(new[]
            {
                new DataItem() { UniqueId = Colors.Transparent.ToString() },
                new DataItem() { UniqueId = Colors.White.ToString(), Thumbnail = ImageProcessor.FillCanvasToColor(Colors.White, 86, 86) },
                new DataItem() { UniqueId = Colors.Black.ToString(), Thumbnail = ImageProcessor.FillCanvasToColor(Colors.Black, 86, 86) }
            });
        }

        protected override void ApplyMask(BitmapSource bitmap, BitmapSource maskBitmap)
        {
            foreach (DataItem image in Images.Cast<DataItem>())
            {
                var color = (System.Windows.Media.Color)ColorConverter.ConvertFromString(image.UniqueId);

                // Transparent shows the cut-out with its background removed, while every other
                // preset is composited over its own color using the same mask.
                image.Thumbnail = color == Colors.Transparent
                    ? ImageProcessor.RemoveBackground(bitmap, maskBitmap)
                    : ImageProcessor.ChangeBackgroundToColor(bitmap, color, maskBitmap);

                image.State = Telranix.SolneVo.Core.Enums.DataItemState.Current;
            }
        }

        public ObservableCollection<IRecentColor> RecentColors => recentColors;

        /// <summary>
        /// Greater than one because index 0 is the add-new entry, so a count of one means no stored
        /// colors.
        /// </summary>
        public bool HasRecentColors => RecentColors.Count > 1;

        protected override void DataBind(ImageSettings imageSettings)
        {
            SelectedColor = (imageSettings.Background as BackgroundColorSettings)?.Type == ImageColorType.SolidColor
            ? (imageSettings.Background as BackgroundColorSettings)?.Color?.StartColor.ToString()
            : null;
        }

        private void UpdateRecentColors()
        {
            var imageSettings = imageSettingsService.Get();
            var imageSettingsAsBackgroundColorSettings = imageSettings.Background as BackgroundColorSettings;

            // An entry is marked selected only when the background is a solid color whose start
            // color equals it; a null stored list yields no entries.
            IEnumerable<RecentColor> recentColors = recentColorSettingsStorage.Get().RecentColors?.Select(x => new RecentColor() {Color = x, IsSelected = imageSettingsAsBackgroundColorSettings?.Type == ImageColorType.SolidColor && x == imageSettingsAsBackgroundColorSettings?.Color?.StartColor }) ?? Enumerable.Empty<RecentColor>();

            // Clearing first keeps a repeated view load from duplicating entries.
            RecentColors.Clear();
            RecentColors.Add(new AddNewRecentColor());
            RecentColors.AddRange(recentColors);
        }

        public DelegateCommand ViewLoadedCommand => viewLoadedCommand ?? (viewLoadedCommand = new DelegateCommand(ViewLoadedActionCommand));

        public DelegateCommand<IDataItem> SelectColorCommand => selectColorCommand ?? (selectColorCommand = new DelegateCommand<IDataItem>(SolidColorActionCommand));

        public DelegateCommand<object> SelectRecentColorCommand => selectRecentColorCommand ?? (selectRecentColorCommand = new DelegateCommand<object>(RecentColorActionCommand));

        public DelegateCommand OpenColorPickerCommand => openColorPickerCommand ?? (openColorPickerCommand = new DelegateCommand(OpenColorPickerCommandAction));

        public DelegateCommand<System.Windows.Media.Color?> DeleteColorCommand => deleteColorCommand ?? (deleteColorCommand = new DelegateCommand<System.Windows.Media.Color?>(DeleteColorActionCommand));

        public bool IsColorPickerOpened
        {
            get => isColorPickerOpened;

            // Prism's SetProperty runs this callback only when the value changes, so only a
            // true-to-false transition commits NewRecentColor; setting false twice commits once.
            set => SetProperty(ref isColorPickerOpened, value, () =>
            {
                if (!value)
                {
                    UpdateColorCommand(NewRecentColor);
                }
            });
        }

        public System.Windows.Media.Color NewRecentColor
        {
            get => newRecentColor;
            set => SetProperty(ref newRecentColor, value);
        }

        private void ViewLoadedActionCommand()
        {
            UpdateRecentColors();
        }

        private void SelectSolidColor(System.Windows.Media.Color color)
        {
            ModifySettings(settings => settings.Background = new BackgroundColorSettings()
            {
                Color = new ColorSettings() { StartColor = color },
                Type = ImageColorType.SolidColor
            });
        }

        /// <summary>
        /// Clears all selection flags, then adds the color to the front of the recent list and
        /// storage if it is new, or reselects its existing entry, and in both cases sets it as the
        /// solid background.
        /// </summary>
        private void UpdateColorCommand(System.Windows.Media.Color newRecentColor)
        {
            CommonExtensions.ForEach(RecentColors, rc =>
            {
                if (rc is RecentColor recentColor)
                {
                    recentColor.IsSelected = false;
                }
            });

            ModifySettings(settings =>
            {
                var recentColors = recentColorSettingsStorage.Get();

                if (!recentColors.RecentColors.Contains(newRecentColor))
                {
                    // Index 1 places the newest color right after the add-new entry.
                    RecentColors.Insert(1, new RecentColor { Color = newRecentColor, IsSelected = true });

                    // The cap counts the add-new entry, so at most 23 colors remain. For example,
                    // 23 stored colors plus the insert gives 25 items; the last, oldest one is
                    // dropped, leaving 24 items and 23 persisted colors.
                    if (RecentColors.Count > 24)
                    {
                        RecentColors.RemoveAt(RecentColors.Count - 1);
                    }

                    // Skip(1) drops the add-new entry, and any entry that is not a RecentColor
                    // maps to null and is filtered out, so storage mirrors the visible order.
                    recentColors.RecentColors = RecentColors.Skip(1).Select(x => (x as RecentColor)?.Color).Where(x => x != null).Cast<System.Windows.Media.Color>().ToArray();
                    recentColorSettingsStorage.Store(recentColors);
                }
                else
                {
                    // An existing color keeps its position, and storage is not rewritten.
                    CommonExtensions.ForEach(RecentColors, rc =>
                    {
                        if (rc is RecentColor recentColor && recentColor.Color == newRecentColor)
                        {
                            recentColor.IsSelected = true;
                        }
                    });
                }

                // Runs in both branches, so the background changes even when the color was already
                // in the list.
                settings.Background = new BackgroundColorSettings()
                {
                    Color = new ColorSettings() { StartColor = newRecentColor },
                    Type = ImageColorType.SolidColor
                };
            });
        }

        private void OpenColorPickerCommandAction()
        {
            IsColorPickerOpened = true;
        }

        private void DeleteColorActionCommand(System.Windows.Media.Color? color)
        {
            if (!color.HasValue) return;

            // Single needs exactly one matching entry and throws InvalidOperationException
            // otherwise; entries that are not RecentColor compare as null and never match.
            var recentColorToDelete = RecentColors.Single(rc => (rc as RecentColor)?.Color == color.Value);
            RecentColors.Remove(recentColorToDelete);

            var recentColorsStorage = recentColorSettingsStorage.Get();

            // Storage is re-read and filtered on its own rather than rebuilt from the in-memory
            // list.
            recentColorsStorage.RecentColors = recentColorsStorage.RecentColors.Except(new[] { color.Value }).ToArray();

            recentColorSettingsStorage.Store(recentColorsStorage);
        }

        private void RecentColorsCollectionChanged(object s, NotifyCollectionChangedEventArgs c)
        {
            RaisePropertyChanged(nameof(HasRecentColors));
        }

        private void SolidColorActionCommand(IDataItem item)
        {
            // Relies on UniqueId being a parseable color string as set in LoadImages.
            SelectSolidColor((System.Windows.Media.Color)ColorConverter.ConvertFromString(item.UniqueId));
        }

        private void RecentColorActionCommand(object color)
        {
            // The command parameter must be a boxed Color; unboxing anything else throws. Unlike
            // closing the picker, this leaves the recent list and its selection flags unchanged.
            SelectSolidColor((System.Windows.Media.Color)color);
        }
    }
}

/*
 * Keeps a list of recently used solid background colors, lets the user apply one of them, and adds
 * new ones picked in a color picker. The list is read from a recent-color settings store when the
 * view loads, and each entry is marked selected if it matches the image's current solid
 * background. When the picker flag turns false, NewRecentColor is added to the front of the list,
 * the list is capped at 24 entries and saved, and the color becomes the background. The picker
 * therefore has to set NewRecentColor before it clears IsColorPickerOpened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;

namespace RemoveBgViewModels
{
   internal class RecentColorsViewModel : SettingsViewModelBase
   {
      private string _selectedColor;
      private readonly ObservableCollection<IRecentColor> _recentColors;
      private Color _newRecentColor;
      private DelegateCommand _viewLoadedCommand;
      private DelegateCommand<object> _selectRecentColorCommand;
      private DelegateCommand _openColorPickerCommand;
      private bool _isColorPickerOpened;
      private readonly ISettingsStorage<RecentColorSettings> _recentColorSettings;

      public RecentColorsViewModel(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator, IArtBoardImageStorage artBoardImageStorage, ISettingsStorage<RecentColorSettings> recentColorSettings)
         : base(imageSettingsService, eventAggregator, artBoardImageStorage)
      {
         _recentColors = new ObservableCollection<IRecentColor>();
         _recentColorSettings = recentColorSettings;
         RecentColors.CollectionChanged += OnCollectionChanged;
      }

      protected override void DataBind(ImageSettings settings)
      {
         // Only a solid-color background updates SelectedColor; for any other background type the
         // property keeps whatever value it held before.
         if ((settings.Background as BackgroundColorSettings)?.Type != ImageColorType.SolidColor)
         {
            return;
         }

         // WPF Color.ToString gives a "#AARRGGBB" hex string, so SelectedColor holds text rather
         // than a Color.
         SelectedColor = (settings.Background as BackgroundColorSettings)?.Type == ImageColorType.SolidColor
            ? (settings.Background as BackgroundColorSettings)?.Color?.StartColor.ToString()
            : null;
      }

      private void LoadRecentColors()
      {
         ImageSettings settings = imageSettingsService.Get();
         var backgroundColorSettings = settings.Background as BackgroundColorSettings;
         // Each stored color becomes an entry, and only the one equal to the current solid
         // StartColor is marked selected. A null stored list gives an empty sequence, so the
         // visible list is cleared.
         IEnumerable<RecentColor> recentColors =
            _recentColorSettings.Get().RecentColors?.Select(x => new RecentColor { Color = x, IsSelected = backgroundColorSettings?.Type == ImageColorType.SolidColor && x == backgroundColorSettings?.Color?.StartColor })
            ?? Enumerable.Empty<RecentColor>();
         RecentColors.Clear();
         RecentColors.AddRange(recentColors);
      }

      public string SelectedColor
      {
         get => _selectedColor;
         set => SetProperty(ref _selectedColor, value);
      }

      public ObservableCollection<IRecentColor> RecentColors => _recentColors;
      public bool HasRecentColors => RecentColors.Count > 0;
      public Color NewRecentColor
      {
         get => _newRecentColor;
         set => SetProperty(ref _newRecentColor, value);
      }

      public DelegateCommand ViewLoadedCommand => _viewLoadedCommand ??= new DelegateCommand(OnViewLoaded);

      public DelegateCommand<object> SelectRecentColorCommand => _selectRecentColorCommand ??= new DelegateCommand<object>(OnSelectRecentColor);

      private void OnViewLoaded()
      {
         LoadRecentColors();
      }

      private void ApplyRecentColor(Color color)
      {
         // This replaces the whole background object, so any earlier color settings beyond
         // StartColor are dropped.
         ModifySettings(settings => settings.Background = new BackgroundColorSettings { Color = new ColorSettings { StartColor = color }, Type = ImageColorType.SolidColor });
      }

      public DelegateCommand OpenColorPickerCommand => _openColorPickerCommand ??= new DelegateCommand(OnColorPickerCommand);

      /// <summary>
      /// Gets or sets the flag indicating whether the Color Picker window is opened.
      /// </summary>
      public bool IsColorPickerOpened
      {
         get => _isColorPickerOpened;
         // The callback runs after the flag changes. A change to false means the picker closed,
         // and that commits NewRecentColor as both a recent color and the background.
         set => SetProperty(ref _isColorPickerOpened, value,
            onChanged: () =>
            {
               if (!value)
               {
                  InsertNewRecentColor(NewRecentColor);
               }
            });
      }

      private void InsertNewRecentColor(Color color)
      {
         // All selections are cleared first, so afterwards only the inserted or matching color is
         // selected.
         RecentColors.ForEach(rc =>
         {
            if (rc is RecentColor recentColor)
            {
               recentColor.IsSelected = false;
            }
         });

         ModifySettings(settings =>
         {
            var storedSettings = _recentColorSettings.Get();
            // The duplicate check runs against the stored array, not the visible collection.
            if (!storedSettings.RecentColors.Contains(color))
            {
               RecentColors.Insert(0, new RecentColor { Color = color, IsSelected = true });
               // For example, with 24 entries the insert makes 25, and the last and oldest entry
               // is removed so 24 remain.
               if (RecentColors.Count > 24)
               {
                  RecentColors.RemoveAt(RecentColors.Count - 1);
               }

               // The stored array is rebuilt from the visible order, so the newest color comes
               // first.
               storedSettings.RecentColors = RecentColors.Select(rc => rc as RecentColor).Where(rc => rc != null).Select(rc => rc.Color).ToArray();
               _recentColorSettings.Store(storedSettings);
            }
            else
            {
               // A color that is already known keeps its place in the list and is only marked
               // selected again.
               RecentColors.ForEach(rc =>
               {
                  if (rc is RecentColor recentColor && recentColor.Color == color)
                  {
                     recentColor.IsSelected = true;
                  }
               });
            }

            // The background is set to the chosen solid color whether the color was new or already
            // present.
            settings.Background = new BackgroundColorSettings { Color = new ColorSettings { StartColor = color }, Type = ImageColorType.SolidColor };
         });
      }

      private void OnColorPickerCommand()
      {
         IsColorPickerOpened = true;
      }

      private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Bindings to HasRecentColors are refreshed on every add, remove or clear.
         RaisePropertyChanged(nameof(HasRecentColors));
      }

      private void OnSelectRecentColor(object rc)
      {
         // The command parameter must be a boxed Color; any other type makes this cast throw
         // InvalidCastException.
         ApplyRecentColor((Color)rc);
      }
   }
}

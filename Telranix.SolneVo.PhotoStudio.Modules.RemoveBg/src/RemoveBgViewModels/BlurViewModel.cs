/*
 * Offers three fixed background blur strengths as thumbnail tiles and applies the chosen one to
 * the image settings. LoadImages creates the tiles in the Loading state, each with a preview of
 * the whole image blurred. ApplyMask later replaces each still-loading preview with a blur of only
 * the background, using the mask, and marks the tile Default. Each tile's UniqueId holds its blur
 * percent as text, which is parsed back when the tile is selected or masked. DataBind turns the
 * current percent into the same text so the matching tile can be shown as selected.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core.DataModel;
using DataItem = Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models.DataItem;
using Telranix.SolneVo.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;

namespace RemoveBgViewModels
{
    internal class BlurViewModel : BackgroundEditorViewModel
    {
        private DelegateCommand<IDataItem> selectBlurCommand;
        private string selectedBlur;

        public BlurViewModel(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator,
            IArtBoardImageStorage imageStorage, IImageProcessor imageProcessor) 
            : base(imageSettingsService, eventAggregator, imageStorage, imageProcessor)
        {
        }

        public DelegateCommand<IDataItem> SelectBlurCommand =>
            selectBlurCommand ?? (selectBlurCommand = new DelegateCommand<IDataItem>(ApplyBackgroundBlur));

        public string SelectedBlur
        {
            get => selectedBlur;
            set => SetProperty(ref selectedBlur, value);
        }

        private void ApplyBackgroundBlur(IDataItem option)
        {
            ModifySettings(settings =>
            {
                // The percent comes from the tile's UniqueId, which must be a whole number from 0
                // to 255 for byte.Parse to succeed. Grain is always set to zero here.
                settings.Background = new BackgroundBlurSettings()
                {
                    BlurPercent = byte.Parse(option.UniqueId),
                    GrainPercent = 0
                };                
            });
        }

        protected override void LoadImages(BitmapSource source)
        {
            Images =
                new ObservableCollection<IDataItem>(new[]
                {
                    new DataItem()
                    {
                        // The blur percent doubles as the tile's identifier, so these three
                        // strings are the only values SelectBlurCommand and ApplyMask will parse.
                        UniqueId = 30.ToString(),
                        State = DataItemState.Loading,
                        Thumbnail = ImageProcessor.Blur(source, 30)
                    },
                    new DataItem()
                    {
                        UniqueId = 60.ToString(),
                        State = DataItemState.Loading,
                        Thumbnail = ImageProcessor.Blur(source, 60)
                    },
                    new DataItem()
                    {
                        UniqueId = 90.ToString(),
                        State = DataItemState.Loading,
                        Thumbnail = ImageProcessor.Blur(source, 90)
                    }
                });
        }

        protected override void ApplyMask(BitmapSource source, BitmapSource mask)
        {
            // Only tiles still in the Loading state are processed, so finished tiles keep their
            // masked thumbnails. The cast relies on the tiles being the DataItem objects built in
            // LoadImages.
            foreach (var item in Images.Where(x => x.State == DataItemState.Loading).Cast<DataItem>())
            {
                var blurPercent = byte.Parse(item.UniqueId);

                item.Thumbnail = ImageProcessor.BlurBackground(source, blurPercent, 0, mask);
                item.State = DataItemState.Default;
            }
        }

        protected override void DataBind(ImageSettings settings)
        {
            var blurSettings = settings.Background as BackgroundBlurSettings;
            // For example, a BlurPercent of 60 gives "60", which equals the middle tile's
            // UniqueId. For a background that is not a blur this is null, so no tile matches.
            SelectedBlur = blurSettings?.BlurPercent.ToString();
        }
    }
}

/*
 * Base class for background editors that show small previews of the loaded photo. It reads the
 * source and mask from image storage, scales them down, and hands them to derived classes through
 * LoadImages and ApplyMask. A bitmap event reloads the previews on the UI thread, and a created
 * mask is reapplied on a worker thread. On construction, whatever the storage already holds is
 * processed in that same order.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Events;
using Prism.Mvvm;
using Task = System.Threading.Tasks.Task;


namespace RemoveBgViewModels
{
    internal abstract class BackgroundEditorViewModel : SettingsViewModelBase
    {
        private readonly IArtBoardImageStorage _imageStorage;
        protected readonly IImageProcessor ImageProcessor;
        private ObservableCollection<IDataItem> _images;


        protected BackgroundEditorViewModel(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator, IArtBoardImageStorage imageStorage, IImageProcessor imageProcessor)
            : base(imageSettingsService, eventAggregator, imageStorage)
        {
            _images = new ObservableCollection<IDataItem>();
            _imageStorage = imageStorage;
            ImageProcessor = imageProcessor;

            eventAggregator.GetEvent<BitmapEvent>().Subscribe(PreviewLoadHandle, ThreadOption.UIThread);
            // Queued on the UI dispatcher so it runs after derived constructors have finished;
            // any exception is rethrown from the continuation.
            Application.Current.Dispatcher.InvokeAsync(GetImageSources).Task.Await(exception => throw exception);
        }


        public ObservableCollection<IDataItem> Images
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }


        /// <summary>
        /// The mask work goes to the thread pool, so ApplyMask in derived classes runs off the UI
        /// thread.
        /// </summary>
        protected override async void OnBackgroundMaskCreated(BitmapPairPayload args)
        {
            await Task.Run(ApplyMaskAndRefresh);
        }

        /// <summary>
        /// The payload is ignored and may be null; the source is always read from storage.
        /// </summary>
        private void PreviewLoadHandle(BitmapPayload args)
        {
            var source = GetBackgroundSource();
            LoadImages(source);
        }

        private void GetImageSources()
        {
            var image = _imageStorage.Get();

            // PreviewLoadHandle completes synchronously before the mask work is started.
            if (image?.Source != null)
            {
                PreviewLoadHandle(null);
            }

            if (image?.Mask != null)
            {
                OnBackgroundMaskCreated(null);
            }
        }

        protected void ApplyMaskAndRefresh()
        {
            var source = GetBackgroundSource();
            var mask = GetMask();
            ApplyMask(source, mask);
            // Replacing the collection with a copy raises a change for Images, so bindings refresh
            // items that ApplyMask changed in place. BindIfReady is then marshalled to the UI
            // thread and waited on.
            Images = new ObservableCollection<IDataItem>(Images);
            Application.Current.Dispatcher.Invoke(BindIfReady);
        }


        private BitmapSource GetBackgroundSource()
        {
            var source = _imageStorage.Get().Source;
            // Source and mask are resized with the same 128 argument, so they are scaled alike.
            return ImageProcessor.ResizeProportionally(source, 128);
        }

        private BitmapSource GetMask()
        {
            var mask = _imageStorage.Get().Mask;
            return ImageProcessor.ResizeProportionally(mask, 128);
        }


        protected abstract void LoadImages(BitmapSource background);
        protected abstract void ApplyMask(BitmapSource source, BitmapSource mask);
    }
}

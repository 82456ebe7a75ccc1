/*
 * Drives the background-removal editor: it listens on the event aggregator for a new primary
 * image, mask results, settings changes, manual selection strokes, resets and view-mode changes,
 * and keeps its bindable image, size and selection state in step. Reprocessing goes through
 * UpdateImageWithCurrentSettings, which picks a user-drawn mask, the stored mask or the raw
 * source, runs the image service on a worker thread, adds a watermark and publishes a
 * BitmapSetEvent. The same view model handles that event: it stores the unwatermarked result in
 * the shared artboard storage and displays the watermarked one. IsLoading is a counter that goes
 * up before each publish and down when the result arrives.
 */
using System.Threading.Tasks;
using Prism.Events;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents.DualView;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using CommunityToolkit.Mvvm.Input;
using Telranix.SolneVo.UserManagement.Event;
using Telranix.SolneVo.UserManagment.Enum;
using DeepEqual.Syntax;

namespace RemoveBgViewModels
{
    /// <summary>
    /// Background removal editor view model.
    /// </summary>
    internal class RemoveBgEditorViewModel : SettingsViewModelBase
    {
        #region Members

        private readonly IArtBoardImageStorage _artBoardImageStorage;
        private readonly IEventAggregator _eventAggregator;
        private readonly IImageService _imageService;
        private readonly IImageProcessor _imageProcessor;
        /// <summary>
        /// True only when the latest mask is usable. It decides whether settings are applied
        /// through SetupByMask and whether the selection overlay takes its alpha from the mask.
        /// </summary>
        private bool _isProcessed;
        private int _imageWidth;

        private int _imageHeight;

        private WriteableBitmap _selectionImage;

        private BitmapSource _sourceImage;
        private BitmapSource _modifiedImage;
        /// <summary>
        /// A counter rather than a flag, so overlapping requests each add one and each arriving
        /// result removes one.
        /// </summary>
        private int _isLoading;
        private bool _canSelect;
        private BeforeAfterDisplayMode _dualViewMode;
        private SelectionType _selectionType;
        private byte _selectionBrushSize;

        #endregion

        #region Constructor

        public RemoveBgEditorViewModel(IArtBoardImageStorage artBoardImageStorage,
                             IEventAggregator eventAggregator,
                             IImageService imageService,
                             IImageSettingsService imageSettingsService,
                             IImageProcessor imageProcessor)
            : base(imageSettingsService, eventAggregator, artBoardImageStorage)
        {
            // default values
            _selectionType = SelectionType.Edge;
            // The same defaults that UpdateLocalSetting falls back to when settings carry no
            // selection.
            _selectionBrushSize = 64;

            _artBoardImageStorage = artBoardImageStorage;
            _eventAggregator = eventAggregator;
            _imageService = imageService;
            _imageProcessor = imageProcessor;

            // Subscriptions are made before the initial image load below, and every handler is
            // marshalled to the UI thread because each one sets bound properties.
            _eventAggregator.GetEvent<BitmapSetEvent>().Subscribe(OnApplyFilterToImage, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FlagEvent>().Subscribe(OnCanSelect, ThreadOption.UIThread);
            _eventAggregator.GetEvent<WriteableBitmapEvent>().Subscribe(OnManualSelection, ThreadOption.UIThread);
            _eventAggregator.GetEvent<Telranix.SolneVo.UserManagement.Event.AuthorizationChangedEvent>().Subscribe(OnAuthorizationChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<BitmapEvent>().Subscribe(OnPrimaryImageChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<SignalEvent>().Subscribe(OnResetImage, ThreadOption.UIThread);
            _eventAggregator.GetEvent<DualViewModeChangedEvent>().Subscribe(OnDualViewsModeChanged, ThreadOption.UIThread);
                        
            // on initialization get the primary artboard image
            var primaryImagePayload = new BitmapPayload();
            // If storage is empty, the payload holds null and OnPrimaryImageChanged leaves the
            // state untouched.
            primaryImagePayload.SetBitmap(_artBoardImageStorage.Get()?.Source);
            OnPrimaryImageChanged(primaryImagePayload);
        }

        #endregion

        #region Public properties

        public int ImageWidth
        {
            get => _imageWidth;
            set => SetProperty(ref _imageWidth, value, nameof(ImageWidth));
        }

        public int ImageHeight
        {
            get => _imageHeight;
            set => SetProperty(ref _imageHeight, value, nameof(ImageHeight));
        }

        public WriteableBitmap SelectionImage
        {
            get => _selectionImage;
            set => SetProperty(ref _selectionImage, value, nameof(SelectionImage));
        }

        public BitmapSource SourceImage
        {
            get => _sourceImage;
            set => SetProperty(ref _sourceImage, value, nameof(SourceImage));
        }

        public BitmapSource ModifiedImage
        {
            get => _modifiedImage;
            set => SetProperty(ref _modifiedImage, value, nameof(ModifiedImage));
        }

        public int IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value, nameof(IsLoading));
        }

        public bool CanSelect
        {
            get => _canSelect;
            set => SetProperty(ref _canSelect, value, nameof(CanSelect));
        }

        public BeforeAfterDisplayMode DualViewMode
        {
            get => _dualViewMode;
            set => SetProperty(ref _dualViewMode, value, nameof(DualViewMode));
        }

        public SelectionType SelectionType
        {
            get => _selectionType;
            set => SetProperty(ref _selectionType, value, nameof(SelectionType));
        }

        public byte SelectionBrushSize
        {
            get => _selectionBrushSize;
            set => SetProperty(ref _selectionBrushSize, value, nameof(SelectionBrushSize));
        }

        #endregion

        #region Event Handling
        
        private void OnDualViewsModeChanged(DualViewChangedPayload payload)
        {
            //switches between single and dual view
            DualViewMode = payload.Mode;
        }

        private void OnAuthorizationChanged(AuthorizationChangedPayload payload)
        {
            // Only the Start and ResetVisibility values trigger a rebind. Every other
            // authorization change is ignored.
            if (payload.Value != AuthorizationChangedValue.Start && payload.Value != AuthorizationChangedValue.ResetVisibility)
            {
                return;
            }
            BindIfReady();
        }

        private void OnApplyFilterToImage(BitmapSetPayload payload)
        {
            var artboardImage = _artBoardImageStorage.Get();
            if (artboardImage != null)
            {
                // The artboard keeps the unwatermarked secondary bitmap, while the view shows the
                // watermarked tertiary one.
                artboardImage.ModifiedImage = payload.GetSecondary();
                _artBoardImageStorage.Store(artboardImage);
            }

            ModifiedImage = payload.GetTertiary();
            // Balances the increment made before the matching publish in
            // UpdateImageWithCurrentSettings or OnBackgroundMaskCreated.
            IsLoading--;
        }

        protected override async void OnBackgroundMaskCreated(BitmapPairPayload payload)
        {
            // For example, a secondary bitmap that is a single color gives false whatever the
            // primary holds. A varied secondary together with a primary that has masked pixels
            // gives true.
            _isProcessed = !_imageProcessor.HasSingleColor(payload.GetSecondary()) && _imageProcessor.HasMaskedPixels(payload.GetPrimary());
            // The brush paints on the selection overlay, so each new mask starts a fresh one.
            OnResetImage();

            // A usable mask is handed to the base handling. Otherwise the secondary bitmap is
            // published unchanged, as both the source and the filtered image.
            if (_isProcessed)
            {
                base.OnBackgroundMaskCreated(payload);
            }
            else
            {
                // Raised here because this path skips the overload that takes settings, which does
                // its own increment.
                IsLoading++;
                await UpdateImageWithCurrentSettings(payload.GetSecondary(), payload.GetSecondary());
            }

            BindIfReady();
        }

        protected override async void OnSettingsChanged(ImageSettingsPairPayload settings)
        {
            // Special behavior for the Selection setting: when the type or size changes, update the UI
            // instead of launching another asynchronous call
            var oldSelection = settings.GetOld().Selection;
            var newSelection = settings.GetNew().Selection;
            // For example, when the old brush size is 64 and the new one is 32, the selections
            // differ, so only SelectionType and SelectionBrushSize change and no image work runs.
            bool selectionUnchanged = oldSelection.IsDeepEqual(newSelection);

            if (!selectionUnchanged) { UpdateLocalSetting(settings.GetNew()); }
            else { await UpdateImageWithCurrentSettings(settings.GetNew()); }
        }

        protected override async void DataBind(ImageSettings settings)
        {
            await UpdateImageWithCurrentSettings(settings);
        }

        private void UpdateLocalSetting(ImageSettings settings)
        {
            // Null settings or a null selection fall back to Edge and 64, the constructor
            // defaults.
            SelectionType = settings?.Selection?.Type ?? SelectionType.Edge;
            SelectionBrushSize = settings?.Selection?.BrushSize ?? 64;
        }

        private void OnResetImage()
        {
            var artboardImage = _artBoardImageStorage.Get();

            // The mask is read before the user mask is cleared and stored, so the overlay below
            // can still use it.
            var mask = artboardImage?.Mask;

            if (artboardImage != null)
            {
                artboardImage.UserDefinedMask = null;
                _artBoardImageStorage.Store(artboardImage);
            }
            
            // Uses ImageWidth and ImageHeight, which OnPrimaryImageChanged sets, so the overlay
            // matches the current image's pixel size.
            var selectionColor = _imageProcessor.CreateBitmapWithColorPalette(ImageWidth, ImageHeight);
            SelectionImage = _isProcessed ? 
                                            _imageProcessor.AddAlphaChannel(selectionColor, mask) :
                                            _imageProcessor.AddAlphaChannel(selectionColor);
        }

        private void OnManualSelection(WriteableBitmapPayload payload)
        {
            var artboardImage = _artBoardImageStorage.Get();
            if (artboardImage == null)
            {
                return;
            }

            var maskSize = artboardImage.Mask?.Size();
            var selectionSize = payload?.GetBitmap()?.Size();
            // A stroke bitmap whose size differs from the stored mask is dropped, and nothing is
            // stored or rebound.
            if (maskSize != selectionSize)
            {
                return;
            }

            // Storing the stroke as UserDefinedMask makes the next update use
            // SetupByUserDefinedSelection instead of the computed mask.
            artboardImage.UserDefinedMask = payload?.GetBitmap();
            _artBoardImageStorage.Store(artboardImage);
            SelectionImage = payload?.GetBitmap();
            BindIfReady();
        }

        private void OnCanSelect(FlagPayload payload)
        {
            CanSelect = payload.GetFlag();
        }

        private void OnPrimaryImageChanged(BitmapPayload payload)
        {
            // A null bitmap is ignored, so the previous image, size and selection state stay in
            // place.
            if (payload.GetBitmap() != null)
            {
                // Selection is turned off for the new image until a FlagEvent turns it on again.
                CanSelect = false;

                ImageHeight = payload.GetBitmap().PixelHeight;
                ImageWidth = payload.GetBitmap().PixelWidth;

                SourceImage = payload.GetBitmap();
                // Both images start as the same bitmap until a processed result is published and
                // replaces ModifiedImage.
                ModifiedImage = payload.GetBitmap();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Update image on-screen with current settings
        /// </summary>
        private async Task UpdateImageWithCurrentSettings(ImageSettings settings)
        {
            var artboardImage = _artBoardImageStorage.Get();

            var sourceImage = artboardImage?.Source;
            var mask = artboardImage?.Mask;

            // Nothing is published and IsLoading is left unchanged unless both a source and a mask
            // are stored.
            if (sourceImage != null && mask != null)
            {
                IsLoading++;
                // Used as-is when there is no user mask and the mask is not usable, so the
                // unmodified source gets watermarked and published.
                var newMask = sourceImage;

                if (artboardImage?.UserDefinedMask != null)
                {
                    // The user mask is cloned and frozen so that the worker thread can read it,
                    // because an unfrozen WPF bitmap is tied to the thread that created it. The
                    // clone also keeps later edits to the stored mask from reaching the running
                    // task.
                    var userDefinedMask = artboardImage.UserDefinedMask.Clone();
                    userDefinedMask.Freeze();
                    newMask = await Task.Run(() => _imageService.SetupByUserDefinedSelection(sourceImage, userDefinedMask, settings));
                }
                else if (_isProcessed)
                {
                    newMask = await Task.Run(() => _imageService.SetupByMask(sourceImage, mask, settings));
                }

                await UpdateImageWithCurrentSettings(sourceImage, newMask);
            }
        }

        #endregion

        private async Task UpdateImageWithCurrentSettings(BitmapSource sourceImage, BitmapSource imageWithAppliedFilters)
        {
            // Watermarking runs off the UI thread. The filtered image is kept separately so that
            // storage gets the unwatermarked version.
            var imageWithWaterMark = await Task.Run(() => _imageService.SetupWatermark(imageWithAppliedFilters));
            var payload = new BitmapSetPayload();
            payload.SetPrimary(sourceImage);
            payload.SetSecondary(imageWithAppliedFilters);
            payload.SetTertiary(imageWithWaterMark);
            // This view model's own OnApplyFilterToImage receives the payload, stores the
            // secondary bitmap, displays the tertiary one and lowers IsLoading.
            _eventAggregator.GetEvent<BitmapSetEvent>().Publish(payload);
        }
    }
}

/*
 * Supplies the background-removal result to the host for export, thumbnails, printing and handing
 * back a compatible bitmap. Every path starts from the art board storage's modified image and
 * falls back to its source. Watermarking depends, in order, on the try-and-buy service, the base
 * class and the current licence. Export switches to PNG when the background is a solid transparent
 * color. The view model counts as busy until the first BitmapPairEvent clears IsLoading.
 * GetCurrentEdits turns the background settings into analytics entries, which GetCompatibleBitmap
 * attaches when changes are applied.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Events;
using RemoveBgViewModels;
using Colors = System.Windows.Media.Colors;
using Path = System.IO.Path;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels
{
    public class RemoveBackgroundViewModel : PhotoStudioViewModel
    {
        #region constructors and destructors

        public RemoveBackgroundViewModel(
            RemoveBackgroundDocument document,
            IArtBoardImageStorage artBoardImageStorage,
            IImageSettingsService imageSettingsService)
            : base(document)
        {
            _artBoardImageStorage = artBoardImageStorage;
            _imageSettingsService = imageSettingsService;

            IsLoading = true;
            // No ThreadOption is given, so Prism runs the handler on the publishing thread. The
            // IsLoading setter queues its command requery through the application dispatcher.
            _eventAggregator.GetEvent<BitmapPairEvent>().Subscribe(OnArtBoardLoadCompleted);
        }

        #endregion

        #region methods
        
        private void OnArtBoardLoadCompleted(BitmapPairPayload payload)
        {
            IsLoading = false;
        }

        /// <summary>
        /// The watermark is added before scaling, so scaling works on the watermarked image.
        /// </summary>
        protected override void ExportCore(Stream stream, CancellationToken token)
        {
            var image = GetModifiedImage();
            image = AddWatermarkIfNeeded(image);
            image = ScaleImageIfNeeded(image);

            var bitmap = new SaveReportProgressBitmap(image, 10);
            bitmap.ProgressPercentageChanged += OnBitmapProgregChanged;
            // The handler is detached in finally, so the bitmap stops reporting to this view model
            // even when saving throws or is cancelled.
            try
            {
                SaveAsJpegOrPngToStream(bitmap, null, stream, token);
            }
            finally
            {
                bitmap.ProgressPercentageChanged -= OnBitmapProgregChanged;
            }
        }

        private void OnBitmapProgregChanged(SaveReportProgressBitmap sender, SaveReportProgressBitmapProgressEventArgs e)
        {
            OnExportProgress(new ExportProgressEventArgs(e.Progress, null)); 
        }

        public override ThumbnailBitmap QueryThumbnail()
        {
            var source = GetModifiedImage();
            
            var length = new ImageLength(ImageLengthType.LongEdge, 512, true);
            length.ComputeSize(source.PixelWidth, source.PixelHeight, out var width, out var height);
            var resized = new ResizedBitmap(source, width, height, IppiInterpolationType.IppCubic);
            var thumbnail = new ThumbnailBitmap(resized, source.PixelWidth, source.PixelHeight, 96, 96);

            if (IsWatermarkVisible)
            {
                // The scale is the thumbnail width divided by the original width. For example, a
                // 512-pixel-wide thumbnail of a 4000-pixel-wide original gives 0.128, which
                // shrinks the watermark by the same factor as the image.
                var scale = (double)thumbnail.PixelWidth / thumbnail.OriginalPixelWidth;
                thumbnail = (ThumbnailBitmap)ApplyWatermark(thumbnail, scale);
            }
            
            // Freezing makes the WPF bitmap immutable, so it can be used from other threads.
            thumbnail.Freeze();
            return thumbnail;
        }

        public override BitmapSource GetImageForPrint()
        {
            var modifiedImage = GetModifiedImage();

            if (IsWatermarkVisible)
            {
                // Printing uses the full-size image, so the watermark is applied at scale 1.
                modifiedImage = ApplyWatermark(modifiedImage, 1);
            }

            return modifiedImage;
        }

        public override ImageExportSettings ExportSettings
        {
            get
            {
                // The base settings are changed only for a transparent background, for example
                // "photo.jpg" becomes "photo.png" with the PNG format. All other cases return the
                // base settings untouched.
                var export = base.ExportSettings;
                
                if (IsBackgroundTransparent())
                {
                    export.Format = ImageExportFormat.Png;
                    export.FileName = Path.ChangeExtension(export.FileName, ".png");
                }
                
                return export;
            }
        }

        private bool IsBackgroundTransparent()
        {
            // Only a BackgroundColorSettings of SolidColor type whose start color equals
            // Colors.Transparent (ARGB 0,255,255,255) counts. Color equality compares every
            // channel, so another fully transparent color such as ARGB 0,0,0,0 does not match.
            if (_imageSettingsService.Get().Background is BackgroundColorSettings colorSettings
                && colorSettings.Type == ImageColorType.SolidColor
                && colorSettings?.Color?.StartColor == Colors.Transparent)
            {
                return true;
            }

            return false;
        }

        public override BitmapSource GetCompatibleBitmap(bool applyChanges, out ThumbnailBitmap thumbnail, out CompatibleBitmapMetadata metadata)
        {
            metadata = Document.CompatibleBitmapMetadata;
            BitmapSource bitmap;

            if (applyChanges)
            {
                // Raises the licence to at least Basic. Values that already compare at or above
                // Basic are kept.
                if (metadata.License < LicenseFlags.Basic)
                {
                    metadata.License = LicenseFlags.Basic;
                }

                bitmap = GetModifiedImage();
                bitmap.FreezeSelfAndAncestors();

                // Leaving the thumbnail null makes the block below build one from the modified
                // bitmap.
                thumbnail = null; // We need to get a new thumnbail
                metadata.Modules.Add("RemoveBg");
                metadata.Edits.AddRange(GetCurrentEdits());
            }
            else
            {
                // Without changes, the stored source and its stored thumbnail are returned. The
                // bitmap is null when storage holds no image.
                var image = _artBoardImageStorage.Get();
                bitmap = image?.Source;
                bitmap?.Freeze();
                var thumb = image?.Thumbnail;
                if (thumb != null)
                {
                    thumbnail = new ThumbnailBitmap(thumb, bitmap.PixelWidth, bitmap.PixelHeight, 96, 96);
                }
                else
                {
                    thumbnail = null; // Will recompute a new one (should never happen)
                }
            }

            if (thumbnail == null)
            {
                // A thumbnail is built only when the bitmap's buffer can be obtained. Otherwise
                // the method returns with a null thumbnail.
                if (bitmap != null && bitmap.TryGetBuffer(out var _, out var _))
                {
                    // If a buffer is available, create the thumbnail from the bitmap
                    ImageLength.Thumbnail.ComputeSize(bitmap.PixelWidth, bitmap.PixelHeight, out var thumbWidth, out var thumbHeight);
                    thumbnail = new ThumbnailBitmap(new ResizedBitmap(bitmap, thumbWidth, thumbHeight, IppiInterpolationType.IppCubic), bitmap.PixelWidth, bitmap.PixelHeight, 96, 96);
                }
            }

            return bitmap;
        }

        public override AnalyticsEditCollection GetCurrentEdits()
        {
            var analyticsEditCollection = new AnalyticsEditCollection();

            // The settings come from the DesignerContext service lookup, not from the
            // _imageSettingsService field.
            var settings = ((IImageSettingsService)DesignerContext.GetService(typeof(IImageSettingsService))).Get();
            if (settings.Background is BackgroundBlurSettings backgroundBlur)
            {
                analyticsEditCollection.Add("RemoveBg", "Type", "Blur");

                // Only the exact values 30, 60 and 90 get named levels. Any other value, for
                // example 45, is reported as Custom.
                if (backgroundBlur.BlurPercent == 30)
                {
                    analyticsEditCollection.Add("RemoveBg", "Blur-Amount", "Low");
                }
                else if (backgroundBlur.BlurPercent == 60)
                {
                    analyticsEditCollection.Add("RemoveBg", "Blur-Amount", "Medium");
                }
                else if (backgroundBlur.BlurPercent == 90)
                {
                    analyticsEditCollection.Add("RemoveBg", "Blur-Amount", "High");
                }
                else
                {
                    analyticsEditCollection.Add("RemoveBg", "Blur-Amount", "Custom");
                }

                // A grain of 0 or less is reported as Off.
                if (backgroundBlur.GrainPercent > 0)
                {
                    analyticsEditCollection.Add("RemoveBg", "Blur-Grain", "On");
                }
                else
                {
                    analyticsEditCollection.Add("RemoveBg", "Blur-Grain", "Off");
                }
            }
            else if (settings.Background is BackgroundColorSettings backgroundColor)
            {
                analyticsEditCollection.Add("RemoveBg", "Type", "Color");

                // Only the gradient's start color is compared. Exact Black, White or Transparent
                // are named, and every other color, such as dark gray, is reported as Custom.
                if (backgroundColor.Color.StartColor == Colors.Black)
                {
                    analyticsEditCollection.Add("RemoveBg", "Color", "Black");
                }
                else if (backgroundColor.Color.StartColor == Colors.White)
                {
                    analyticsEditCollection.Add("RemoveBg", "Color", "White");
                }
                else if (backgroundColor.Color.StartColor == Colors.Transparent)
                {
                    analyticsEditCollection.Add("RemoveBg", "Color", "Transparent");
                }
                else
                {
                    analyticsEditCollection.Add("RemoveBg", "Color", "Custom");
                }
            }
            else if (settings.Background is BackgroundImageSettings backgroundImage)
            {
                analyticsEditCollection.Add("RemoveBg", "Type", "Image");

                if (backgroundImage.Type == BackgroundImageType.UserDefinedImage)
                {
                    analyticsEditCollection.Add("RemoveBg", "Image", "Custom");
                }
                else
                {
                    // Just send the filename of the background
                    var backgroundName = Path.GetFileName(backgroundImage.ImagePath);
                    analyticsEditCollection.Add("RemoveBg", "Image", backgroundName);
                }
            }
            // For a background of any other type the collection is returned empty.
            return analyticsEditCollection;
        }

        private BitmapSource GetModifiedImage()
        {
            var image = _artBoardImageStorage.Get();
            // Prefers the modified image and falls back to the source. The result is null when
            // storage returns no image or both images are null.
            return (BitmapSource)image?.ModifiedImage ?? (BitmapSource)image?.Source;
        }
        #endregion

        #region attributes

        /// <summary>
        /// Stays busy until the first BitmapPairEvent clears IsLoading, even when the base class is
        /// idle.
        /// </summary>
        public override bool IsBusy => base.IsBusy || IsLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (SetAndRaisePropertyChanged(ref _isLoading, value))
                {
                    // After a change, busy state is refreshed and command CanExecute is queued for
                    // re-evaluation at Render priority, so bound buttons reflect the new loading
                    // state.
                    UpdateIsBusy(false);
                        Application.Current.Dispatcher.BeginInvoke(() => System.Windows.Input.CommandManager.InvalidateRequerySuggested(), System.Windows.Threading.DispatcherPriority.Render);
                }
            }
        }

        public override bool IsWatermarkVisible
        {
            get
            {
                // The checks run in order. If the service hides watermarks, nothing else matters.
                // If the base class shows one, that wins. Otherwise only the three Basic licence
                // values hide it, and any other licence value shows it.
                if (!_tryAndBuyService.DisplayWatermark)
                {
                    return false;
                }

                if (base.IsWatermarkVisible)
                {
                    return true;
                }

                switch (CurrentLicence)
                {
                    // No watermark if user owns the Module (use license flags from entitlement to determine this module status)
                    case LicenseFlags.Basic:
                    case LicenseFlags.BasicSubscribe:
                    case LicenseFlags.BasicMod:
                        return false;
                    default:
                        return true;
                }
            }
        }

        private readonly IArtBoardImageStorage _artBoardImageStorage;
        private readonly IImageSettingsService _imageSettingsService;
        /// <summary>
        /// Starts true, matching the loading state the constructor sets, until the first bitmap
        /// pair arrives.
        /// </summary>
        private bool _isLoading = true;

        #endregion
    }
}

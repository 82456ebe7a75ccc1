/*
 * Builds the final edited picture from a source image and a foreground mask. The mask comes either
 * ready-made or derived from a user selection. SetupByMask first refines the mask's edge:
 * smoothing runs, then contrast. It then branches on the runtime type of the background settings
 * into an image, colour or gradient, or blur background. Every pixel operation is delegated to the
 * image processor. SetupWatermark is a separate step that stamps a watermark on the result when
 * the current license and the art board image's metadata call for it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Helpers;
using Telranix.SolneVo.PhotoStudio.Core.Services;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
	public class ImageService : IImageService
	{
		private readonly IImageProcessor _imageProcessor;
		private readonly IFileService _fileService;
        private readonly IEmbeddedResourcesService _embeddedResourcesService;
        private readonly ILicenseService _licenseService;
        private readonly IArtBoardImageStorage _artBoardImageStorage;
        private readonly ITryAndBuyService _tryAndBuyService;

        public ImageService(IImageProcessor imageProcessor, IFileService fileService, IEmbeddedResourcesService embeddedResourcesService, ILicenseService licenseService, IArtBoardImageStorage artBoardImageStorage, ITryAndBuyService tryAndBuyService)
		{
			_imageProcessor = imageProcessor;
			_fileService = fileService;
            _embeddedResourcesService = embeddedResourcesService;
            _licenseService = licenseService;
            _artBoardImageStorage = artBoardImageStorage;
            _tryAndBuyService = tryAndBuyService;
        }

		public BitmapSource SetupByUserDefinedSelection(BitmapSource source, BitmapSource selection, ImageSettings settings)
		{
			// The selection is turned into a mask first, so a user-drawn selection and a computed
			// mask go through the same refinement and background path below.
			BitmapSource mask = _imageProcessor.GetMaskBySelection(source, selection);

			return SetupByMask(source, mask, settings);
		}

		public BitmapSource SetupByMask(BitmapSource source, BitmapSource mask, ImageSettings settings)
		{
			// The null-conditional makes a missing Edge compare as null, which is not greater than
			// zero, so both edge steps are skipped rather than throwing.
			if (settings.Edge?.SmoothingPixels > 0)
			{
				mask = _imageProcessor.SmoothMask(mask, settings.Edge.SmoothingPixels, source);
			}

			if (settings.Edge?.ContrastPercent > 0)
			{
				mask = _imageProcessor.ChangeMaskContrast(mask, settings.Edge.ContrastPercent);
			}

			BitmapSource result;

			// The switch matches on the concrete settings type, so the order of cases matters only
			// if these types ever share a hierarchy; a null or unknown Background falls to default
			// and leaves the source untouched.
			switch (settings.Background)
			{
				case BackgroundImageSettings backgroundSettings:
                    result = ApplyUserDefinedImageBackground(source, mask, backgroundSettings);
					break;

				case BackgroundColorSettings colorSettings:
                    result = ChangeBackground(source, mask, colorSettings);
                    break;

				case BackgroundBlurSettings blurSettings:
                    result = BlurBackground(source, mask, blurSettings);
					break;
				default:
					result = source;
					break;
			}
			
			return result;
		}

        public BitmapSource SetupWatermark(BitmapSource source)
        {
            var artBoardImage = _artBoardImageStorage.Get();
            // The watermark applies for the None, StoreA and StoreB license values. It also
            // applies when the image was made under a higher license value than the one now
            // active, because the enum values are compared numerically.
            bool addWatermark = _licenseService.License == LicenseFlags.None || _licenseService.License == LicenseFlags.StoreA || _licenseService.License == LicenseFlags.StoreB
                                                                                    || artBoardImage.Metadata.License > _licenseService.License;
            // Both conditions must hold; either one being false returns the source unchanged.
            if (!addWatermark || !_tryAndBuyService.DisplayWatermark)
                return source;

            var watermarkBitmap = new BitmapImage(UriHelper.MakePackUri("Resources/watermark.png", Assembly.GetEntryAssembly()));
            // Freezing makes the WPF bitmap immutable, so it can be passed to the processor
            // without being tied to the creating thread.
            watermarkBitmap.Freeze();

            return _imageProcessor.ApplyWatermark(source, watermarkBitmap);
        }

        private BitmapSource BlurBackground(BitmapSource source, BitmapSource mask, BackgroundBlurSettings settings)
        {
            return _imageProcessor.BlurBackground(source, settings.BlurPercent, settings.GrainPercent, mask);
        }

        private BitmapSource ChangeBackground(BitmapSource source, BitmapSource mask, BackgroundColorSettings settings)
        {
            // With no colour chosen, the source is returned unchanged rather than composited.
            if (settings.Color == null)
                return source;

            switch (settings.Type)
            {
                case ImageColorType.SolidColor:
                    // A transparent solid colour means "no background": the processor cuts the
                    // subject out instead of filling behind it.
                    if (settings.Color.StartColor == Colors.Transparent)
                    {
                        return _imageProcessor.RemoveBackground(source, mask);
                    }

                    return _imageProcessor.ChangeBackgroundToColor(source, settings.Color.StartColor.Value, mask);
                case ImageColorType.LinearGradient:
                    {
                        // The gradient is rendered at the source's pixel size before compositing;
                        // StartColor and EndColor are read with .Value, so both must be set for
                        // gradient types.
                        BitmapSource gradientImage = _imageProcessor.ConvertLinearGradientToImage(settings.Color.StartColor.Value, settings.Color.EndColor.Value, settings.Color.ScaleOrAngle, source.PixelWidth, source.PixelHeight);
                        return _imageProcessor.ChangeBackgroundAndResizeItBefore(source, gradientImage, mask);
                    }
                case ImageColorType.RadialGradient:
                    {
                        BitmapSource gradientImage = _imageProcessor.ConvertRadialGradientToImage(settings.Color.StartColor.Value, settings.Color.EndColor.Value, settings.Color.ScaleOrAngle, source.PixelWidth, source.PixelHeight);
                        return _imageProcessor.ChangeBackgroundAndResizeItBefore(source, gradientImage, mask);
                    }
            }

            // Reached only for a colour type not handled above.
            throw new ArgumentOutOfRangeException($"Color type: {settings.Type} not supported");
        }

        private BitmapSource ApplyUserDefinedImageBackground(BitmapSource source, BitmapSource mask, BackgroundImageSettings settings)
        {
            Stream stream;

            if (settings.Type == BackgroundImageType.PredefinedImage)
            {
                // Thumbnail paths are mapped to the full-size preset, e.g.
                // "presets/thumbnails/sea.png" becomes "presets/original/sea.jpg".
                string originalPresetPath = Path.ChangeExtension(settings.ImagePath.Replace("thumbnails", "original"), ".jpg");
                stream = _embeddedResourcesService.ReadStream(originalPresetPath);
            }
            else
            {
                stream = _fileService.Read(settings.ImagePath);
            }

            // If the preset or user file cannot be read, the source is returned as is.
            if (stream == null)
            {
                return source;
            }

            using (stream)
            {
                BitmapSource background = stream.ConvertToBitmapImageSafe();

                // The adjustments run in a fixed order: temperature, exposure, scale, flip, then
                // rotate. Each step after the first works on the output of the one before it.
                if (settings.TemperaturePercent != 0)
                {
                    background = _imageProcessor.ChangeTemperature(background, settings.TemperaturePercent);
                }

                if (settings.Exposure != 0)
                {
                    background = _imageProcessor.ChangeExposure(background, settings.Exposure);
                }

                // Only enlargements are applied; a scale of 100 or less leaves the background at
                // its decoded size.
                if (settings.ScalePercent > 100)
                {
                    background = _imageProcessor.Scale(background, settings.ScalePercent);
                }

                if (settings.Symmetry != ImageSymmetry.None)
                {
                    background = _imageProcessor.Flip(background, settings.Symmetry);
                }

                // Rotate runs unconditionally, so the processor receives the raw Rotate value even
                // when it is zero.
                background = _imageProcessor.Rotate(background, settings.Rotate);

                return _imageProcessor.ChangeBackgroundAndResizeItBefore(source, background, mask);
            }
        }
	}
}

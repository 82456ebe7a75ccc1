using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
	public partial class ObjectDetection
	{
		/// <summary>
		/// Fits the source into the model input size (ModelSize, turned upright for a portrait
		/// photo, to match the portrait head), keeping its aspect ratio, as 24-bit pixels in
		/// memory. The rest of the input is padded with black on the right and bottom only, so
		/// thumbCrop, the part that holds the image, starts at the origin.
		/// </summary>
		private BitmapSource ResizeImage(BitmapSource source, out Int32Rect thumbCrop)
		{
			bool isVertPhoto = source.PixelHeight > source.PixelWidth;
			int modelWidth = (int)(isVertPhoto ? ModelSize.Value2 : ModelSize.Value1);
			int modelHeight = (int)(isVertPhoto ? ModelSize.Value1 : ModelSize.Value2);
			double scale = System.Math.Min((double)modelWidth / source.PixelWidth, (double)modelHeight / source.PixelHeight);
			int width = System.Math.Max(1, System.Math.Min(modelWidth, (int)System.Math.Round(source.PixelWidth * scale)));
			int height = System.Math.Max(1, System.Math.Min(modelHeight, (int)System.Math.Round(source.PixelHeight * scale)));

			BitmapSource image = source.Format == PixelFormats.Bgr24 ? source : new IppFormatConvertedBitmap(source, PixelFormats.Bgr24);
			if (image.PixelWidth != width || image.PixelHeight != height)
			{
				image = new ResizedBitmap(image, width, height, IppiInterpolationType.Linear);
			}
			thumbCrop = new Int32Rect(0, 0, width, height);
			if (width < modelWidth || height < modelHeight)
			{
				image = new BorderedBitmap3(image, new Int32Thickness(0, 0, modelWidth - width, modelHeight - height), IppiBorderType.Constant, Colors.Black);
			}
			// The model reads the pixels through a raw pointer.
			return new IppMemoryBitmap(image);
		}
	}
}

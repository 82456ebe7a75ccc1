using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace SolneVo.Core.Imaging
{
	/// <summary>
	/// Small image helpers of the photo lists.
	/// </summary>
	public static class ImageUtils
	{
		/// <summary>
		/// Decodes the image at path at the given width (height follows the aspect ratio); null when
		/// the file is missing or cannot be decoded.
		/// </summary>
		public static BitmapSource LoadImageThumbnail(string path, double width, BitmapCacheOption cacheOption)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return null;

			try
			{
				var bitmap = new BitmapImage();
				bitmap.BeginInit();
				bitmap.CacheOption = cacheOption;
				bitmap.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
				if (width > 0 && !double.IsNaN(width) && !double.IsInfinity(width))
					bitmap.DecodePixelWidth = (int)Math.Round(width);
				bitmap.UriSource = new Uri(path, UriKind.Absolute);
				bitmap.EndInit();
				return bitmap;
			}
			catch (Exception e) when (e is NotSupportedException || e is IOException || e is FileFormatException || e is UnauthorizedAccessException)
			{
				return null;
			}
		}

		/// <summary>
		/// The size of the file as text: "512 bytes", "12.3 KB", "4.5 MB", "1.2 GB"; empty when the
		/// file is missing.
		/// </summary>
		public static string GetFileSize(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return string.Empty;

			double length = new FileInfo(path).Length;
			string[] units = { "bytes", "KB", "MB", "GB", "TB" };
			int unit = 0;
			while (length >= 1024 && unit < units.Length - 1)
			{
				length /= 1024;
				unit++;
			}
			return unit == 0 ? string.Format("{0} {1}", length, units[0]) : string.Format("{0:0.#} {1}", length, units[unit]);
		}
	}
}

using System.Windows.Media.Imaging;

namespace OneFix.Helpers
{
	/// <summary>
	/// Sizes and options of the photo lists.
	/// </summary>
	public static class Defines
	{
		public const double ItemThumbnailWidth = 160;

		public const double ItemThumbnailHeight = 120;

		/// <summary>
		/// Thumbnails are read fully when loaded, so the file is not kept open.
		/// </summary>
		public const BitmapCacheOption ThumbnailCacheOptions = BitmapCacheOption.OnLoad;
	}
}

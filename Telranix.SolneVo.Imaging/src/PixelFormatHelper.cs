/*
 * Maps a channel count, bytes per channel and alpha and BGR flags to a WPF PixelFormat, and
 * returns whether that format matches the request exactly. A format is assigned even when the
 * result is false.
 */
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging;

public static class PixelFormatHelper
{
	public static bool TryGetPixelFormat(int channels, int bytesPerChannel, bool hasAlpha, bool isBgr, out PixelFormat format)
	{
		if (bytesPerChannel == 1)
		{
			if (channels == 1)
			{
				format = PixelFormats.Gray8;
				return !hasAlpha;
			}
			if (channels == 3)
			{
				format = (isBgr ? PixelFormats.Bgr24 : PixelFormats.Rgb24);
				return !hasAlpha;
			}
			// Any channel count other than 1 or 3 is treated as four channels; e.g. 4 channels
			// with alpha give Bgra32, returning true for BGR order and false for RGB.
			format = ((!hasAlpha) ? PixelFormats.Bgr32 : PixelFormats.Bgra32);
			return isBgr;
		}
		if (bytesPerChannel == 2)
		{
			if (channels == 1)
			{
				format = PixelFormats.Gray16;
				return !hasAlpha;
			}
			if (channels == 3)
			{
				format = PixelFormats.Rgb48;
				return !hasAlpha & !isBgr;
			}
			format = PixelFormats.Rgba64;
			return hasAlpha & !isBgr;
		}
		// Any size other than 1 or 2 bytes falls through to the float formats.
		if (channels == 1)
		{
			format = PixelFormats.Gray32Float;
			return !hasAlpha;
		}
		if (channels == 3)
		{
			format = PixelFormats.Rgb128Float;
			return !hasAlpha & !isBgr;
		}
		format = (hasAlpha ? PixelFormats.Rgba128Float : PixelFormats.Rgb128Float);
		return !isBgr;
	}
}

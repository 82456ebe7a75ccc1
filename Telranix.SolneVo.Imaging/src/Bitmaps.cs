/*
 * Two CustomBitmap subclasses wrap a PsdImageBuffer and report its width, height, dpi and palette,
 * along with a WPF pixel format chosen from the color mode, bits per channel and plane count.
 * PsdRgbImageBitmap picks its format once in the constructor and caps the depth at 16 or 8 bits.
 * PsdImageBitmap maps the buffer to a native format in its constructor and throws
 * NotSupportedException for combinations it cannot map. Its Format getter can then swap that
 * native format for an RGB or alpha format, depending on ForceWpfRgbPixelFormat and
 * PreservePixelFormat, so those flags should be set before Format is read. Neither class reads
 * pixel data here.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging;

/// <summary>Represents a Photoshop's RGB image.</summary>
public sealed class PsdRgbImageBitmap : CustomBitmap
{
	/// <summary>
	/// Supplies the width, height, plane count and bits per channel that drive the alpha and format
	/// decisions.
	/// </summary>
	private readonly PsdImageBuffer _buffer;

	private readonly PixelFormat _format;

	private readonly PsdColorMode _colorMode;

	/// <summary>
	/// Unlike the other fields this one is not readonly, because ProfileBytes has an internal
	/// setter.
	/// </summary>
	private byte[] _profileBytes;

	private readonly BitmapPalette _palette;

	private readonly double _dpiX;

	private readonly double _dpiY;

	private readonly bool _hasAlpha;

	/// <summary>Profile bytes were specified in the header.</summary>
	public byte[] ProfileBytes
	{
		get
		{
			return _profileBytes;
		}
		internal set
		{
			_profileBytes = value;
		}
	}

	/// <summary>Has alpha channel</summary>
	public bool HasAlphaChannel(PsdColorMode colorMode, int planes, BitmapPalette palette)
	{
		// Planes beyond the color channels count as alpha, so RGB with 4 planes or CMYK with 5
		// planes returns true, while RGB with exactly 3 returns false.
		switch (colorMode)
		{
		case PsdColorMode.Grayscale:
			return planes > 1;
		case PsdColorMode.Indexed:
			// Indexed mode ignores planes and looks for a fully transparent palette entry, so the
			// palette must be non-null in this mode.
			return palette.Colors.Any((Color c) => c.A == 0);
		case PsdColorMode.RGB:
		case PsdColorMode.Lab:
			return planes > 3;
		case PsdColorMode.CMYK:
			return planes > 4;
		default:
			// Bitmap, Duotone and Multichannel report no alpha here.
			return false;
		}
	}

	/// <summary>Initializes a new instance of the <see cref="T:Telranix.SolneVo.Imaging.PsdRgbImageBitmap" /> class.</summary>
	public PsdRgbImageBitmap(PsdImageBuffer buffer, PsdColorMode colorMode, double dpiX, double dpiY, BitmapPalette palette, byte[] profileBytes, bool allow16bit)
	{
		_buffer = buffer;
		_colorMode = colorMode;
		_palette = palette;
		_dpiX = dpiX;
		_dpiY = dpiY;
		ProfileBytes = profileBytes;
		// Must run before the format branches below, since every mode with alpha switches to a
		// four-channel color format.
		_hasAlpha = HasAlphaChannel(colorMode, _buffer.Planes, palette);
		// Depth is capped by allow16bit: 16 bits with allow16bit false becomes 8 and yields Bgra32
		// or Rgb24, while 32 bits with allow16bit true becomes 16 and yields Rgba64 or Rgb48.
		int bitsPerChannel = Math.Min(buffer.BitsPerChannel, allow16bit ? 16 : 8);
		if (colorMode == PsdColorMode.Bitmap)
		{
			// Bitmap mode takes the one-bit format regardless of depth.
			_format = PixelFormats.BlackWhite;
		}
		else if (colorMode == PsdColorMode.Grayscale || colorMode == PsdColorMode.Duotone)
		{
			if (_hasAlpha)
			{
				// Grayscale or Duotone with alpha is widened to a color format with alpha rather
				// than a gray one.
				_format = ((bitsPerChannel == 8) ? PixelFormats.Bgra32 : PixelFormats.Rgba64);
				return;
			}
			_format = ((bitsPerChannel == 8) ? PixelFormats.Gray8 : PixelFormats.Gray16);
		}
		else if (colorMode == PsdColorMode.Indexed)
		{
			_format = PixelFormats.Indexed8;
		}
		else if (colorMode == PsdColorMode.RGB || colorMode == PsdColorMode.Lab)
		{
			if (_hasAlpha)
			{
				_format = ((bitsPerChannel == 8) ? PixelFormats.Bgra32 : PixelFormats.Rgba64);
				return;
			}
			_format = ((bitsPerChannel == 8) ? PixelFormats.Rgb24 : PixelFormats.Rgb48);
		}
		else if (colorMode == PsdColorMode.CMYK)
		{
			if (_hasAlpha)
			{
				_format = ((bitsPerChannel == 8) ? PixelFormats.Bgra32 : PixelFormats.Rgba64);
				return;
			}
			// CMYK without alpha stays Cmyk32 at any depth.
			_format = PixelFormats.Cmyk32;
		}
		else if (colorMode == PsdColorMode.Multichannel)
		{
			// Multichannel always lands here without alpha, because HasAlphaChannel returns false
			// for it.
			_format = ((bitsPerChannel == 8) ? PixelFormats.Rgb24 : PixelFormats.Rgb48);
		}
	}

	/// <summary>Gets the horizontal dpi of the bitmap.</summary>
	public override double DpiX => _dpiX;

	/// <summary>Gets the vertical dpi of the bitmap.</summary>
	public override double DpiY => _dpiY;

	/// <summary>Gets the pixel format of the bitmap.</summary>
	public override PixelFormat Format => _format;

	/// <summary>Gets the width, in pixels, of the bitmap.</summary>
	public override int PixelWidth => _buffer.Width;

	/// <summary>Gets the height, in pixels, of the bitmap.</summary>
	public override int PixelHeight => _buffer.Height;

	/// <summary>Gets the palette of the bitmap.</summary>
	public override BitmapPalette Palette => _palette;
}
/// <summary>Represents a Photoshop's image.</summary>
public sealed class PsdImageBitmap : CustomBitmap
{
	private byte[] _profileBytes;

	/// <summary>
	/// Read by Format and checked before _preservePixelFormat, so it wins when both are set.
	/// </summary>
	private bool _forceWpfRgbPixelFormat;

	/// <summary>
	/// When true, and the force flag is off, Format returns the native _format unchanged.
	/// </summary>
	private bool _preservePixelFormat;

	/// <summary>
	/// Native format fixed by the constructor, and the fallback result of Format.
	/// </summary>
	private readonly PixelFormat _format;

	private readonly PixelFormat _convertedFormat;

	private readonly PsdColorMode _colorMode;

	private readonly PsdImageBuffer _buffer;

	private readonly BitmapPalette _palette;

	private readonly double _dpiX;

	private readonly double _dpiY;

	/// <summary>Profile bytes as specified in the header.</summary>
	public byte[] ProfileBytes
	{
		get
		{
			return _profileBytes;
		}
		internal set
		{
			_profileBytes = value;
		}
	}

	/// <summary>Has alpha channel?</summary>
	public bool HasAlphaChannel
	{
		get
		{
			// Here Indexed counts a second plane as alpha instead of inspecting the palette, and
			// Duotone falls to the default and reports no alpha.
			switch (_colorMode)
			{
			case PsdColorMode.Grayscale:
			case PsdColorMode.Indexed:
				return InternalBuffer.Planes > 1;
			case PsdColorMode.RGB:
			case PsdColorMode.Lab:
				return InternalBuffer.Planes > 3;
			case PsdColorMode.CMYK:
				return InternalBuffer.Planes > 4;
			default:
				return false;
			}
		}
	}

	/// <summary>Force WPF Rgb pixel format</summary>
	public bool ForceWpfRgbPixelFormat
	{
		get
		{
			return _forceWpfRgbPixelFormat;
		}
		set
		{
			_forceWpfRgbPixelFormat = value;
		}
	}

	/// <summary>Gets the color mode.</summary>
	public PsdColorMode ColorMode => _colorMode;

	/// <summary>Initializes a new instance of the <see cref="T:Telranix.SolneVo.Imaging.PsdImageBitmap" /> class.</summary>
	public PsdImageBitmap(PsdImageBuffer buffer, PsdColorMode colorMode, double dpiX, double dpiY, BitmapPalette palette = null)
	{
		_buffer = buffer;
		_colorMode = colorMode;
		_palette = palette;
		_dpiX = dpiX;
		_dpiY = dpiY;
		// Each supported mode and depth pair gets a native format; any other pair throws, so an
		// instance never exists with its format unset.
		switch (colorMode)
		{
		case PsdColorMode.Grayscale:
		case PsdColorMode.Duotone:
			if (buffer.BitsPerChannel == 8)
			{
				_format = PixelFormats.Gray8;
				break;
			}
			if (buffer.BitsPerChannel == 16)
			{
				_format = PixelFormats.Gray16;
				break;
			}
			if (buffer.BitsPerChannel == 32)
			{
				_format = PixelFormats.Gray32Float;
				break;
			}
			if (buffer.BitsPerChannel == 1)
			{
				_format = PixelFormats.BlackWhite;
				break;
			}
			throw new NotSupportedException();
		case PsdColorMode.Indexed:
			_format = PixelFormats.Indexed8;
			break;
		case PsdColorMode.RGB:
			if (buffer.BitsPerChannel == 8)
			{
				_format = PixelFormats.Rgb24;
				break;
			}
			if (buffer.BitsPerChannel == 16)
			{
				_format = PixelFormats.Rgb48;
				break;
			}
			if (buffer.BitsPerChannel == 32)
			{
				_format = ExtraPixelFormats.Rgb96Float;
				break;
			}
			throw new NotSupportedException();
		case PsdColorMode.CMYK:
			// Every depth other than 8, 32 included, maps to Cmyk64.
			if (buffer.BitsPerChannel == 8)
			{
				_format = PixelFormats.Cmyk32;
			}
			else
			{
				_format = ExtraPixelFormats.Cmyk64;
			}
			break;
		// Lab is labelled with RGB formats; no channel conversion happens here.
		case PsdColorMode.Lab:
			if (buffer.BitsPerChannel == 8)
			{
				_format = PixelFormats.Rgb24;
				break;
			}
			if (buffer.BitsPerChannel == 16)
			{
				_format = PixelFormats.Rgb48;
				break;
			}
			throw new NotSupportedException();
		case PsdColorMode.Multichannel:
			if (buffer.BitsPerChannel == 8)
			{
				// The plane count picks a 3 to 8 channel format, for example 5 planes at 8 bits
				// give Multi5Channel40 (5 × 8 = 40 bits per pixel); any other count throws.
				switch (buffer.Planes)
				{
				case 3:
					_format = ExtraPixelFormats.Multi3Channel24;
					break;
				case 4:
					_format = ExtraPixelFormats.Multi4Channel32;
					break;
				case 5:
					_format = ExtraPixelFormats.Multi5Channel40;
					break;
				case 6:
					_format = ExtraPixelFormats.Multi6Channel48;
					break;
				case 7:
					_format = ExtraPixelFormats.Multi7Channel56;
					break;
				case 8:
					_format = ExtraPixelFormats.Multi8Channel64;
					break;
				default:
					throw new NotSupportedException();
				}
			}
			else
			{
				// Multichannel accepts only 8 or 16 bits.
				if (buffer.BitsPerChannel != 16)
				{
					throw new NotSupportedException();
				}
				switch (buffer.Planes)
				{
				case 3:
					_format = ExtraPixelFormats.Multi3Channel48;
					break;
				case 4:
					_format = ExtraPixelFormats.Multi4Channel64;
					break;
				case 5:
					_format = ExtraPixelFormats.Multi5Channel80;
					break;
				case 6:
					_format = ExtraPixelFormats.Multi6Channel96;
					break;
				case 7:
					_format = ExtraPixelFormats.Multi7Channel112;
					break;
				case 8:
					_format = ExtraPixelFormats.Multi8Channel128;
					break;
				default:
					throw new NotSupportedException();
				}
			}
			break;
		case PsdColorMode.Bitmap:
			if (buffer.BitsPerChannel == 1)
			{
				_format = PixelFormats.BlackWhite;
				break;
			}
			throw new NotSupportedException();
		default:
			throw new NotSupportedException();
		}
	}

	/// <summary>Preserve pixel format</summary>
	public bool PreservePixelFormat
	{
		get
		{
			return _preservePixelFormat;
		}
		set
		{
			_preservePixelFormat = value;
		}
	}

	/// <summary>Gets the horizontal dpi of the bitmap.</summary>
	public override double DpiX => _dpiX;

	/// <summary>Gets the vertical dpi of the bitmap.</summary>
	public override double DpiY => _dpiY;

	/// <summary>Gets the pixel format of the bitmap.</summary>
	public override PixelFormat Format
	{
		get
		{
			// Uses only depth and alpha, not color mode, so for example 8-bit CMYK with 5 planes
			// reports Bgra32.
			if (ForceWpfRgbPixelFormat)
			{
				int bitsPerChannel = InternalBuffer.BitsPerChannel;
				if (HasAlphaChannel)
				{
					if (bitsPerChannel == 32)
					{
						return PixelFormats.Rgba128Float;
					}
					if (bitsPerChannel == 16)
					{
						return PixelFormats.Rgba64;
					}
					// Any depth other than 16 or 32, 8 or 1 included, ends up with an 8-bit
					// format.
					return PixelFormats.Bgra32;
				}
				if (bitsPerChannel == 32)
				{
					return PixelFormats.Rgb128Float;
				}
				if (bitsPerChannel == 16)
				{
					return PixelFormats.Rgb48;
				}
				return PixelFormats.Rgb24;
			}
			// Only modes carrying alpha, plus 32-bit RGB or Lab, are substituted; every other case
			// falls through to _format.
			if (!PreservePixelFormat)
			{
				if (_colorMode == PsdColorMode.RGB || _colorMode == PsdColorMode.Lab)
				{
					if (HasAlphaChannel)
					{
						if (InternalBuffer.BitsPerChannel == 8)
						{
							return PixelFormats.Bgra32;
						}
						if (InternalBuffer.BitsPerChannel == 16)
						{
							return PixelFormats.Rgba64;
						}
						if (InternalBuffer.BitsPerChannel == 32)
						{
							return PixelFormats.Rgba128Float;
						}
					}
					// 32-bit RGB or Lab without alpha becomes Rgb128Float, while 8-bit and 16-bit
					// fall through to Rgb24 or Rgb48.
					if (InternalBuffer.BitsPerChannel == 32)
					{
						return PixelFormats.Rgb128Float;
					}
				}
				else if (_colorMode == PsdColorMode.CMYK)
				{
					if (HasAlphaChannel)
					{
						if (InternalBuffer.BitsPerChannel == 8)
						{
							return PixelFormats.Bgra32;
						}
						if (InternalBuffer.BitsPerChannel == 16)
						{
							return PixelFormats.Rgba64;
						}
					}
					else
					{
						// CMYK at 32 bits, with or without alpha, falls through to _format.
						if (InternalBuffer.BitsPerChannel == 8)
						{
							return PixelFormats.Cmyk32;
						}
						if (InternalBuffer.BitsPerChannel == 16)
						{
							return PixelFormats.Cmyk32;
						}
					}
				}
				else if (_colorMode == PsdColorMode.Grayscale || _colorMode == PsdColorMode.Duotone)
				{
					if (HasAlphaChannel)
					{
						if (InternalBuffer.BitsPerChannel == 8)
						{
							return PixelFormats.Bgra32;
						}
						if (InternalBuffer.BitsPerChannel == 16)
						{
							return PixelFormats.Rgba64;
						}
						if (InternalBuffer.BitsPerChannel == 32)
						{
							return PixelFormats.Rgba128Float;
						}
					}
				}
			}
			return _format;
		}
	}

	/// <summary>Gets the width, in pixels, of the bitmap.</summary>
	public override int PixelWidth => InternalBuffer.Width;

	/// <summary>Gets the height, in pixels, of the bitmap.</summary>
	public override int PixelHeight => InternalBuffer.Height;

	/// <summary>Gets the bitmap palette.</summary>
	public override BitmapPalette Palette => _palette;

	/// <summary>Gets the internal buffer.</summary>
	public PsdImageBuffer InternalBuffer => _buffer;
}

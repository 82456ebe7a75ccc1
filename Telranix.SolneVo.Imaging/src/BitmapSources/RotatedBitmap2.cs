/*
 * Describes a rotated view of a source bitmap for the chained bitmap pipeline. The constructor
 * accepts only eight pixel formats and rotates about the image centre. It sizes the output to the
 * rotated bounds or to a given crop, and stores the inverse of the rotation-plus-shift matrix as
 * separate floats so an output pixel can be mapped back to a source position. For 8-bit BGR
 * sources it also builds a byte-to-linear lookup table. CopyCore copies every field, so clones
 * share that table array.
 */
using System;
using System.Numerics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class RotatedBitmap2 : ChainedBitmap
{
	private float _angle;

	private float _m11;

	private float _m12;

	private float _m21;

	private float _m22;

	private float _offsetX;

	private float _offsetY;

	private int _width;

	private int _height;

	private Matrix _matrix;

	private Int32Rect _cropRect;

	/// <summary>
	/// One entry per byte value 0..255, filled only for Bgr32 and Bgra32 sources; it stays null for
	/// every other accepted format.
	/// </summary>
	public float[] _byteToLinear;

	private bool _interpolate = true;

	private CodePath _codePath;

	public bool Interpolate
	{
		get
		{
			return _interpolate;
		}
		set
		{
			_interpolate = value;
		}
	}

	protected RotatedBitmap2()
	{
	}

	public RotatedBitmap2(BitmapSource source, double angle, Int32Rect cropRect = default(Int32Rect))
		: base(source)
	{
		if (source.Format != PixelFormats.Indexed8 && source.Format != PixelFormats.Gray8 && source.Format != PixelFormats.Bgr32 && source.Format != PixelFormats.Bgra32 && source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float && source.Format != PixelFormats.Rgb48 && source.Format != PixelFormats.Rgba64)
		{
			throw new NotSupportedException("Pixel format not supported.");
		}
		Matrix matrix = Matrix.Identity;
		matrix.RotateAt(angle, (double)base.PixelWidth * 0.5, (double)base.PixelHeight * 0.5);
		// Example: a 100x50 image turned 90 degrees about (50,25) has corners spanning x 25..75
		// and y -25..75, so its bounds are 50 wide and 100 high, starting at (25,-25).
		Int32Rect rotatedBounds = RectExtensions.AsInt32RectRoundOut(MatrixExtensions.Transform(matrix, new Rect(0.0, 0.0, base.PixelWidth, base.PixelHeight)));
		// A default crop takes the whole rotated bounds, placed at the origin.
		if (cropRect == default(Int32Rect))
		{
			cropRect = new Int32Rect(0, 0, rotatedBounds.Width, rotatedBounds.Height);
		}
		_cropRect = cropRect;
		_width = _cropRect.Width;
		_height = _cropRect.Height;
		// Shifts the rotated image so its bounds start at (0,0); in the example this translates by
		// (-25, 25). It must come before Invert so that the inverse maps output pixel coordinates
		// back to source coordinates.
		matrix.Translate(-rotatedBounds.X, -rotatedBounds.Y);
		matrix.Invert();
		_matrix = matrix;
		_angle = (float)angle;
		_m11 = (float)matrix.M11;
		_m21 = (float)matrix.M21;
		_m12 = (float)matrix.M12;
		_m22 = (float)matrix.M22;
		_offsetX = (float)matrix.OffsetX;
		_offsetY = (float)matrix.OffsetY;
		if (source.Format == PixelFormats.Bgra32 || source.Format == PixelFormats.Bgr32)
		{
			_byteToLinear = new float[256];
			for (int i = 0; i < 256; i++)
			{
				_byteToLinear[i] = Helpers.ColorHelper.sRgbToScRgb((byte)i);
			}
		}
	}

	public CodePath CodePath
	{
		get
		{
			return _codePath;
		}
		set
		{
			_codePath = value;
		}
	}

	public override int PixelWidth => _width;

	public override int PixelHeight => _height;

	public new RotatedBitmap2 Clone()
	{
		return (RotatedBitmap2)base.Clone();
	}

	public new RotatedBitmap2 CloneCurrentValue()
	{
		return (RotatedBitmap2)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		RotatedBitmap2 source = (RotatedBitmap2)sourceBitmap;
		_angle = source._angle;
		_m11 = source._m11;
		_m12 = source._m12;
		_m21 = source._m21;
		_m22 = source._m22;
		_offsetX = source._offsetX;
		_offsetY = source._offsetY;
		_width = source._width;
		_height = source._height;
		_matrix = source._matrix;
		_cropRect = source._cropRect;
		_byteToLinear = source._byteToLinear;
		_interpolate = source._interpolate;
		_codePath = source._codePath;
	}
}

/*
 * Turns a pointer stroke into evenly spaced dab positions and renders a round, feathered 8-bit
 * brush mask. Begin seeds one envelope per axis, keyed by distance travelled along the stroke, so
 * it must run before Append. Each Append then extends both envelopes and returns the dabs that
 * fall due. BrushImage builds the mask lazily, and changing size, feather or opacity drops it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.Helpers;

public class OldBrushBuilder : DisposableObject
{
	/// <summary>
	/// Static, so every instance shares one size, though a change clears only the mask of the
	/// instance it was set through.
	/// </summary>
	private static int _brushSize = 30;

	private double _feather;

	private double _opacity;

	private double _flow;

	private Envelope _envX;

	private Envelope _envY;

	private Point _lastPoint;

	/// <summary>
	/// _left is the path length since the last dab, and _step counts the dabs in the stroke, so dab
	/// n sits n spacings along the path.
	/// </summary>
	private double _left;

	private int _step;

	private EnvelopeShape _shape;

	private IppMemoryBitmap _brushImage;

	private double _spacing;

	public double Spacing
	{
		get
		{
			return _spacing;
		}
		set
		{
			_spacing = value;
		}
	}

	public int BrushSize
	{
		get
		{
			return _brushSize;
		}
		set
		{
			if (_brushSize != value)
			{
				_brushSize = value;
				ClearBrushImage();
			}
		}
	}

	public double Feather
	{
		get
		{
			return _feather;
		}
		set
		{
			if (_feather != value)
			{
				_feather = value;
				ClearBrushImage();
			}
		}
	}

	public double Opacity
	{
		get
		{
			return _opacity;
		}
		set
		{
			if (_opacity != value)
			{
				_opacity = value;
				ClearBrushImage();
			}
		}
	}

	public double Flow
	{
		get
		{
			return _flow;
		}
		set
		{
			if (_flow != value)
			{
				_flow = value;
			}
		}
	}

	public OldBrushBuilder()
	{
		_feather = 1.0;
		_opacity = 1.0;
		_flow = 1.0;
		_shape = EnvelopeShape.SCurve;
		Spacing = 0.25;
	}

	protected override void DisposeManagedResources()
	{
		if (_brushImage != null)
		{
			_brushImage.Dispose();
			_brushImage = null;
		}
	}

	public void Begin(Point startPoint)
	{
		_envX = new Envelope();
		_envY = new Envelope();
		_envX.AddKeyFrame(new EnvelopeKey(startPoint.X, 0.0, _shape));
		_envY.AddKeyFrame(new EnvelopeKey(startPoint.Y, 0.0, _shape));
		_lastPoint = startPoint;
		_step = 0;
		_left = 0.0;
	}

	public List<Point> Append(Point point)
	{
		List<Point> dabs = new List<Point>();
		// The dab gap defaults to 30 * 0.25 = 7.5 px. Moving 20 px from the start gives dabs at
		// 7.5 and 15 and carries 5 into the next call.
		double spacing = (double)BrushSize * Spacing;
		double distance = point.Distance(_lastPoint);
		// Both envelopes use cumulative path length as time, so evaluating them at a distance
		// gives the point that far along the stroke.
		_envX.AddKeyFrame(new EnvelopeKey(point.X, _envX.EndTime + distance, _shape));
		_envY.AddKeyFrame(new EnvelopeKey(point.Y, _envY.EndTime + distance, _shape));
		_left += distance;
		while (_left >= spacing)
		{
			_step++;
			_left -= spacing;
			dabs.Add(new Point(_envX.Evaluate((double)_step * spacing), _envY.Evaluate((double)_step * spacing)));
		}
		_lastPoint = point;
		return dabs;
	}

	public IppMemoryBitmap BrushImage
	{
		get
		{
			EnsureBrushImage();
			return _brushImage;
		}
	}

	private void ClearBrushImage()
	{
		if (_brushImage != null)
		{
			_brushImage = null;
		}
	}

	/// <summary>
	/// The side covers the feathered edge plus one pixel: size 30 with feather 1 gives ceil(61) =
	/// 61.
	/// </summary>
	public int ActualBrushSize => (int)Math.Ceiling((double)BrushSize * (1.0 + Feather) + 1.0);

	public unsafe void EnsureBrushImage()
	{
		if (_brushImage != null)
		{
			return;
		}
		_brushImage = new IppMemoryBitmap(ActualBrushSize, ActualBrushSize, PixelFormats.Gray8, 0);
		double radius = (double)BrushSize * 0.5;
		Point center = new Point((double)_brushImage.PixelWidth * 0.5, (double)_brushImage.PixelHeight * 0.5);
		// The smoothstep ramp spans radius*Feather+0.5 on each side of the radius. For size 30 and
		// feather 1 it runs from -0.5 to 30.5 px from the center.
		double edgeStart = radius - (radius * Feather + 0.5);
		double edgeEnd = radius + (radius * Feather + 0.5);
		int stride = _brushImage.Stride;
		for (int i = 0; i < _brushImage.PixelHeight; i++)
		{
			byte* pixel = (byte*)(void*)IntPtr.Add(_brushImage.Buffer, i * stride);
			for (int j = 0; j < _brushImage.PixelWidth; j++)
			{
				double distance = center.Distance(new Point(j, i));
				*(pixel++) = (byte)Math.Min(255.0, ((1.0 - MathHelper.Smoothstep(distance, edgeStart, edgeEnd)) * _opacity * 255.0 + 0.5));
			}
		}
	}
}

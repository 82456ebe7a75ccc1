/*
 * Builds a per-degree saturation factor table around a chosen hue for a chained colour adjustment.
 * Hues near the target get 1 + saturation and hues far away get 1 - desaturation, with a linear
 * ramp between them. Clones share the table array.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class SelectiveColorBitmap : ChainedBitmap
{
	private float _hue;

	private float _radius;

	private float _smoothness;

	private float _hueRotation;

	private float _saturation;

	private float _desaturation;

	private float[] _smoothFunction;

	private CodePath _codePath;

	protected SelectiveColorBitmap()
	{
	}

	public SelectiveColorBitmap(BitmapSource source, float hue, float radius, float smoothness, float hueRotation, float saturation, float desaturation)
		: base(source)
	{
		_hue = MathHelper.ModAngle(hue);
		_radius = MathHelper.ModAngle(radius);
		// Clamping keeps the ramp width, 2 * radius * smoothness, above zero for any nonzero
		// radius.
		_smoothness = System.FloatExtensions.Clamp(smoothness, 0.0001f, 0.9999f);
		_hueRotation = hueRotation;
		_saturation = saturation;
		_desaturation = desaturation;
		_smoothFunction = new float[361];
		float rampStart = _radius * (1f - _smoothness);
		float rampEnd = _radius * (1f + _smoothness);
		float inverseRampWidth = 1f / (rampEnd - rampStart);
		// Entries 0..360 are indexed by whole degrees, and the absolute difference from hue picks
		// the ramp position. Example: radius 30 and smoothness 0.5 give a ramp from 15 to 45
		// degrees, so a hue 30 degrees away gets ramp 0.5, halfway between the two factors.
		for (int i = 0; i <= 360; i++)
		{
			float ramp = (System.Math.Abs(MathHelper.SubtractAngle(MathHelper.ModAngle(i), hue)) - rampStart) * inverseRampWidth;
			ramp = System.FloatExtensions.Clamp(ramp, 0f, 1f);
			_smoothFunction[i] = MathHelper.Lerp(1f + saturation, 1f - desaturation, ramp);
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

	public new SelectiveColorBitmap Clone()
	{
		return (SelectiveColorBitmap)base.Clone();
	}

	public new SelectiveColorBitmap CloneCurrentValue()
	{
		return (SelectiveColorBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		SelectiveColorBitmap source = (SelectiveColorBitmap)sourceBitmap;
		_hue = source._hue;
		_radius = source._radius;
		_smoothness = source._smoothness;
		_hueRotation = source._hueRotation;
		_saturation = source._saturation;
		_desaturation = source._desaturation;
		_smoothFunction = source._smoothFunction;
		_codePath = source._codePath;
	}
}

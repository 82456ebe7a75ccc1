/*
 * Precomputes per-block data for a detail filter over a 4-channel float source block. The
 * constructor clamps sharpness and flatness, turns them into a noise threshold plus falloff and
 * gain lookup tables, and allocates nine float images sized to the block with the same border. It
 * then hands the source and every buffer to a native SSE2 routine that fills them. Callers read
 * the results through the internal fields or the Roi getters and must call Dispose to release all
 * nine images; the source pointer is only stored and is never freed here.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class Derivatives : IDisposable
{
	/// <summary>
	/// 1000 entries for input x = i / 1000: a smoothstep of 1 - x raised to the interpolated
	/// falloff exponent, equal to 1 at index 0 and falling toward 0.
	/// </summary>
	private readonly float[] _falloffTable;

	/// <summary>
	/// 1000 entries of 1 + gain * (i / 1000)^gainExponent, equal to 1 at index 0.
	/// </summary>
	private readonly float[] _gainTable;

	private float _flatnessComplement;

	private float _noiseThreshold;

	internal IppImage _bigBuffer1;

	internal IppImage _bigBuffer2;

	internal IppImage _bigBuffer3;

	internal IppImage _bigBuffer4;

	internal IppImage _bigBuffer5;

	internal IppImage _bigBuffer6;

	internal IppImage _smallBuffer1;

	internal IppImage _smallBuffer2;

	internal IppImage _workMask;

	/// <summary>
	/// Each of the eight tables has seven entries indexed by (1 - sharpness) * 6, so index 0 is
	/// used at full sharpness and index 6 at zero; the Low tables apply at flatness 0 and the High
	/// tables at flatness 1.
	/// </summary>
	private static readonly float[] ThresholdLow = new float[7] { 16f, 6f, 4f, 2f, 1f, 0.5f, 0.1f };

	private static readonly float[] GainLow = new float[7] { 8f, 7.5f, 7f, 5f, 3f, 2f, 1f };

	private static readonly float[] GainExponentLow = new float[7] { 6f, 5.5f, 5f, 4.5f, 4f, 3f, 2f };

	private static readonly float[] FalloffExponentLow = new float[7] { 4f, 4f, 3.5f, 2.5f, 1.5f, 1.2f, 1f };

	private static readonly float[] ThresholdHigh = new float[7] { 12f, 5f, 2.5f, 1f, 0.5f, 0.1f, 0.01f };

	private static readonly float[] GainHigh = new float[7] { 8f, 7f, 5f, 3f, 2f, 1f, 1f };

	private static readonly float[] GainExponentHigh = new float[7] { 6f, 5f, 4.5f, 4f, 3f, 2f, 2f };

	private static readonly float[] FalloffExponentHigh = new float[7] { 4f, 3.5f, 2.5f, 1.5f, 1.2f, 1f, 1f };

	public nint WorkMaskBuffer => GetSmallBufferRoi(_workMask);

	private int _sizeX;

	private int _sizeY;

	private System.Windows.Int32Thickness _borderInMem;

	private int _bigBufferStride;

	private int _smallBufferStride;

	private int _sourceBufferStride;

	private nint _sourceBuffer;

	private int _sourcePitch;

	private System.float4[] _workArray1;

	private System.float4[] _workArray2;

	private System.float4[] _workArray3;

	private System.float4[] _workArray4;

	public int SizeX
	{
		get
		{
			return _sizeX;
		}
		private set
		{
			_sizeX = value;
		}
	}

	public int SizeY
	{
		get
		{
			return _sizeY;
		}
		private set
		{
			_sizeY = value;
		}
	}

	public System.Windows.Int32Thickness BorderInMem
	{
		get
		{
			return _borderInMem;
		}
		private set
		{
			_borderInMem = value;
		}
	}

	public int BigBufferStride
	{
		get
		{
			return _bigBufferStride;
		}
		private set
		{
			_bigBufferStride = value;
		}
	}

	public int SmallBufferStride
	{
		get
		{
			return _smallBufferStride;
		}
		private set
		{
			_smallBufferStride = value;
		}
	}

	public int SourceBufferStride
	{
		get
		{
			return _sourceBufferStride;
		}
		private set
		{
			_sourceBufferStride = value;
		}
	}

	public nint SourceBuffer
	{
		get
		{
			return _sourceBuffer;
		}
		private set
		{
			_sourceBuffer = value;
		}
	}

	public int SourcePitch
	{
		get
		{
			return _sourcePitch;
		}
		private set
		{
			_sourcePitch = value;
		}
	}

	public int SizeXIncludingBorder => SizeX + BorderInMem.Left + BorderInMem.Right;

	public int SizeYIncludingBorder => SizeY + BorderInMem.Top + BorderInMem.Bottom;

	/// <summary>
	/// Both Roi getters return the image's base pointer as is; no offset for BorderInMem is
	/// applied.
	/// </summary>
	public nint GetSmallBufferRoi(IppImage buffer)
	{
		return buffer.Buffer;
	}

	public nint GetBigBufferRoi(IppImage buffer)
	{
		return buffer.Buffer;
	}

	private void ComputeTables(float sharpness, float flatness)
	{
		if (sharpness < 0f)
		{
			sharpness = 0f;
		}
		else if (sharpness > 1f)
		{
			sharpness = 1f;
		}
		if (flatness < 0f)
		{
			flatness = 0f;
		}
		else if (flatness > 1f)
		{
			flatness = 1f;
		}
		// Example: sharpness 0.25 gives 4.5, so index 4, fraction 0.5 and nextIndex 5;
		// ThresholdLow then blends 1 and 0.5 to 0.75, and ThresholdHigh blends 0.5 and 0.1 to 0.3.
		float fraction = (1f - sharpness) * 6f;
		int index = (int)fraction;
		fraction -= (float)index;
		// Sharpness 0 gives index 6 with fraction 0; the Min keeps nextIndex at 6, so the lookup
		// stays inside the seven-entry tables.
		int nextIndex = Math.Min(index + 1, 6);
		_flatnessComplement = 1f - flatness;
		float lowValue = ThresholdLow[index] * (1f - fraction) + ThresholdLow[nextIndex] * fraction;
		_noiseThreshold = ThresholdHigh[index] * (1f - fraction) + ThresholdHigh[nextIndex] * fraction;
		// Second blend, between the High and Low results by flatness: with the values above,
		// flatness 1 gives 0.3, flatness 0 gives 0.75 and flatness 0.5 gives 0.525.
		_noiseThreshold = _noiseThreshold * flatness + lowValue * (1f - flatness);
		lowValue = GainLow[index] * (1f - fraction) + GainLow[nextIndex] * fraction;
		float gain = GainHigh[index] * (1f - fraction) + GainHigh[nextIndex] * fraction;
		gain = gain * flatness + lowValue * (1f - flatness);
		lowValue = GainExponentLow[index] * (1f - fraction) + GainExponentLow[nextIndex] * fraction;
		float gainExponent = GainExponentHigh[index] * (1f - fraction) + GainExponentHigh[nextIndex] * fraction;
		gainExponent = gainExponent * flatness + lowValue * (1f - flatness);
		lowValue = FalloffExponentLow[index] * (1f - fraction) + FalloffExponentLow[nextIndex] * fraction;
		float falloffExponent = FalloffExponentHigh[index] * (1f - fraction) + FalloffExponentHigh[nextIndex] * fraction;
		falloffExponent = falloffExponent * flatness + lowValue * (1f - flatness);
		int i;
		for (i = 0; i < 1000; i++)
		{
			float x = (float)i / 1000f;
			float sample = 1f - x;
			if (sample < 0f)
			{
				sample = 0f;
			}
			// Smoothstep curve: at i = 500 the input 0.5 maps to 0.5, which is then raised to
			// falloffExponent; at i = 0 the entry is 1.
			sample = sample * sample * (3f - 2f * sample);
			sample = (float)Math.Pow(sample, falloffExponent);
			_falloffTable[i] = sample;
			sample = x;
			sample = (float)Math.Pow(sample, gainExponent);
			// Gain entries start at 1 for i = 0 and rise with x; for example, gain 8 and exponent
			// 6 give 1 + 8 * 0.5^6 = 1.125 at i = 500.
			sample = 1f + gain * sample;
			_gainTable[i] = sample;
		}
	}

	public unsafe Derivatives(int sizeSrcBlockX, int sizeSrcBlockY, nint buffer, int stride, int radius, System.Windows.Int32Thickness borderInMem, float sharpness, float flatness)
	{
		// ComputeTables below replaces this value with the interpolated threshold before it is
		// passed to the native call.
		_noiseThreshold = 0.01f;
		_workArray1 = new System.float4[25];
		_workArray2 = new System.float4[25];
		_workArray3 = new System.float4[25];
		_workArray4 = new System.float4[25];
		SizeX = sizeSrcBlockX;
		SizeY = sizeSrcBlockY;
		SourceBuffer = buffer;
		SourceBufferStride = stride;
		// Byte stride divided by the element size gives the row pitch counted in float4 elements.
		SourcePitch = SourceBufferStride / sizeof(System.float4);
		BorderInMem = borderInMem;
		_falloffTable = new float[1000];
		_gainTable = new float[1000];
		// Tables must be built before the native call because it consumes the _noiseThreshold set
		// here.
		ComputeTables(sharpness, flatness);
		_bigBuffer1 = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, isRGB: true, "1");
		_bigBuffer2 = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, isRGB: true, "1");
		_bigBuffer3 = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, isRGB: true, "1");
		_bigBuffer4 = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, isRGB: true, "1");
		_bigBuffer5 = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, isRGB: true, "1");
		_bigBuffer6 = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, BorderInMem, isRGB: true, "1");
		_smallBuffer2 = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C1, BorderInMem, isRGB: true, "1");
		_workMask = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C1, BorderInMem, isRGB: true, "1");
		_smallBuffer1 = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C1, BorderInMem, isRGB: true, "1");
		// One stride per buffer kind is passed to the native routine for all images of that kind,
		// relying on same-sized images of one format sharing a stride.
		SmallBufferStride = _smallBuffer2.Stride;
		BigBufferStride = _bigBuffer1.Stride;
		// Packs the four border widths one per byte: Left in bits 0-7, Top 8-15, Right 16-23,
		// Bottom 24-31, so a border of 2 on every side becomes 0x02020202; a width above 255 would
		// spill into the next field.
		uint packedBorder = (uint)(borderInMem.Left | (borderInMem.Top << 8) | (borderInMem.Right << 16) | (borderInMem.Bottom << 24));
		Int32Size blockSize = new Int32Size(SizeX, SizeY);
		SSE.XMImageCalcBuffers_Rgb128F_SSE2(SourceBuffer, SourceBufferStride, ref blockSize, packedBorder, _bigBuffer1.Buffer, _bigBuffer2.Buffer, _bigBuffer3.Buffer, _bigBuffer4.Buffer, _bigBuffer5.Buffer, _bigBuffer6.Buffer, BigBufferStride, _smallBuffer1.Buffer, _smallBuffer2.Buffer, _workMask.Buffer, SmallBufferStride, _noiseThreshold);
	}

	/// <summary>
	/// Releases the nine images allocated in the constructor; the source buffer is left untouched.
	/// </summary>
	public void Dispose()
	{
		_bigBuffer1.Dispose();
		_bigBuffer2.Dispose();
		_bigBuffer3.Dispose();
		_bigBuffer4.Dispose();
		_bigBuffer5.Dispose();
		_bigBuffer6.Dispose();
		_smallBuffer2.Dispose();
		_workMask.Dispose();
		_smallBuffer1.Dispose();
	}
}

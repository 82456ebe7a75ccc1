/*
 * Carries one tag's header (tag number, TIFF type, item count, byte order and an open C runtime
 * file handle) to event handlers, and lets them read that tag's values straight from the stream.
 * Each typed Get method calls fread for Len items of its width from the stream's current position.
 * It then decodes the raw buffer with the private ToInt16, ToInt32 and ToInt64 helpers, which put
 * the bytes together according to IsLittleEndian. The unsigned, float, double and rational readers
 * reuse those helpers by casting or reinterpreting the bits. fread moves the stream forward, so a
 * second Get call reads the next data, not the same values again.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using SolneVo.Imaging;

namespace SolneVo.OneFix.Models;

public class ImageProcessorExifParserEventArgs : EventArgs
{
	private readonly int tag;

	private readonly TiffType type;

	private readonly int len;

	private readonly bool isLittleEndian;

	/// <summary>
	/// A native C FILE pointer handed to fread; it must be open and positioned at this tag's data
	/// before any Get method runs.
	/// </summary>
	private readonly nint ifp;

	private readonly long base_;

	/// <summary>
	/// Binds to the C runtime fread, which fills pBuffer with up to count items of size bytes each
	/// and returns how many items it read.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true)]
	private static extern nint fread(byte[] pBuffer, nint size, nint count, nint file);

	public ImageProcessorExifParserEventArgs(int tag, TiffType type, int len, uint ord, nint ifp, long @base)
	{
		this.tag = tag;
		this.type = type;
		this.len = len;
		// Byte order is little-endian only when ord equals this one value; every other ord, zero
		// included, selects big-endian decoding.
		isLittleEndian = ord == 18761;
		this.ifp = ifp;
		this.base_ = @base;
	}

	public int Tag => tag;

	public TiffType Type => type;

	public int Len => len;

	public bool IsLittleEndian => isLittleEndian;

	private nint Ifp => ifp;

	public long Base => base_;

	private unsafe short ToInt16(byte[] bytes, int offset)
	{
		fixed (byte* data = &bytes[offset])
		{
			// An aligned little-endian pair is read with one 16-bit load; otherwise the bytes are
			// combined by hand, e.g. 0x12,0x34 gives 0x3412 little-endian or 0x1234 big-endian.
			if (offset % 2 == 0 && IsLittleEndian)
			{
				return *(short*)data;
			}
			if (IsLittleEndian)
			{
				return (short)(*data | (data[1] << 8));
			}
			return (short)((*data << 8) | data[1]);
		}
	}

	private unsafe int ToInt32(byte[] bytes, int offset)
	{
		fixed (byte* data = &bytes[offset])
		{
			if (offset % 4 == 0 && IsLittleEndian)
			{
				return *(int*)data;
			}
			if (IsLittleEndian)
			{
				// Example: bytes 01 00 00 80 give 0x80000001, a negative int, because the top bit
				// lands in the sign position.
				return *data | (data[1] << 8) | (data[2] << 16) | (data[3] << 24);
			}
			return (*data << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
		}
	}

	private unsafe long ToInt64(byte[] bytes, int offset)
	{
		fixed (byte* data = &bytes[offset])
		{
			if (offset % 8 == 0 && IsLittleEndian)
			{
				return *(long*)data;
			}
			if (IsLittleEndian)
			{
				// The low word is cast to uint so its top bit is not sign-extended across the high
				// half when the two halves are OR-ed together.
				return (uint)(*data | (data[1] << 8) | (data[2] << 16) | (data[3] << 24)) | ((long)(data[4] | (data[5] << 8) | (data[6] << 16) | (data[7] << 24)) << 32);
			}
			// Big-endian: bytes 0-3 form the high word and bytes 4-7 form the low word.
			return (uint)((data[4] << 24) | (data[5] << 16) | (data[6] << 8) | data[7]) | ((long)((*data << 24) | (data[1] << 16) | (data[2] << 8) | data[3]) << 32);
		}
	}

	/// <summary>
	/// The unsigned variants reinterpret the signed result's bits, so 0xFFFF becomes 65535 rather
	/// than -1.
	/// </summary>
	private ushort UToInt16(byte[] bytes, int offset)
	{
		return (ushort)ToInt16(bytes, offset);
	}

	private uint UToInt32(byte[] bytes, int offset)
	{
		return (uint)ToInt32(bytes, offset);
	}

	private ulong UToInt64(byte[] bytes, int offset)
	{
		return (ulong)ToInt64(bytes, offset);
	}

	private unsafe float ToFloat(byte[] bytes, int offset)
	{
		// Reinterprets the 32-bit pattern as an IEEE single without any numeric conversion.
		int bits = ToInt32(bytes, offset);
		return *(float*)(&bits);
	}

	private unsafe double ToDouble(byte[] bytes, int offset)
	{
		long bits = ToInt64(bytes, offset);
		return *(double*)(&bits);
	}

	public string GetString()
	{
		byte[] buffer = new byte[Len];
		// Reads Len single bytes; ASCII decoding turns bytes above 127 into '?', and a trailing
		// zero byte stays in the string.
		fread(buffer, new nint(1), new nint(Len), Ifp);
		return Encoding.ASCII.GetString(buffer);
	}

	public byte[] GetBytes()
	{
		byte[] buffer = new byte[Len];
		fread(buffer, new nint(1), new nint(Len), Ifp);
		return buffer;
	}

	public ushort[] GetUShorts()
	{
		// checked makes an oversized Len throw OverflowException instead of wrapping to a buffer
		// that is too small; item i starts at byte i << 1.
		byte[] buffer = new byte[checked(2 * Len)];
		fread(buffer, new nint(2), new nint(Len), Ifp);
		ushort[] values = new ushort[Len];
		for (int i = 0; i < Len; i++)
		{
			values[i] = UToInt16(buffer, i << 1);
		}
		return values;
	}

	public short[] GetShorts()
	{
		byte[] buffer = new byte[checked(2 * Len)];
		fread(buffer, new nint(2), new nint(Len), Ifp);
		short[] values = new short[Len];
		for (int i = 0; i < Len; i++)
		{
			values[i] = ToInt16(buffer, i << 1);
		}
		return values;
	}

	public uint[] GetUInts()
	{
		byte[] buffer = new byte[checked(4 * Len)];
		fread(buffer, new nint(4), new nint(Len), Ifp);
		uint[] values = new uint[Len];
		for (int i = 0; i < Len; i++)
		{
			values[i] = UToInt32(buffer, i << 2);
		}
		return values;
	}

	public int[] GetInts()
	{
		byte[] buffer = new byte[checked(4 * Len)];
		fread(buffer, new nint(4), new nint(Len), Ifp);
		int[] values = new int[Len];
		for (int i = 0; i < Len; i++)
		{
			values[i] = ToInt32(buffer, i << 2);
		}
		return values;
	}

	public ulong[] GetULongs()
	{
		byte[] buffer = new byte[checked(8 * Len)];
		fread(buffer, new nint(8), new nint(Len), Ifp);
		ulong[] values = new ulong[Len];
		for (int i = 0; i < Len; i++)
		{
			values[i] = UToInt64(buffer, i << 3);
		}
		return values;
	}

	public long[] GetLongs()
	{
		byte[] buffer = new byte[checked(8 * Len)];
		fread(buffer, new nint(8), new nint(Len), Ifp);
		long[] values = new long[Len];
		for (int i = 0; i < Len; i++)
		{
			values[i] = ToInt64(buffer, i << 3);
		}
		return values;
	}

	public float[] GetFloats()
	{
		byte[] buffer = new byte[checked(4 * Len)];
		fread(buffer, new nint(4), new nint(Len), Ifp);
		float[] values = new float[Len];
		for (int i = 0; i < Len; i++)
		{
			values[i] = ToFloat(buffer, i << 2);
		}
		return values;
	}

	public double[] GetDoubles()
	{
		byte[] buffer = new byte[checked(8 * Len)];
		fread(buffer, new nint(8), new nint(Len), Ifp);
		double[] values = new double[Len];
		for (int i = 0; i < Len; i++)
		{
			values[i] = ToDouble(buffer, i << 3);
		}
		return values;
	}

	public System.Rational[] GetRationals()
	{
		byte[] buffer = new byte[checked(8 * Len)];
		// Each rational takes 8 bytes and is passed to System.Rational as one 64-bit value,
		// decoded in the stream's byte order.
		fread(buffer, new nint(8), new nint(Len), Ifp);
		System.Rational[] values = new System.Rational[Len];
		for (int i = 0; i < Len; i++)
		{
			values[i] = new System.Rational(ToInt64(buffer, i << 3));
		}
		return values;
	}

	public System.Rational[] GetURationals()
	{
		byte[] buffer = new byte[checked(8 * Len)];
		fread(buffer, new nint(8), new nint(Len), Ifp);
		System.Rational[] values = new System.Rational[Len];
		for (int i = 0; i < Len; i++)
		{
			// Same as GetRationals, except the 64-bit value is read as unsigned.
			values[i] = new System.Rational(UToInt64(buffer, i << 3));
		}
		return values;
	}
}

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

	private readonly nint ifp;

	private readonly long base_;

	[DllImport("msvcrt.dll", SetLastError = true)]
	private static extern nint fread(byte[] pBuffer, nint size, nint count, nint file);

	public ImageProcessorExifParserEventArgs(int tag, TiffType type, int len, uint ord, nint ifp, long @base)
	{
		this.tag = tag;
		this.type = type;
		this.len = len;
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

	private unsafe short ToInt16(byte[] a, int b)
	{
		fixed (byte* ptr = &a[b])
		{
			if (b % 2 == 0 && IsLittleEndian)
			{
				return *(short*)ptr;
			}
			if (IsLittleEndian)
			{
				return (short)(*ptr | (ptr[1] << 8));
			}
			return (short)((*ptr << 8) | ptr[1]);
		}
	}

	private unsafe int ToInt32(byte[] a, int b)
	{
		fixed (byte* ptr = &a[b])
		{
			if (b % 4 == 0 && IsLittleEndian)
			{
				return *(int*)ptr;
			}
			if (IsLittleEndian)
			{
				return *ptr | (ptr[1] << 8) | (ptr[2] << 16) | (ptr[3] << 24);
			}
			return (*ptr << 24) | (ptr[1] << 16) | (ptr[2] << 8) | ptr[3];
		}
	}

	private unsafe long ToInt64(byte[] a, int b)
	{
		fixed (byte* ptr = &a[b])
		{
			if (b % 8 == 0 && IsLittleEndian)
			{
				return *(long*)ptr;
			}
			if (IsLittleEndian)
			{
				return (uint)(*ptr | (ptr[1] << 8) | (ptr[2] << 16) | (ptr[3] << 24)) | ((long)(ptr[4] | (ptr[5] << 8) | (ptr[6] << 16) | (ptr[7] << 24)) << 32);
			}
			return (uint)((ptr[4] << 24) | (ptr[5] << 16) | (ptr[6] << 8) | ptr[7]) | ((long)((*ptr << 24) | (ptr[1] << 16) | (ptr[2] << 8) | ptr[3]) << 32);
		}
	}

	private ushort UToInt16(byte[] a, int b)
	{
		return (ushort)ToInt16(a, b);
	}

	private uint UToInt32(byte[] a, int b)
	{
		return (uint)ToInt32(a, b);
	}

	private ulong UToInt64(byte[] a, int b)
	{
		return (ulong)ToInt64(a, b);
	}

	private unsafe float ToFloat(byte[] a, int b)
	{
		int num = ToInt32(a, b);
		return *(float*)(&num);
	}

	private unsafe double ToDouble(byte[] a, int b)
	{
		long num = ToInt64(a, b);
		return *(double*)(&num);
	}

	public string GetString()
	{
		byte[] array = new byte[Len];
		fread(array, new nint(1), new nint(Len), Ifp);
		return Encoding.ASCII.GetString(array);
	}

	public byte[] GetBytes()
	{
		byte[] array = new byte[Len];
		fread(array, new nint(1), new nint(Len), Ifp);
		return array;
	}

	public ushort[] GetUShorts()
	{
		byte[] array = new byte[checked(2 * Len)];
		fread(array, new nint(2), new nint(Len), Ifp);
		ushort[] array2 = new ushort[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = UToInt16(array, i << 1);
		}
		return array2;
	}

	public short[] GetShorts()
	{
		byte[] array = new byte[checked(2 * Len)];
		fread(array, new nint(2), new nint(Len), Ifp);
		short[] array2 = new short[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = ToInt16(array, i << 1);
		}
		return array2;
	}

	public uint[] GetUInts()
	{
		byte[] array = new byte[checked(4 * Len)];
		fread(array, new nint(4), new nint(Len), Ifp);
		uint[] array2 = new uint[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = UToInt32(array, i << 2);
		}
		return array2;
	}

	public int[] GetInts()
	{
		byte[] array = new byte[checked(4 * Len)];
		fread(array, new nint(4), new nint(Len), Ifp);
		int[] array2 = new int[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = ToInt32(array, i << 2);
		}
		return array2;
	}

	public ulong[] GetULongs()
	{
		byte[] array = new byte[checked(8 * Len)];
		fread(array, new nint(8), new nint(Len), Ifp);
		ulong[] array2 = new ulong[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = UToInt64(array, i << 3);
		}
		return array2;
	}

	public long[] GetLongs()
	{
		byte[] array = new byte[checked(8 * Len)];
		fread(array, new nint(8), new nint(Len), Ifp);
		long[] array2 = new long[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = ToInt64(array, i << 3);
		}
		return array2;
	}

	public float[] GetFloats()
	{
		byte[] array = new byte[checked(4 * Len)];
		fread(array, new nint(4), new nint(Len), Ifp);
		float[] array2 = new float[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = ToFloat(array, i << 2);
		}
		return array2;
	}

	public double[] GetDoubles()
	{
		byte[] array = new byte[checked(8 * Len)];
		fread(array, new nint(8), new nint(Len), Ifp);
		double[] array2 = new double[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = ToDouble(array, i << 3);
		}
		return array2;
	}

	public System.Rational[] GetRationals()
	{
		byte[] array = new byte[checked(8 * Len)];
		fread(array, new nint(8), new nint(Len), Ifp);
		System.Rational[] array2 = new System.Rational[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = new System.Rational(ToInt64(array, i << 3));
		}
		return array2;
	}

	public System.Rational[] GetURationals()
	{
		byte[] array = new byte[checked(8 * Len)];
		fread(array, new nint(8), new nint(Len), Ifp);
		System.Rational[] array2 = new System.Rational[Len];
		for (int i = 0; i < Len; i++)
		{
			array2[i] = new System.Rational(UToInt64(array, i << 3));
		}
		return array2;
	}
}

/*
 * Declares data-only structs and enums with no methods. C# structs default to sequential layout,
 * so the order in which fields are declared is their order when marshalled.
 */
using System;

namespace App.Metadata;

// Plain value types used as fields of the native records in this namespace.

internal struct Point2D
{
	public int X;

	public int Y;
}

internal struct SizeValue
{
	public int Width;

	public int Height;
}

internal struct PointF
{
	public float X;

	public float Y;
}

internal struct Matrix3
{
	/// <summary>
	/// Nine floats stored row by row: M11 to M13, then M21 to M23, then M31 to M33.
	/// </summary>
	public float M11, M12, M13;

	public float M21, M22, M23;

	public float M31, M32, M33;
}

internal struct FileTime
{
	public uint LowDateTime;

	public uint HighDateTime;
}

internal struct TimeStamp
{
	public uint LowDateTime;

	public uint HighDateTime;
}

internal struct ProcessId
{
	public uint Value;
}

internal enum ThreadKey
{
	AccentPolicy = 19,
}

internal struct WindowHandle
{
	public IntPtr Value;
}

internal struct StringHandle
{
	public IntPtr Value;
}

internal struct Color32
{
	/// <summary>
	/// Blue is declared first, so the bytes run B, G, R, A in memory.
	/// </summary>
	public byte B;

	public byte G;

	public byte R;

	public byte A;
}

internal struct MouseData
{
	public uint Value;
}

internal enum DataHeader
{
	Disabled = 0,
	EnableGradient = 1,
	EnableTransparentGradient = 2,
	EnableBlurBehind = 3,
	EnableAcrylicBlurBehind = 4,
}

/// <summary>
/// ColorStyle, KeyState and GuidValue are uint-based and each declares only None = 0, so any other
/// value must be cast in.
/// </summary>
internal enum ColorStyle : uint
{
	None = 0,
}

internal enum KeyState : uint
{
	None = 0,
}

internal enum GuidValue : uint
{
	None = 0,
}

internal struct InterfaceIdentity
{
	public Guid Value;
}

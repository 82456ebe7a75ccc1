/*
 * Declares flat value types that group image buffers, lens and vignetting coefficients, tilt-shift
 * geometry, local adjustment settings and pyramid pointers. Nearly every field is a float, int or
 * raw address, so field order fixes each struct's memory layout. The paint, graduated and radial
 * descriptors repeat the same thirteen adjustment values, from Temperature to Sharpening, in the
 * same order. Each then adds Blur and the geometry of its own stroke, gradient or ellipse mask.
 */
using System;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Sequential layout keeps fields in declaration order, so inserting or reordering one shifts every
/// later offset.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct IP_DISTORTION_DESC
{
    public int Model;
    public float K1;
    public float K2;
    public float K3;
}

[StructLayout(LayoutKind.Sequential)]
public struct IP_IMAGE_DESC
{
    public IntPtr Buffer;
    public int X;
    public int Y;
    public int Width;
    public int Height;
    public int Stride;
    public int BytesPerPixel;
    public int PaddingLeft;
    public int PaddingTop;
    public int PaddingRight;
    public int PaddingBottom;
}

/// <summary>
/// Repeats the first seven fields of IP_IMAGE_DESC in the same order and stops before the padding
/// counts, so its layout matches the start of that struct.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct IPFI_IMAGE_DESC
{
    public IntPtr Buffer;
    public int X;
    public int Y;
    public int Width;
    public int Height;
    public int Stride;
    public int BytesPerPixel;
}

[StructLayout(LayoutKind.Sequential)]
public struct IP_LINEAR_TILT_SHIFT_PARAMETERS
{
    public float Sigma;
    public float StartX;
    public float StartY;
    public float EndX;
    public float EndY;
    public float MidPoint;
}

[StructLayout(LayoutKind.Sequential)]
public struct IP_VIGNETTING_DESC
{
    public float K1;
    public float K2;
    public float K3;
}

[StructLayout(LayoutKind.Sequential)]
public struct IP_SPOT_DESC
{
    /// <summary>
    /// nint fields are pointer-sized: 4 bytes in a 32-bit process and 8 in a 64-bit one, so this
    /// struct's offsets depend on the process bitness.
    /// </summary>
    public nint SourceBuffer;
    public int SourceStride;
    public nint DestinationBuffer;
    public int DestinationStride;
    public nint MaskBuffer;
    public int MaskStride;
    public System.Windows.Int32Size DstSize;
}

public struct MaskedValue
{
    public float value;
    public nint pMask;
    public int maskStep;
}

public struct IPFI_ADJUSTMENTS_DESC
{
    public float Temperature;
    public float Tint;
    public float Exposure;
    public float Brightness;
    public float Contrast;
    public float Blacks;
    public float Shadows;
    public float Highlights;
    public float Whites;
    public float Clarity;
    public float Saturation;
    public float Vibrance;
    public float Sharpening;
}

public struct IPFI_PAINT_FILTER_DESC
{
    public float Temperature;
    public float Tint;
    public float Exposure;
    public float Brightness;
    public float Contrast;
    public float Blacks;
    public float Shadows;
    public float Highlights;
    public float Whites;
    public float Clarity;
    public float Saturation;
    public float Vibrance;
    public float Sharpening;
    public float Blur;
    /// <summary>
    /// Strokes is a bare address, and StrokeCount is the only length carried with it.
    /// </summary>
    public nint Strokes;
    public int StrokeCount;
    /// <summary>
    /// Held as an int rather than a bool, so the field stays four bytes wide and blittable.
    /// </summary>
    public int InvertMask;
}

public struct IPFI_GRADUATED_FILTER_DESC
{
    public float Temperature;
    public float Tint;
    public float Exposure;
    public float Brightness;
    public float Contrast;
    public float Blacks;
    public float Shadows;
    public float Highlights;
    public float Whites;
    public float Clarity;
    public float Saturation;
    public float Vibrance;
    public float Sharpening;
    public float Blur;
    public float StartX;
    public float StartY;
    public float EndX;
    public float EndY;
    public float MidPoint;
    /// <summary>
    /// An int rather than a bool, matching InvertMask in the paint and radial descriptors.
    /// </summary>
    public int InvertMask;
    public int Type;
}

public struct IPFI_RADIAL_FILTER_DESC
{
    public float Temperature;
    public float Tint;
    public float Exposure;
    public float Brightness;
    public float Contrast;
    public float Blacks;
    public float Shadows;
    public float Highlights;
    public float Whites;
    public float Clarity;
    public float Saturation;
    public float Vibrance;
    public float Sharpening;
    public float Blur;
    public float CenterX;
    public float CenterY;
    public float RadiusX;
    public float RadiusY;
    public float Angle;
    public float Feather;
    /// <summary>
    /// Four-byte int flag, as in the other mask descriptors.
    /// </summary>
    public int InvertMask;
}

public struct AdjustParameter
{
    public float BaseValue;
    public nint MaskBuffer;
    public int MaskStride;
    public float MaskMinValue;
    public float MaskMaxValue;
}

public struct AnalizeData
{
    public float RedMin;
    public float RedMax;
    public float GreenMin;
    public float GreenMax;
    public float BlueMin;
    public float BlueMax;
    public float LuminanceMin;
    public float LuminanceMax;
}

/// <summary>
/// Every pointer field needs an unsafe context to read or write, and level is the only count the
/// struct carries for the arrays behind these pointers.
/// </summary>
public struct IppiPyramid
{
    /// <summary>
    /// A pointer to pointers: the address of a run of byte pointers, each the address of one image
    /// buffer.
    /// </summary>
    public unsafe byte** pImage;
    public unsafe System.Windows.Int32Size* pRoi;
    public unsafe double* pRate;
    public unsafe int* pStep;
    public unsafe byte* pState;
    public int level;
}

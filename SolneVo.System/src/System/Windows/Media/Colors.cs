using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace System.Windows.Media;

/// <summary>
/// XYZ
/// </summary>
/// <remarks>
/// ## XYZ Values at 2-degree Standard Observer
/// ### Illuminant	X	Y	Z
/// A (Incandescent/tungsten)				1.098500	1.000000	0.355850
/// B (Old direct sunlight at noon)	0.990720	1.000000	0.852230
/// C (Old daylight)				0.980740	1.000000	1.182320
/// D50	0.964212	1.000000	0.825188
/// D55	0.956822	1.000000	0.921489
/// D65 (Daylight,sRGB, Adobe-RGB)	0.950470	1.000000	1.088830
/// D75 (North sky daylight)				0.949722	1.000000	1.226380
/// E (Equal energy)				1.000000	1.000000	1.000000
/// F2 (Cool fluorescent)			0.991860	1.000000	0.673930
/// F7 (Daylight fluorescent)	0.950410	1.000000	1.087470
/// F11 (Daylight fluorescent)	1.009620	1.000000	0.643500
/// 
/// ## Many of the above values have been transcribed from "Colorimetry", 2nd Ed., CIE and
/// "The Reproduction of Colour" (6th Edition) by R.W.G. Hunt. Note that the much-used D65
/// illuminant has a Y value that is not 1.000. On this website, we have normalized these values
/// so that the Y value is always 1.000.
/// </remarks>
public struct XYZ
{
    #region XYZ Values at 2-degree Standard Observer

    /// <summary>
    /// A (Incandescent/tungsten)
    /// </summary>
    private static readonly XYZ _a = new(1.09850f, 1.00000f, 0.35585f);

    /// <summary>
    /// B (Old direct sunlight at noon)
    /// </summary>
    private static readonly XYZ _b = new(0.99072f, 1.00000f, 0.85223f);

    /// <summary>
    /// C (Old daylight)
    /// </summary>
    private static readonly XYZ _c = new(0.98074f, 1.00000f, 1.18232f);

    ///<summary>
    /// D50
    /// </summary>
    private static readonly XYZ _d50 = new(0.96422f, 1.00000f, 0.82521f);

    /// <summary>
    /// D55
    /// </summary>
    private static readonly XYZ _d55 = new(0.95682f, 1.00000f, 0.92149f);

    /// <summary>
    /// D65 (Daylight,sRGB, Adobe-RGB)
    /// </summary>
    private static readonly XYZ _d65 = new(0.95047f, 1.00000f, 1.08883f);

    /// <summary>
    /// D75 (North sky daylight)
    /// </summary>
    private static readonly XYZ _d75 = new(0.94972f, 1.00000f, 1.22638f);

    /// <summary>
    /// E (Equal energy)
    /// </summary>
    private static readonly XYZ _e = new(1.00000f, 1.00000f, 1.00000f);

    /// <summary>
    /// F2 (Cool fluorescent)
    /// </summary>
    private static readonly XYZ _f2 = new(0.99186f, 1.00000f, 0.67393f);

    /// <summary>
    /// F7 (Daylight fluorescent)
    /// </summary>
    private static readonly XYZ _f7 = new(0.95041f, 1.00000f, 1.08747f);

    /// <summary>
    /// F11 (Daylight fluorescent)
    /// </summary>
    private static readonly XYZ _f11 = new(1.00962f, 1.00000f, 0.64350f);

    /// <summary>
    /// A (Incandescent/tungsten)
    /// </summary>
    public static XYZ A
    {
        // Returns a copy of the static value, so changing the public fields of the result never
        // alters the stored white point.
        get { return _a; }
    }

    /// <summary>
    /// B (Old direct sunlight at noon)
    /// </summary>
    public static XYZ B
    {
        get { return _b; }
    }

    /// <summary>
    /// C (Old daylight)
    /// </summary>
    public static XYZ C
    {
        get { return _c; }
    }

    /// <summary>
    /// D50
    /// </summary>
    public static XYZ D50
    {
        // Each white point has Y normalized to 1 and is stored as a float to five decimals. For
        // example, D50 X is 0.96422, against 0.964212 in the table above.
        get { return _d50; }
    }

    /// <summary>
    /// D55
    /// </summary>
    public static XYZ D55
    {
        get { return _d55; }
    }

    /// <summary>
    /// D65 (Daylight,sRGB, Adobe-RGB)
    /// </summary>
    public static XYZ D65
    {
        get { return _d65; }
    }

    /// <summary>
    /// D75 (North sky daylight)
    /// </summary>
    public static XYZ D75
    {
        get { return _d75; }
    }

    /// <summary>
    /// E (Equal energy)
    /// </summary>
    public static XYZ E
    {
        get { return _e; }
    }

    /// <summary>
    /// F2 (Cool fluorescent)
    /// </summary>
    public static XYZ F2
    {
        get { return _f2; }
    }

    /// <summary>
    /// F7 (Daylight fluorescent)
    /// </summary>
    public static XYZ F7
    {
        get { return _f7; }
    }

    /// <summary>
    /// F11 (Daylight fluorescent)
    /// </summary>
    public static XYZ F11
    {
        get { return _f11; }
    }

    #endregion XYZ Values at 2-degree Standard Observer

    /// <summary>
    /// These fields are public, writable and unchecked. The white points above all have Y = 1, so
    /// other values on that scale are relative to the white.
    /// </summary>
    public float X;
    public float Y;
    public float Z;

    public XYZ(float x, float y, float z)
    {
        X = x;
        Y = y;
        Z = z;
    }
}

/// <summary>
/// x and y are chromaticity coordinates and Y is luminance; y and Y are separate fields that differ
/// only by case. For the D65 white above, x = X / (X + Y + Z) ≈ 0.3127 and y ≈ 0.3290.
/// </summary>
public struct xyY
{
    public float x;
    public float y;
    public float Y;

    public xyY(float x, float y, float Y)
    {
        this.x = x;
        this.y = y;
        this.Y = Y;
    }
}

/// <summary>
/// CIELAB
/// </summary>
public struct Lab
{
    public float L;
    public float a;
    public float b;

    /// <summary>
    /// The parameter names match the field names, so each assignment needs this. to avoid assigning
    /// a parameter to itself.
    /// </summary>
    public Lab(float L, float a, float b)
    {
        this.L = L;
        this.a = a;
        this.b = b;
    }
}

/// <summary>
/// CIELUV
/// </summary>
public struct Luv
{
    public float L;
    public float u;
    public float v;

    public Luv(float L, float u, float v)
    {
        this.L = L;
        this.u = u;
        this.v = v;
    }
}

/// <summary>
/// LCHab
/// </summary>
public struct LCHab
{
    /// <summary>
    /// The polar form of a Lab colour, where C is chroma and H is hue. No unit or range is enforced
    /// for H.
    /// </summary>
    public float L;
    public float C;
    public float H;

    public LCHab(float l, float c, float h)
    {
        L = l;
        C = c;
        H = h;
    }
}

/// <summary>
/// LCHuv
/// </summary>
public struct LCHuv
{
    public float L;
    public float C;
    public float H;

    public LCHuv(float l, float c, float h)
    {
        L = l;
        C = c;
        H = h;
    }
}

/// <summary>
/// RGB
/// </summary>
public struct RGB
{
    /// <summary>
    /// The channels are floats with no range enforced or clamped, and no white point or transfer
    /// curve is attached.
    /// </summary>
    public float Red;
    public float Green;
    public float Blue;

    public RGB(float red, float green, float blue)
    {
        Red   = red;
        Green = green;
        Blue  = blue;
    }
}

/*
 * Describes RGB working spaces by their primaries' chromaticities, reference white, gamma and
 * primary luminances, and derives a pair of RGB/XYZ matrices from them. The constructor fills the
 * fields from a fixed table chosen by ColorSpaceEnum. It then computes RGB2XYZ and its inverse
 * XYZ2RGB from the chromaticities and white point alone. ColorSpaces hands out instances: three
 * are cached and shared, and the rest are built anew on every access.
 */
namespace System.Windows.Media;

public class ColorSpace : IEquatable<ColorSpace>
{
	public Illuminant Illuminant;

	/// <summary>
	/// Chromaticity x and y of the red, green and blue primaries; Equals compares only these six.
	/// </summary>
	public float xr;

	public float yr;

	public float xg;

	public float yg;

	public float xb;

	public float yb;

	/// <summary>
	/// XYZ of the reference white; Y is set to 1 for every space, and X and Z feed the matrix
	/// derivation.
	/// </summary>
	public float RefWhiteRGB_X;

	public float RefWhiteRGB_Y;

	public float RefWhiteRGB_Z;

	/// <summary>
	/// Stored per space but not read by the matrix derivation; ECIRGB stores 0, and Default and
	/// sRGB_D50 store negative values.
	/// </summary>
	public float GammaRGB;

	/// <summary>
	/// Per-primary luminance taken from the table and stored alongside the matrices; the
	/// constructor does not read it.
	/// </summary>
	public float Yr;

	public float Yg;

	public float Yb;

	/// <summary>
	/// Set at the end of the constructor; XYZ2RGB is the inverse of this matrix.
	/// </summary>
	public ColorMatrix RGB2XYZ;

	public ColorMatrix XYZ2RGB;

	public ColorSpace(ColorSpaceEnum space)
	{
		RefWhiteRGB_Y = 1f;
		switch (space)
		{
		case ColorSpaceEnum.AdobeRGB:
			xr = 0.64f;
			yr = 0.33f;
			xg = 0.21f;
			yg = 0.71f;
			xb = 0.15f;
			yb = 0.06f;
			RefWhiteRGB_X = 0.95047f;
			RefWhiteRGB_Z = 1.08883f;
			GammaRGB = 2.2f;
			Yr = 0.297361f;
			Yg = 0.627355f;
			Yb = 0.075285f;
			Illuminant = Illuminant.D65;
			break;
		case ColorSpaceEnum.AppleRGB:
			xr = 0.625f;
			yr = 0.34f;
			xg = 0.28f;
			yg = 0.595f;
			xb = 0.155f;
			yb = 0.07f;
			RefWhiteRGB_X = 0.95047f;
			RefWhiteRGB_Z = 1.08883f;
			GammaRGB = 1.8f;
			Yr = 0.244634f;
			Yg = 0.672034f;
			Yb = 0.083332f;
			Illuminant = Illuminant.D65;
			break;
		case ColorSpaceEnum.BestRGB:
			xr = 0.7347f;
			yr = 0.2653f;
			xg = 0.215f;
			yg = 0.775f;
			xb = 0.13f;
			yb = 0.035f;
			RefWhiteRGB_X = 0.96422f;
			RefWhiteRGB_Z = 0.82521f;
			GammaRGB = 2.2f;
			Yr = 0.228457f;
			Yg = 0.737352f;
			Yb = 0.034191f;
			Illuminant = Illuminant.D50;
			break;
		case ColorSpaceEnum.BetaRGB:
			xr = 0.6888f;
			yr = 0.3112f;
			xg = 0.1986f;
			yg = 0.7551f;
			xb = 0.1265f;
			yb = 0.0352f;
			RefWhiteRGB_X = 0.96422f;
			RefWhiteRGB_Z = 0.82521f;
			GammaRGB = 2.2f;
			Yr = 0.303273f;
			Yg = 0.663786f;
			Yb = 0.032941f;
			Illuminant = Illuminant.D50;
			break;
		case ColorSpaceEnum.BruceRGB:
			xr = 0.64f;
			yr = 0.33f;
			xg = 0.28f;
			yg = 0.65f;
			xb = 0.15f;
			yb = 0.06f;
			RefWhiteRGB_X = 0.95047f;
			RefWhiteRGB_Z = 1.08883f;
			GammaRGB = 2.2f;
			Yr = 0.240995f;
			Yg = 0.683554f;
			Yb = 0.075452f;
			Illuminant = Illuminant.D65;
			break;
		case ColorSpaceEnum.CIERGB:
			xr = 0.735f;
			yr = 0.265f;
			xg = 0.274f;
			yg = 0.717f;
			xb = 0.167f;
			yb = 0.009f;
			RefWhiteRGB_X = 1f;
			RefWhiteRGB_Z = 1f;
			GammaRGB = 2.2f;
			Yr = 0.176204f;
			Yg = 0.812985f;
			Yb = 0.010811f;
			Illuminant = Illuminant.E;
			break;
		case ColorSpaceEnum.ColorMatchRGB:
			xr = 0.63f;
			yr = 0.34f;
			xg = 0.295f;
			yg = 0.605f;
			xb = 0.15f;
			yb = 0.075f;
			RefWhiteRGB_X = 0.96422f;
			RefWhiteRGB_Z = 0.82521f;
			GammaRGB = 1.8f;
			Yr = 0.274884f;
			Yg = 0.658132f;
			Yb = 0.066985f;
			Illuminant = Illuminant.D50;
			break;
		case ColorSpaceEnum.DonRGB:
			xr = 0.696f;
			yr = 0.3f;
			xg = 0.215f;
			yg = 0.765f;
			xb = 0.13f;
			yb = 0.035f;
			RefWhiteRGB_X = 0.96422f;
			RefWhiteRGB_Z = 0.82521f;
			GammaRGB = 2.2f;
			Yr = 0.27835f;
			Yg = 0.68797f;
			Yb = 0.03368f;
			Illuminant = Illuminant.D50;
			break;
		case ColorSpaceEnum.ECIRGB:
			xr = 0.67f;
			yr = 0.33f;
			xg = 0.21f;
			yg = 0.71f;
			xb = 0.14f;
			yb = 0.08f;
			RefWhiteRGB_X = 0.96422f;
			RefWhiteRGB_Z = 0.82521f;
			GammaRGB = 0f;
			Yr = 0.32025f;
			Yg = 0.602071f;
			Yb = 0.077679f;
			Illuminant = Illuminant.D50;
			break;
		case ColorSpaceEnum.EktaSpacePS5:
			xr = 0.695f;
			yr = 0.305f;
			xg = 0.26f;
			yg = 0.7f;
			xb = 0.11f;
			yb = 0.005f;
			RefWhiteRGB_X = 0.96422f;
			RefWhiteRGB_Z = 0.82521f;
			GammaRGB = 2.2f;
			Yr = 0.260629f;
			Yg = 0.734946f;
			Yb = 0.004425f;
			Illuminant = Illuminant.D50;
			break;
		case ColorSpaceEnum.NTSC:
			xr = 0.67f;
			yr = 0.33f;
			xg = 0.21f;
			yg = 0.71f;
			xb = 0.14f;
			yb = 0.08f;
			RefWhiteRGB_X = 0.98074f;
			RefWhiteRGB_Z = 1.18232f;
			GammaRGB = 2.2f;
			Yr = 0.298839f;
			Yg = 0.586811f;
			Yb = 0.11435f;
			Illuminant = Illuminant.C;
			break;
		case ColorSpaceEnum.PalSecam:
			xr = 0.64f;
			yr = 0.33f;
			xg = 0.29f;
			yg = 0.6f;
			xb = 0.15f;
			yb = 0.06f;
			RefWhiteRGB_X = 0.95047f;
			RefWhiteRGB_Z = 1.08883f;
			GammaRGB = 2.2f;
			Yr = 0.222021f;
			Yg = 0.706645f;
			Yb = 0.071334f;
			Illuminant = Illuminant.D65;
			break;
		case ColorSpaceEnum.ProPhotoRGB:
			xr = 0.7347f;
			yr = 0.2653f;
			xg = 0.1596f;
			yg = 0.8404f;
			xb = 0.0366f;
			yb = 0.0001f;
			RefWhiteRGB_X = 0.96422f;
			RefWhiteRGB_Z = 0.82521f;
			GammaRGB = 1.8f;
			Yr = 0.28804f;
			Yg = 0.711874f;
			Yb = 8.6E-05f;
			Illuminant = Illuminant.D50;
			break;
		case ColorSpaceEnum.SMPTEC:
			xr = 0.63f;
			yr = 0.34f;
			xg = 0.31f;
			yg = 0.595f;
			xb = 0.155f;
			yb = 0.07f;
			RefWhiteRGB_X = 0.95047f;
			RefWhiteRGB_Z = 1.08883f;
			GammaRGB = 2.2f;
			Yr = 0.212395f;
			Yg = 0.701049f;
			Yb = 0.086556f;
			Illuminant = Illuminant.D65;
			break;
		// Any value without its own case lands here, including ColorSpaceEnum.sRGB, which
		// ColorSpaces.sRGB uses. The position of the default label inside the switch has no effect
		// on matching.
		case ColorSpaceEnum.Default:
		default:
			xr = 0.64f;
			yr = 0.33f;
			xg = 0.3f;
			yg = 0.6f;
			xb = 0.15f;
			yb = 0.06f;
			RefWhiteRGB_X = 0.95047f;
			RefWhiteRGB_Z = 1.08883f;
			GammaRGB = -2.2f;
			Yr = 0.212656f;
			Yg = 0.715158f;
			Yb = 0.072186f;
			Illuminant = Illuminant.D65;
			break;
		case ColorSpaceEnum.sRGB_D50:
			xr = 0.648431f;
			yr = 0.330856f;
			xg = 0.321152f;
			yg = 0.597871f;
			xb = 0.155886f;
			yb = 0.066044f;
			RefWhiteRGB_X = 0.96422f;
			RefWhiteRGB_Z = 0.82521f;
			GammaRGB = -2.2f;
			Yr = 0.222491f;
			Yg = 0.716888f;
			Yb = 0.060621f;
			Illuminant = Illuminant.D50;
			break;
		case ColorSpaceEnum.WideGamutRGB:
			xr = 0.735f;
			yr = 0.265f;
			xg = 0.115f;
			yg = 0.826f;
			xb = 0.157f;
			yb = 0.018f;
			RefWhiteRGB_X = 0.96422f;
			RefWhiteRGB_Z = 0.82521f;
			GammaRGB = 2.2f;
			Yr = 0.258187f;
			Yg = 0.724938f;
			Yb = 0.016875f;
			Illuminant = Illuminant.D50;
			break;
		}
		// Each primary's XYZ with Y normalized to 1: X = x/y and Z = (1 - x - y)/y. Example: red
		// at (0.64, 0.33) gives about (1.939, 1, 0.091).
		ColorMatrix primaries = new ColorMatrix(xr / yr, 1f, (1f - xr - yr) / yr, xg / yg, 1f, (1f - xg - yg) / yg, xb / yb, 1f, (1f - xb - yb) / yb);
		ColorMatrix inversePrimaries = primaries;
		inversePrimaries.Invert();
		// In the standard derivation, applying the inverse to the reference white yields the
		// weight each primary needs so that full red, green and blue add up to that white.
		// Prepending those weights as a scale turns the Y=1 primaries into the final RGB-to-XYZ
		// matrix.
		float scaleR = RefWhiteRGB_X;
		float scaleG = RefWhiteRGB_Y;
		float scaleB = RefWhiteRGB_Z;
		inversePrimaries.TransformVector(ref scaleR, ref scaleG, ref scaleB);
		ColorMatrix rgbToXyz = primaries;
		rgbToXyz.ScalePrepend(scaleR, scaleG, scaleB);
		RGB2XYZ = rgbToXyz;
		XYZ2RGB = rgbToXyz.Inverse();
	}

	/// <summary>
	/// Two spaces count as equal when their six primary chromaticities match exactly, while white
	/// point, gamma and illuminant are ignored. So NTSC and ECIRGB, which share the same primaries,
	/// compare equal. A null argument throws NullReferenceException when its fields are read.
	/// </summary>
	public bool Equals(ColorSpace other)
	{
		if (xr == other.xr && yr == other.yr && xg == other.xg && yg == other.yg && xb == other.xb)
		{
			return yb == other.yb;
		}
		return false;
	}
}
/// <summary>
/// ProPhotoRGB, sRGB and sRGB_D50 each return one shared instance, so a change to a public field on
/// it is seen by every caller. Every other property builds and derives a new ColorSpace on each
/// access.
/// </summary>
public class ColorSpaces
{
	private static ColorSpace proPhotoRGB = new ColorSpace(ColorSpaceEnum.ProPhotoRGB);

	private static ColorSpace standardRGB = new ColorSpace(ColorSpaceEnum.sRGB);

	private static ColorSpace standardRGBD50 = new ColorSpace(ColorSpaceEnum.sRGB_D50);

	public static ColorSpace AdobeRGB => new ColorSpace(ColorSpaceEnum.AdobeRGB);

	public static ColorSpace AppleRGB => new ColorSpace(ColorSpaceEnum.AppleRGB);

	public static ColorSpace BestRGB => new ColorSpace(ColorSpaceEnum.BestRGB);

	public static ColorSpace BetaRGB => new ColorSpace(ColorSpaceEnum.BetaRGB);

	public static ColorSpace BruceRGB => new ColorSpace(ColorSpaceEnum.BruceRGB);

	public static ColorSpace CIERGB => new ColorSpace(ColorSpaceEnum.CIERGB);

	public static ColorSpace ColorMatchRGB => new ColorSpace(ColorSpaceEnum.ColorMatchRGB);

	public static ColorSpace DonRGB => new ColorSpace(ColorSpaceEnum.DonRGB);

	public static ColorSpace ECIRGB => new ColorSpace(ColorSpaceEnum.ECIRGB);

	public static ColorSpace EktaSpacePS5 => new ColorSpace(ColorSpaceEnum.EktaSpacePS5);

	public static ColorSpace NTSC => new ColorSpace(ColorSpaceEnum.NTSC);

	public static ColorSpace PalSecam => new ColorSpace(ColorSpaceEnum.PalSecam);

	public static ColorSpace ProPhotoRGB => proPhotoRGB;

	public static ColorSpace SMPTEC => new ColorSpace(ColorSpaceEnum.SMPTEC);

	public static ColorSpace sRGB => standardRGB;

	public static ColorSpace sRGB_D50 => standardRGBD50;

	public static ColorSpace WideGamutRGB => new ColorSpace(ColorSpaceEnum.WideGamutRGB);

	public static ColorSpace Default => new ColorSpace(ColorSpaceEnum.Default);
}

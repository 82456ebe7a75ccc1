/*
 * Stores one chromatic distortion model with the same members as the blue-green and red-green
 * models, on top of DistortionModel's focal lengths, centre, residuals and first two radial terms.
 * The one difference is that ScaleFactor is nullable here, so MultiplyAdd in AddWeighted also
 * receives a nullable scale. Instances are only changed through the setters or by folding in
 * another instance.
 */
using static Telranix.SolneVo.Imaging.IPP;
using Telranix.SolneVo.Imaging.LibRaw;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Telranix.SolneVo.Imaging;

public class ChromaticGreenModel : DistortionModel
{
	private double? radialDistortParam3;

	private double? tangentialDistortParam1;

	private double? tangentialDistortParam2;

	/// <summary>
	/// Nullable here, unlike the plain double in the two sibling chromatic models, so an unset
	/// scale can be told apart from zero.
	/// </summary>
	private double? scaleFactor;

	public double? RadialDistortParam3
	{
		get
		{
			return radialDistortParam3;
		}
		set
		{
			radialDistortParam3 = value;
		}
	}

	public double? TangentialDistortParam1
	{
		get
		{
			return tangentialDistortParam1;
		}
		set
		{
			tangentialDistortParam1 = value;
		}
	}

	public double? TangentialDistortParam2
	{
		get
		{
			return tangentialDistortParam2;
		}
		set
		{
			tangentialDistortParam2 = value;
		}
	}

	public double? ScaleFactor
	{
		get
		{
			return scaleFactor;
		}
		set
		{
			scaleFactor = value;
		}
	}

	/// <summary>
	/// Updates this instance one field at a time, in a fixed order, from model with weight s. Model
	/// is not altered because only its values are passed. A null model throws while the first
	/// argument is evaluated, so no field is half-updated.
	/// </summary>
	public void AddWeighted(ChromaticGreenModel model, double s)
	{
		FocalLengthX = MultiplyAdd(FocalLengthX, model.FocalLengthX, s);
		FocalLengthY = MultiplyAdd(FocalLengthY, model.FocalLengthY, s);
		ImageXCenter = MultiplyAdd(ImageXCenter, model.ImageXCenter, s);
		ImageYCenter = MultiplyAdd(ImageYCenter, model.ImageYCenter, s);
		// Error statistics are blended with the weight s, just like the coefficients.
		ResidualMeanError = MultiplyAdd(ResidualMeanError, model.ResidualMeanError, s);
		ResidualStandardDeviation = MultiplyAdd(ResidualStandardDeviation, model.ResidualStandardDeviation, s);
		RadialDistortParam1 = MultiplyAdd(RadialDistortParam1, model.RadialDistortParam1, s);
		RadialDistortParam2 = MultiplyAdd(RadialDistortParam2, model.RadialDistortParam2, s);
		RadialDistortParam3 = MultiplyAdd(RadialDistortParam3, model.RadialDistortParam3, s);
		TangentialDistortParam1 = MultiplyAdd(TangentialDistortParam1, model.TangentialDistortParam1, s);
		TangentialDistortParam2 = MultiplyAdd(TangentialDistortParam2, model.TangentialDistortParam2, s);
		ScaleFactor = MultiplyAdd(ScaleFactor, model.ScaleFactor, s);
	}
}

/*
 * Holds the coefficients of one chromatic distortion model. It adds a third radial term, two
 * tangential terms and a scale factor to the focal lengths, image centre, residual statistics and
 * first two radial terms read from DistortionModel. Its only behaviour is AddWeighted, which
 * changes this instance in place from another instance of the same type.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Telranix.SolneVo.Imaging;

public class ChromaticBlueGreenModel : DistortionModel
{
	/// <summary>
	/// Null marks a coefficient that this model does not carry, and it stays distinct from zero;
	/// only ScaleFactor here always holds a number.
	/// </summary>
	private double? radialDistortParam3;

	private double? tangentialDistortParam1;

	private double? tangentialDistortParam2;

	private double scaleFactor;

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

	public double ScaleFactor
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
	/// Replaces each parameter with MultiplyAdd of its own value, the matching value of model, and
	/// s. Every argument is a value type, so model is only read. A null model throws on the first
	/// argument, before any field changes.
	/// </summary>
	public void AddWeighted(ChromaticBlueGreenModel model, double s)
	{
		FocalLengthX = MultiplyAdd(FocalLengthX, model.FocalLengthX, s);
		FocalLengthY = MultiplyAdd(FocalLengthY, model.FocalLengthY, s);
		ImageXCenter = MultiplyAdd(ImageXCenter, model.ImageXCenter, s);
		ImageYCenter = MultiplyAdd(ImageYCenter, model.ImageYCenter, s);
		// The residual statistics take the same weight as the coefficients; they are not
		// recomputed from data.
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

/*
 * Holds one vignetting model: focal lengths, optical centre, three parameters, residual statistics
 * and a list of points. It derives from ModelBase rather than DistortionModel, so it declares its
 * focal length and centre fields itself. AddWeighted folds a second model into this one field by
 * field with weight s, using the same MultiplyAdd step as the distortion models.
 */
using static Telranix.SolneVo.Imaging.IPP;
using Telranix.SolneVo.Imaging.LibRaw;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telranix.SolneVo.Imaging;

public class VignetteModel : ModelBase
{
	private double? focalLengthX;

	private double? focalLengthY;

	private double? imageXCenter;

	private double? imageYCenter;

	/// <summary>
	/// The first parameter is a plain double, while the second and third are nullable, so only
	/// those two can be absent.
	/// </summary>
	private double vignetteModelParam1;

	private double? vignetteModelParam2;

	private double? vignetteModelParam3;

	private double? residualMeanError;

	private double? residualStandardDeviation;

	/// <summary>
	/// Uses System.Windows points. AddWeighted does not combine this list, so after a blend it
	/// still holds whatever list this instance had, possibly null.
	/// </summary>
	private List<Point> vignetteModelPiecewiseParam;

	public double? FocalLengthX
	{
		get
		{
			return focalLengthX;
		}
		set
		{
			focalLengthX = value;
		}
	}

	public double? FocalLengthY
	{
		get
		{
			return focalLengthY;
		}
		set
		{
			focalLengthY = value;
		}
	}

	public double? ImageXCenter
	{
		get
		{
			return imageXCenter;
		}
		set
		{
			imageXCenter = value;
		}
	}

	public double? ImageYCenter
	{
		get
		{
			return imageYCenter;
		}
		set
		{
			imageYCenter = value;
		}
	}

	public double VignetteModelParam1
	{
		get
		{
			return vignetteModelParam1;
		}
		set
		{
			vignetteModelParam1 = value;
		}
	}

	public double? VignetteModelParam2
	{
		get
		{
			return vignetteModelParam2;
		}
		set
		{
			vignetteModelParam2 = value;
		}
	}

	public double? VignetteModelParam3
	{
		get
		{
			return vignetteModelParam3;
		}
		set
		{
			vignetteModelParam3 = value;
		}
	}

	public double? ResidualMeanError
	{
		get
		{
			return residualMeanError;
		}
		set
		{
			residualMeanError = value;
		}
	}

	public double? ResidualStandardDeviation
	{
		get
		{
			return residualStandardDeviation;
		}
		set
		{
			residualStandardDeviation = value;
		}
	}

	public List<Point> VignetteModelPiecewiseParam
	{
		get
		{
			return vignetteModelPiecewiseParam;
		}
		set
		{
			vignetteModelPiecewiseParam = value;
		}
	}

	/// <summary>
	/// Mutates this instance from model with weight s, and model is only read. A null model throws
	/// on the first argument, before any field changes. The residual statistics are weighted like
	/// the parameters, and the point list is left as it is.
	/// </summary>
	public void AddWeighted(VignetteModel model, double s)
	{
		FocalLengthX = MultiplyAdd(FocalLengthX, model.FocalLengthX, s);
		FocalLengthY = MultiplyAdd(FocalLengthY, model.FocalLengthY, s);
		ImageXCenter = MultiplyAdd(ImageXCenter, model.ImageXCenter, s);
		ImageYCenter = MultiplyAdd(ImageYCenter, model.ImageYCenter, s);
		ResidualMeanError = MultiplyAdd(ResidualMeanError, model.ResidualMeanError, s);
		ResidualStandardDeviation = MultiplyAdd(ResidualStandardDeviation, model.ResidualStandardDeviation, s);
		VignetteModelParam1 = MultiplyAdd(VignetteModelParam1, model.VignetteModelParam1, s);
		VignetteModelParam2 = MultiplyAdd(VignetteModelParam2, model.VignetteModelParam2, s);
		VignetteModelParam3 = MultiplyAdd(VignetteModelParam3, model.VignetteModelParam3, s);
	}
}

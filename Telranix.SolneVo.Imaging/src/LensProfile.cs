/*
 * Describes one lens calibration entry. It holds camera and lens identification text, image size
 * and resolution, and the focal length, APEX aperture value and focus distance. It also has two
 * slots, one for a perspective distortion model and one for a fisheye model. DistortionModel
 * presents the two slots as one, preferring the perspective model. FNumber and ToString derive
 * display values from the numeric settings. AddWeighted accumulates another profile's settings and
 * model into this one.
 */
using static Telranix.SolneVo.Imaging.IPP;
using Telranix.SolneVo.Imaging.LibRaw;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telranix.SolneVo.Imaging;

public class LensProfile
{
	private string author;

	private string make;

	private string model;

	private string uniqueCameraModel;

	private string cameraPrettyName;

	private string profileName;

	private string lens;

	private LensInfo lensInfo;

	private ulong lensID;

	private string lensPrettyName;

	private int? imageWidth;

	private int? imageLength;

	private int? xResolution;

	private int? yResolution;

	private double focalLength;

	/// <summary>
	/// Stored as an APEX aperture value, not an f-number; FNumber converts it.
	/// </summary>
	private double apertureValue;

	private bool cameraRawProfile;

	private double focusDistance;

	private double? sensorFormatFactor;

	private PerspectiveModel perspectiveModel;

	private FisheyeModel fisheyeModel;

	public string Author
	{
		get
		{
			return author;
		}
		set
		{
			author = value;
		}
	}

	public string Make
	{
		get
		{
			return make;
		}
		set
		{
			make = value;
		}
	}

	public string Model
	{
		get
		{
			return model;
		}
		set
		{
			model = value;
		}
	}

	public string UniqueCameraModel
	{
		get
		{
			return uniqueCameraModel;
		}
		set
		{
			uniqueCameraModel = value;
		}
	}

	public string CameraPrettyName
	{
		get
		{
			return cameraPrettyName;
		}
		set
		{
			cameraPrettyName = value;
		}
	}

	public string ProfileName
	{
		get
		{
			return profileName;
		}
		set
		{
			profileName = value;
		}
	}

	public string Lens
	{
		get
		{
			return lens;
		}
		set
		{
			lens = value;
		}
	}

	public LensInfo LensInfo
	{
		get
		{
			return lensInfo;
		}
		set
		{
			lensInfo = value;
		}
	}

	public ulong LensID
	{
		get
		{
			return lensID;
		}
		set
		{
			lensID = value;
		}
	}

	public string LensPrettyName
	{
		get
		{
			return lensPrettyName;
		}
		set
		{
			lensPrettyName = value;
		}
	}

	public int? ImageWidth
	{
		get
		{
			return imageWidth;
		}
		set
		{
			imageWidth = value;
		}
	}

	public int? ImageLength
	{
		get
		{
			return imageLength;
		}
		set
		{
			imageLength = value;
		}
	}

	public int? XResolution
	{
		get
		{
			return xResolution;
		}
		set
		{
			xResolution = value;
		}
	}

	public int? YResolution
	{
		get
		{
			return yResolution;
		}
		set
		{
			yResolution = value;
		}
	}

	public double FocalLength
	{
		get
		{
			return focalLength;
		}
		set
		{
			focalLength = value;
		}
	}

	public double ApertureValue
	{
		get
		{
			return apertureValue;
		}
		set
		{
			apertureValue = value;
		}
	}

	public bool CameraRawProfile
	{
		get
		{
			return cameraRawProfile;
		}
		set
		{
			cameraRawProfile = value;
		}
	}

	public double FocusDistance
	{
		get
		{
			return focusDistance;
		}
		set
		{
			focusDistance = value;
		}
	}

	public double? SensorFormatFactor
	{
		get
		{
			return sensorFormatFactor;
		}
		set
		{
			sensorFormatFactor = value;
		}
	}

	public PerspectiveModel PerspectiveModel
	{
		get
		{
			return perspectiveModel;
		}
		set
		{
			perspectiveModel = value;
		}
	}

	public FisheyeModel FisheyeModel
	{
		get
		{
			return fisheyeModel;
		}
		set
		{
			fisheyeModel = value;
		}
	}

	/// <summary>
	/// The getter returns PerspectiveModel when it is set and FisheyeModel otherwise, and
	/// FisheyeModel may also be null. Setting a perspective model does not clear an existing
	/// fisheye model, so when both slots are filled the perspective one wins.
	/// </summary>
	public DistortionModel DistortionModel
	{
		get
		{
			if (PerspectiveModel != null)
			{
				return PerspectiveModel;
			}
			return FisheyeModel;
		}
		set
		{
			if (value is PerspectiveModel)
			{
				PerspectiveModel = (PerspectiveModel)value;
			}
			else
			{
				// This branch also runs for null, so assigning null clears FisheyeModel but never
				// PerspectiveModel. Any other DistortionModel subtype throws InvalidCastException.
				FisheyeModel = (FisheyeModel)value;
			}
		}
	}

	/// <summary>
	/// Applies the APEX relation N = sqrt(2^AV): AV 4 gives sqrt(16) = 4, AV 5 gives sqrt(32) ≈
	/// 5.66, and AV 0 gives 1.
	/// </summary>
	public double FNumber => System.Math.Sqrt(System.Math.Pow(2.0, ApertureValue));

	public override string ToString()
	{
		// Uses the current culture. For example, focal length 50, AV 5 and distance 1.5 give "50
		// mm, ƒ/5.7, 1.5 m".
		return $"{FocalLength:0.#} mm, ƒ/{FNumber:0.#}, {FocusDistance:0.##} m";
	}

	/// <summary>
	/// Adds s times the other profile's focal length, aperture value and focus distance, and leaves
	/// the identity, size and resolution fields alone; a null profile throws. Aperture is summed in
	/// APEX units, so blending AV 4 (ƒ/4) and AV 6 (ƒ/8) at 0.5 each, starting from zero, gives AV
	/// 5, which is ƒ/5.7 rather than the mean f-number ƒ/6.
	/// </summary>
	public void AddWeighted(LensProfile profile, double s)
	{
		FocalLength += s * profile.FocalLength;
		ApertureValue += s * profile.ApertureValue;
		FocusDistance += s * profile.FocusDistance;
		// Only one kind of model is merged. A perspective model in profile takes precedence, and
		// any fisheye model it also holds is ignored.
		if (profile.PerspectiveModel != null)
		{
			if (PerspectiveModel == null)
			{
				// A missing model is created first, so the weighted add starts from whatever a new
				// PerspectiveModel holds.
				PerspectiveModel = new PerspectiveModel();
			}
			PerspectiveModel.AddWeighted(profile.PerspectiveModel, s);
		}
		else if (profile.FisheyeModel != null)
		{
			if (FisheyeModel == null)
			{
				FisheyeModel = new FisheyeModel();
			}
			FisheyeModel.AddWeighted(profile.FisheyeModel, s);
		}
	}
}

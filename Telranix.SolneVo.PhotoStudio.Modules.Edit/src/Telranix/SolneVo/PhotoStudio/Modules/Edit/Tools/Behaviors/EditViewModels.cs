using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors
{
	public class BrushStroke
	{
		private double _size = 30.0;

		private System.Windows.Media.Envelope _xEnvelope;

		private System.Windows.Media.Envelope _yEnvelope;

		private System.Windows.Point _lastPoint;

		private double _pendingDistance;

		private int _dabCount;

		private readonly System.Windows.Media.EnvelopeShape _envelopeShape = System.Windows.Media.EnvelopeShape.Linear;

		private double _diameter;

		private double _spacing;

		public double Spacing
		{
			get
			{
				return _spacing;
			}
			set
			{
				_spacing = value;
			}
		}

		public BrushStroke(double radius, double feather, double spacing)
		{
			_size = radius * 2.0;
			_diameter = _size;
			_size += 0.65f * _size * feather;
			Spacing = spacing;
		}

		public void Begin(System.Windows.Point startPoint)
		{
			_xEnvelope = new System.Windows.Media.Envelope();
			_yEnvelope = new System.Windows.Media.Envelope();
			_xEnvelope.AddKeyFrame(new System.Windows.Media.EnvelopeKey(startPoint.X, 0.0, _envelopeShape));
			_yEnvelope.AddKeyFrame(new System.Windows.Media.EnvelopeKey(startPoint.Y, 0.0, _envelopeShape));
			_lastPoint = startPoint;
			_dabCount = 0;
			_pendingDistance = 0.0;
		}

		public System.Collections.Generic.List<System.Windows.Point> Append(System.Windows.Point point)
		{
			System.Collections.Generic.List<System.Windows.Point> dabPoints = new System.Collections.Generic.List<System.Windows.Point>();
			double dabSpacing = _diameter * Spacing;
			double distance = System.Windows.PointExtensions.Distance(point, _lastPoint);
			_xEnvelope.AddKeyFrame(new System.Windows.Media.EnvelopeKey(point.X, _xEnvelope.EndTime + distance, _envelopeShape));
			_yEnvelope.AddKeyFrame(new System.Windows.Media.EnvelopeKey(point.Y, _yEnvelope.EndTime + distance, _envelopeShape));
			_pendingDistance += distance;
			while (_pendingDistance >= dabSpacing)
			{
				_dabCount++;
				_pendingDistance -= dabSpacing;
				dabPoints.Add(new System.Windows.Point(_xEnvelope.Evaluate((double)_dabCount * dabSpacing), _yEnvelope.Evaluate((double)_dabCount * dabSpacing)));
			}
			_lastPoint = point;
			return dabPoints;
		}
	}
	public class StrokeInfoViewModel : NotificationObject
	{
		private EditToolBehavior _behavior;

		private StrokeInfo _model;

		public StrokeInfo Model => _model;

		public double Radius
		{
			get
			{
				return _behavior.RadiusMaxRelativeToAbsolute(_model.Radius);
			}
			set
			{
				_model.Radius = _behavior.RadiusMaxAbsoluteToRelative(value);
			}
		}

		public double Opacity
		{
			get
			{
				return _model.Opacity;
			}
			set
			{
				_model.Opacity = value;
			}
		}

		public double Flow
		{
			get
			{
				return _model.Flow;
			}
			set
			{
				_model.Flow = value;
			}
		}

		public double Mask
		{
			get
			{
				return _model.Mask;
			}
			set
			{
				_model.Mask = value;
			}
		}

		public double Hardness
		{
			get
			{
				return _model.Hardness;
			}
			set
			{
				_model.Hardness = value;
			}
		}

		public double Value
		{
			get
			{
				return _model.Value;
			}
			set
			{
				_model.Value = value;
			}
		}

		public System.Windows.Point[] Points
		{
			get
			{
				return _model.Points.Select(ToAbsolutePoint).ToArray();
			}
			set
			{
				_model.Points = value.Select(ToNormalizedPoint).ToArray();
			}
		}

		public StrokeInfoViewModel(EditToolBehavior behavior, StrokeInfo model)
		{
			_behavior = behavior;
			_model = model;
			_model.PropertyChanged += OnModelPropertyChanged;
		}

		private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RaisePropertyChanged(e.PropertyName);
		}

		private System.Windows.Point ToAbsolutePoint(System.Windows.Point point)
		{
			return _behavior.NormalizedPointToPoint(point);
		}

		private System.Windows.Point ToNormalizedPoint(System.Windows.Point point)
		{
			return _behavior.PointToNormalizedPoint(point);
		}
	}
}
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Services
{
	public class FramesRecentColorsService
	{
		public System.Windows.Media.Color? GetColor(int slotNumber)
		{
			string storedColor = FramesRecentColors.Default[$"FramesRecentColor{slotNumber}"]?.ToString();
			if (!string.IsNullOrEmpty(storedColor))
			{
				return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(storedColor);
			}
			return null;
		}

		public void SetColor(System.Windows.Media.Color? color, int slotNumber)
		{
			FramesRecentColors.Default[$"FramesRecentColor{slotNumber}"] = color?.ToString();
			FramesRecentColors.Default.Save();
		}
	}
}
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	public class StringTable
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new System.Resources.ResourceManager("Telranix.SolneVo.PhotoStudio.Modules.Edit.Properties.StringTable", typeof(StringTable).Assembly);
				}
				return resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		public static string Adjustments => ResourceManager.GetString("Adjustments", resourceCulture);

		public static string AiLoading => ResourceManager.GetString("AiLoading", resourceCulture);

		public static string Amount => ResourceManager.GetString("Amount", resourceCulture);

		public static string Angle => ResourceManager.GetString("Angle", resourceCulture);

		public static string AspectRatio => ResourceManager.GetString("AspectRatio", resourceCulture);

		public static string AutoAI => ResourceManager.GetString("AutoAI", resourceCulture);

		public static string AutoCorrection => ResourceManager.GetString("AutoCorrection", resourceCulture);

		public static string Blur => ResourceManager.GetString("Blur", resourceCulture);

		public static string BlurBrightness => ResourceManager.GetString("BlurBrightness", resourceCulture);

		public static string BrushAdd => ResourceManager.GetString("BrushAdd", resourceCulture);

		public static string BrushRemove => ResourceManager.GetString("BrushRemove", resourceCulture);

		public static string BrushSize => ResourceManager.GetString("BrushSize", resourceCulture);

		public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);

		public static string Category_Frames_Classic => ResourceManager.GetString("Category_Frames_Classic", resourceCulture);

		public static string Category_Frames_Paint => ResourceManager.GetString("Category_Frames_Paint", resourceCulture);

		public static string Category_Frames_Retro => ResourceManager.GetString("Category_Frames_Retro", resourceCulture);

		public static string Category_Luts_Atmosphere => ResourceManager.GetString("Category_Luts_Atmosphere", resourceCulture);

		public static string Category_Luts_Black_White => ResourceManager.GetString("Category_Luts_Black_White", resourceCulture);

		public static string Category_Luts_Vintage => ResourceManager.GetString("Category_Luts_Vintage", resourceCulture);

		public static string Category_Textures_Films => ResourceManager.GetString("Category_Textures_Films", resourceCulture);

		public static string Category_Textures_Geometry => ResourceManager.GetString("Category_Textures_Geometry", resourceCulture);

		public static string Category_Textures_Light_Leak => ResourceManager.GetString("Category_Textures_Light_Leak", resourceCulture);

		public static string Clarity => ResourceManager.GetString("Clarity", resourceCulture);

		public static string Contrast => ResourceManager.GetString("Contrast", resourceCulture);

		public static string Correction => ResourceManager.GetString("Correction", resourceCulture);

		public static string Creative => ResourceManager.GetString("Creative", resourceCulture);

		public static string Crop => ResourceManager.GetString("Crop", resourceCulture);

		public static string Custom => ResourceManager.GetString("Custom", resourceCulture);

		public static string CustomBlur => ResourceManager.GetString("CustomBlur", resourceCulture);

		public static string CustomBlurDescription => ResourceManager.GetString("CustomBlurDescription", resourceCulture);

		public static string Edit_Description => ResourceManager.GetString("Edit_Description", resourceCulture);

		public static string Edit_Name => ResourceManager.GetString("Edit_Name", resourceCulture);

		public static string Effect => ResourceManager.GetString("Effect", resourceCulture);

		public static string EstimatingAutoCorrection => ResourceManager.GetString("EstimatingAutoCorrection", resourceCulture);

		public static string Exposure => ResourceManager.GetString("Exposure", resourceCulture);

		public static string Feather => ResourceManager.GetString("Feather", resourceCulture);

		public static string FilmGrain => ResourceManager.GetString("FilmGrain", resourceCulture);

		public static string Filters => ResourceManager.GetString("Filters", resourceCulture);

		public static string Flow => ResourceManager.GetString("Flow", resourceCulture);

		public static string FrameColor => ResourceManager.GetString("FrameColor", resourceCulture);

		public static string Frames => ResourceManager.GetString("Frames", resourceCulture);

		public static string GraduatedBlur => ResourceManager.GetString("GraduatedBlur", resourceCulture);

		public static string Hardness => ResourceManager.GetString("Hardness", resourceCulture);

		public static string Highlights => ResourceManager.GetString("Highlights", resourceCulture);

		public static string Intensity => ResourceManager.GetString("Intensity", resourceCulture);

		public static string Landscape => ResourceManager.GetString("Landscape", resourceCulture);

		public static string LinearBlur => ResourceManager.GetString("LinearBlur", resourceCulture);

		public static string LinearBlurDescription => ResourceManager.GetString("LinearBlurDescription", resourceCulture);

		public static string Lut => ResourceManager.GetString("Lut", resourceCulture);

		public static string Luts => ResourceManager.GetString("Luts", resourceCulture);

		public static string Midpoint => ResourceManager.GetString("Midpoint", resourceCulture);

		public static string NoBlur => ResourceManager.GetString("NoBlur", resourceCulture);

		public static string NoiseReduction => ResourceManager.GetString("NoiseReduction", resourceCulture);

		public static string None => ResourceManager.GetString("None", resourceCulture);

		public static string Opacity => ResourceManager.GetString("Opacity", resourceCulture);

		public static string Original => ResourceManager.GetString("Original", resourceCulture);

		public static string Portrait => ResourceManager.GetString("Portrait", resourceCulture);

		public static string Preprocessing => ResourceManager.GetString("Preprocessing", resourceCulture);

		public static string RadialBlur => ResourceManager.GetString("RadialBlur", resourceCulture);

		public static string RadialBlurDescription => ResourceManager.GetString("RadialBlurDescription", resourceCulture);

		public static string Radius => ResourceManager.GetString("Radius", resourceCulture);

		public static string RecentColors => ResourceManager.GetString("RecentColors", resourceCulture);

		public static string ReduceColorNoise => ResourceManager.GetString("ReduceColorNoise", resourceCulture);

		public static string ReduceNoise => ResourceManager.GetString("ReduceNoise", resourceCulture);

		public static string Reset => ResourceManager.GetString("Reset", resourceCulture);

		public static string Rotate => ResourceManager.GetString("Rotate", resourceCulture);

		public static string Saturation => ResourceManager.GetString("Saturation", resourceCulture);

		public static string Scale => ResourceManager.GetString("Scale", resourceCulture);

		public static string Shadows => ResourceManager.GetString("Shadows", resourceCulture);

		public static string Sharpen => ResourceManager.GetString("Sharpen", resourceCulture);

		public static string Sharpness => ResourceManager.GetString("Sharpness", resourceCulture);

		public static string Straighten => ResourceManager.GetString("Straighten", resourceCulture);

		public static string StretchToImageSize => ResourceManager.GetString("StretchToImageSize", resourceCulture);

		public static string Symmetry => ResourceManager.GetString("Symmetry", resourceCulture);

		public static string Temperature => ResourceManager.GetString("Temperature", resourceCulture);

		public static string Textures => ResourceManager.GetString("Textures", resourceCulture);

		public static string Tools => ResourceManager.GetString("Tools", resourceCulture);

		public static string Vibrance => ResourceManager.GetString("Vibrance", resourceCulture);

		public static string Vignetting => ResourceManager.GetString("Vignetting", resourceCulture);

		internal StringTable()
		{
		}
	}
	[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.4.0.0")]
	internal sealed class FramesRecentColors : ApplicationSettingsBase
	{
		private static FramesRecentColors defaultInstance;

		[UserScopedSetting]
		[DefaultSettingValue("")]
		[DebuggerNonUserCode]
		public string FramesRecentColor0
		{
			get
			{
				return (string)this["FramesRecentColor0"];
			}
			set
			{
				this["FramesRecentColor0"] = value;
			}
		}

		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		[UserScopedSetting]
		public string FramesRecentColor1
		{
			get
			{
				return (string)this["FramesRecentColor1"];
			}
			set
			{
				this["FramesRecentColor1"] = value;
			}
		}

		[DefaultSettingValue("")]
		[DebuggerNonUserCode]
		[UserScopedSetting]
		public string FramesRecentColor2
		{
			get
			{
				return (string)this["FramesRecentColor2"];
			}
			set
			{
				this["FramesRecentColor2"] = value;
			}
		}

		[DefaultSettingValue("")]
		[UserScopedSetting]
		[DebuggerNonUserCode]
		public string FramesRecentColor3
		{
			get
			{
				return (string)this["FramesRecentColor3"];
			}
			set
			{
				this["FramesRecentColor3"] = value;
			}
		}

		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		[UserScopedSetting]
		public string FramesRecentColor4
		{
			get
			{
				return (string)this["FramesRecentColor4"];
			}
			set
			{
				this["FramesRecentColor4"] = value;
			}
		}

		public static FramesRecentColors Default => defaultInstance;

		public FramesRecentColors()
		{
		}

		private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e)
		{
		}

		private void SettingsSavingEventHandler(object sender, CancelEventArgs e)
		{
		}

		static FramesRecentColors()
		{
			defaultInstance = (FramesRecentColors)System.Configuration.SettingsBase.Synchronized(new FramesRecentColors());
		}
	}
}
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models
{
	public class EditDocument : PhotoStudioDocument
	{
		private System.Windows.Media.Imaging.BitmapSource _source;

		private System.Windows.Media.Imaging.BitmapSource _thumb;

		public new EditSettings Settings => (EditSettings)base.Settings;

		public EditDocument(Telranix.SolneVo.DesignSurface.IDesignerContext designerContext, string fileName)
			: base(designerContext, fileName)
		{
		}

		public EditDocument(Telranix.SolneVo.DesignSurface.IDesignerContext designerContext, System.Windows.Media.Imaging.BitmapSource source, System.Windows.Media.Imaging.BitmapSource thumb, string fileName)
			: base(designerContext, fileName)
		{
			_source = source;
			_thumb = thumb;
		}

		protected override RenderSettings CreateSettings()
		{
			return new EditSettings();
		}

		public override Telranix.SolneVo.Documents.IDocumentView CreateDefaultView()
		{
			Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels.EditViewModel viewModel = new Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels.EditViewModel(this, _source, _thumb);
			_source = null;
			_thumb = null;
			return new Telranix.SolneVo.PhotoStudio.Modules.Edit.Views.EditView(viewModel);
		}

		public override void Reset()
		{
			BeginSettingsChanges("Reset");
			try
			{
				Settings.Reset();
			}
			finally
			{
				EndSettingsChanges(true, true);
			}
		}

		public override bool CanReset => UndoService.IsEnabled && Settings.CanReset();
	}
}

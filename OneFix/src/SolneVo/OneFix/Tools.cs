using System;
using System.Collections.Generic;
using Telranix.SolneVo.Core.Mvvm;

namespace SolneVo.OneFix.Tools
{
	/// <summary>
	/// Settings window of a tool; Show asks the shell to open it.
	/// </summary>
	public class ToolProperties : NotificationObject
	{
		private bool _isVisible;

		public bool IsVisible
		{
			get { return _isVisible; }
			set { SetAndRaisePropertyChanged(ref _isVisible, value); }
		}

		public event EventHandler ShowRequested;

		public void Show()
		{
			IsVisible = true;
			ShowRequested?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// An editing tool of the program (crop, dust, masks...). Every tool registers itself with
	/// ToolManager when created.
	/// </summary>
	public abstract class OneFixTool : NotificationObject
	{
		protected OneFixTool(string name, bool hasProperties = false)
		{
			Name = name;
			if (hasProperties)
				Properties = new ToolProperties();
			ToolManager.Register(this);
		}

		public string Name { get; }

		public ToolProperties Properties { get; }

		public bool HasProperties
		{
			get { return Properties != null; }
		}
	}

	/// <summary>
	/// The tools created so far, found by their class.
	/// </summary>
	public static class ToolManager
	{
		private static readonly Dictionary<Type, OneFixTool> s_tools = new Dictionary<Type, OneFixTool>();

		internal static void Register(OneFixTool tool)
		{
			s_tools[tool.GetType()] = tool;
		}

		/// <summary>
		/// The tool of class type; null when none was created.
		/// </summary>
		public static OneFixTool GetTool(Type type)
		{
			if (type == null)
				return null;
			s_tools.TryGetValue(type, out OneFixTool tool);
			return tool;
		}
	}

	public class CropTool : OneFixTool { public CropTool() : base("Crop", true) { } }
	public class DeblurTool : OneFixTool { public DeblurTool() : base("Deblur", true) { } }
	public class DustTool : OneFixTool { public DustTool() : base("Dust", true) { } }
	public class HSLTool : OneFixTool { public HSLTool() : base("HSL", true) { } }
	public class BlackAndWhiteTool : OneFixTool { public BlackAndWhiteTool() : base("BlackAndWhite", true) { } }
	public class ColorRangeFilterTool : OneFixTool { public ColorRangeFilterTool() : base("ColorRangeFilter", true) { } }
	public class GeometryFilterTool : OneFixTool { public GeometryFilterTool() : base("GeometryFilter", true) { } }
	public class MaskTool : OneFixTool { public MaskTool() : base("Mask", true) { } }
	public class LuminosityMaskTool : OneFixTool { public LuminosityMaskTool() : base("LuminosityMask", true) { } }
	public class ClusterMaskTool : OneFixTool { public ClusterMaskTool() : base("ClusterMask", true) { } }
	public class RedEyeCorrectionTool : OneFixTool { public RedEyeCorrectionTool() : base("RedEyeCorrection", true) { } }
	public class NoiseEstimationTool : OneFixTool { public NoiseEstimationTool() : base("NoiseEstimation") { } }
	public class DesaturateTool : OneFixTool { public DesaturateTool() : base("Desaturate", true) { } }
	public class KeystoneTool : OneFixTool { public KeystoneTool() : base("Keystone", true) { } }
	public class InfoTool : OneFixTool { public InfoTool() : base("Info") { } }
	public class WhiteBalanceTool : OneFixTool { public WhiteBalanceTool() : base("WhiteBalance", true) { } }
	public class PerspectiveTool : OneFixTool { public PerspectiveTool() : base("Perspective", true) { } }
	public class OverlayTool : OneFixTool { public OverlayTool() : base("Overlay", true) { } }
	public class WatermarkTool : OneFixTool { public WatermarkTool() : base("Watermark", true) { } }
	public class GraduatedFilterTool : OneFixTool { public GraduatedFilterTool() : base("GraduatedFilter", true) { } }
	public class RadialFilterTool : OneFixTool { public RadialFilterTool() : base("RadialFilter", true) { } }
	public class PaintFilterTool : OneFixTool { public PaintFilterTool() : base("PaintFilter", true) { } }
	public class TiltShiftTool : OneFixTool { public TiltShiftTool() : base("TiltShift", true) { } }
}

/*
 * Three interchangeable background kinds behind IBackgroundSettings: blur, color and image, as
 * plain property bags.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public class BackgroundBlurSettings : IBackgroundSettings
{
	public byte BlurPercent { get; set; }
	public byte GrainPercent { get; set; }
}

public class BackgroundColorSettings : IBackgroundSettings
{
	public ColorSettings Color { get; set; }
	public ImageColorType Type { get; set; }
}

public class BackgroundImageSettings : IBackgroundSettings
{
	public string? ImagePath { get; set; }
	public sbyte TemperaturePercent { get; set; }
	public double Exposure { get; set; }
	/// <summary>
	/// Starts at 100 so a new image background has full scale rather than zero, while its other
	/// numbers start at zero.
	/// </summary>
	public byte ScalePercent { get; set; } = 100;
	public ImageRotate Rotate { get; set; }
	public ImageSymmetry Symmetry { get; set; }
	public BackgroundImageType Type { get; set; }
}

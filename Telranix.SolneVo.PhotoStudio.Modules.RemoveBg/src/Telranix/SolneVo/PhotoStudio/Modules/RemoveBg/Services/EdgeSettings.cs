/*
 * Edge settings as two bytes, so each ranges from 0 to 255.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public class EdgeSettings
{
	public byte SmoothingPixels { get; set; }
	public byte ContrastPercent { get; set; }
}

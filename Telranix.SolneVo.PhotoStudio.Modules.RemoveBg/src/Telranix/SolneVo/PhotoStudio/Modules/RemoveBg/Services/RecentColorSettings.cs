/*
 * Recent solid colors and recent linear and radial gradients, each starting as an empty array
 * rather than null, so callers can enumerate them at once.
 */
using System;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public class RecentColorSettings
{
	public Color[] RecentColors { get; set; } = Array.Empty<Color>();
	public ColorSettings[] LinearGradientRecentColors { get; set; } = Array.Empty<ColorSettings>();
	public ColorSettings[] RadialGradientRecentColors { get; set; } = Array.Empty<ColorSettings>();
}

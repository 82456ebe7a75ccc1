/*
 * Preset plus an optional title and tooltip, both null until set.
 */
namespace OneFix.ViewModels;

using SolneVo.OneFix.Models;

public class PhotoFocusPreset : Preset
{
	public string? ToolTip { get; set; }
	public string? Title   { get; set; }
}

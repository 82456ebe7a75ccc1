/*
 * Names the hue, saturation, value and alpha channels of a color picker.
 */
namespace Telranix.SolneVo.Controls;

public enum ColorPickerHsvChannel
{
	Hue,
	Saturation,
	Value,
	Alpha
}

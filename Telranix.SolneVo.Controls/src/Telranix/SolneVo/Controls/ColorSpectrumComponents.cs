/*
 * Six ordered pairs of HSV components that a color spectrum can span.
 */
namespace Telranix.SolneVo.Controls;

public enum ColorSpectrumComponents
{
	HueValue,
	ValueHue,
	HueSaturation,
	SaturationHue,
	SaturationValue,
	ValueSaturation
}

/*
 * Says what caused a color update: startup, the property, the spectrum, a slider or a text box.
 */
namespace Telranix.SolneVo.Controls;

public enum ColorUpdateReason
{
	InitializingColor,
	ColorPropertyChanged,
	ColorSpectrumColorChanged,
	ThirdDimensionSliderChanged,
	AlphaSliderChanged,
	RgbTextBoxChanged,
	HsvTextBoxChanged,
	AlphaTextBoxChanged,
	HexTextBoxChanged
}

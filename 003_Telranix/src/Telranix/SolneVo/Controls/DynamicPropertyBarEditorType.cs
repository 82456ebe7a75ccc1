namespace Telranix.SolneVo.Controls;

/// <summary>
/// Button is the zero value, so an unset editor type reads as Button.
/// </summary>
public enum DynamicPropertyBarEditorType
{
	Button,
	NumberBox,
	RepeatButton,
	Slider,
	FontFamily,
	TextColor,
	TextBackground,
	TextBorder,
	TextAlignment,
	Toggle,
	ShapeStroke,
	ShapeFill,
	BrushPicker
}

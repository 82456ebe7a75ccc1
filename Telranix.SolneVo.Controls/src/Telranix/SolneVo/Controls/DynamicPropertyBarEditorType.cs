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
	BrushPicker,
	/// <summary>
	/// The editors under the names the element view models use in their attributes.
	/// </summary>
	Command = Button,
	Integer = Slider,
	Double = NumberBox,
	Boolean = Toggle,
	Color = TextColor,
	Size = TextBackground,
	Border = TextBorder,
	Thickness = ShapeStroke,
	SingleColor = ShapeFill
}

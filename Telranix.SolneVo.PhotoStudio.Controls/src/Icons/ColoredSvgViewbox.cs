/*
 * Recolors an SVG drawing by pushing one brush into every geometry fill it contains. A change to
 * Color and a change to either source property both end in UpdateColor, so the brush is reapplied
 * when the drawing is replaced as well as when the brush changes.
 */
using System.Windows;
using System.Windows.Media;
using SharpVectors.Converters;

namespace Telranix.SolneVo.PhotoStudio.Controls.Icons;

public abstract class ColoredSvgViewbox : SvgViewbox
{
	#region Dependency properties

	public static readonly DependencyProperty ColorProperty =
		DependencyProperty.Register(
			"Color",
			typeof(Brush),
			typeof(ColoredSvgViewbox),
			new PropertyMetadata(ColorChangedHandler)
		);

	#endregion Dependency properties

	#region Properties

	public Brush Color
	{
		get => (Brush)GetValue(ColorProperty);
		set => SetValue(ColorProperty, value);
	}

	#endregion Properties

	#region Constructors

	static ColoredSvgViewbox()
	{
		// Overriding metadata on both source properties makes a newly loaded drawing take the
		// current Color instead of keeping its own fills.
		SourceProperty.OverrideMetadata(typeof(ColoredSvgViewbox), new FrameworkPropertyMetadata(SourceChangedHandler));
		UriSourceProperty.OverrideMetadata(typeof(ColoredSvgViewbox), new FrameworkPropertyMetadata(SourceChangedHandler));
	}

	#endregion Constructors

	#region Events

	private static void SourceChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		// Get brush currently set (ColorProperty is not set when setting the svg source)
		var brush = ((ColoredSvgViewbox)d).Color;
		UpdateColor(d, brush);
	}

	private static void ColorChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var brush = (Brush)e.NewValue;
		UpdateColor(d, brush);
	}

	#endregion Events

	#region Methods

	protected static void UpdateColor(DependencyObject d, Brush brush)
	{
		// A null brush leaves the drawing as it is, so clearing Color does not bring back the
		// file's original fills.
		if (brush == null)
		{
			return;
		}

		foreach (var drawing in ((SvgViewbox)d).DrawingCanvas.DrawObjects)
		{
			ChangeDrawingColor(drawing, brush);
		}
	}

	/// <summary>
	/// Recurses through nested groups: a group holding two shapes and a subgroup with one more
	/// shape recolors all three. Only GeometryDrawing fills change; pens and other drawing kinds
	/// are skipped.
	/// </summary>
	private static void ChangeDrawingColor(Drawing drawing, Brush brush)
	{
		switch (drawing)
		{
			case DrawingGroup dg:
				foreach (var child in dg.Children)
				{
					ChangeDrawingColor(child, brush);
				}
				break;

			case GeometryDrawing geometryDrawing:
				geometryDrawing.Brush = brush;
				break;
		}
	}

	#endregion Methods
}

/*
 * Draws a progress ring directly in OnRender, with no template or child elements. Every dependency
 * property is registered with AffectsRender, so changing any of them calls OnRender again.
 * OnRender works out the radii from the actual size and the thicker pen, draws the full inner
 * ring, then draws the clamped Value as a clockwise arc over it.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SolneVo.UI.Control
{
	/// <summary>
	/// Progress drawn as a ring: a full inner ring (InnerBorderBrush, InnerBorderThickness) and,
	/// over it, an arc for Value (0 to 100) in BorderBrush with BorderThickness.
	/// </summary>
	public class ClassicCircularProgressBar : FrameworkElement
	{
		/// <summary>
		/// AffectsRender is what forces a redraw when Value changes. Value is not coerced here;
		/// OnRender clamps it to 0–100 each time it draws.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(ClassicCircularProgressBar),
			new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty InnerBorderThicknessProperty = DependencyProperty.Register("InnerBorderThickness", typeof(double), typeof(ClassicCircularProgressBar),
			new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty InnerBorderBrushProperty = DependencyProperty.Register("InnerBorderBrush", typeof(Brush), typeof(ClassicCircularProgressBar),
			new FrameworkPropertyMetadata(Brushes.LightGray, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(double), typeof(ClassicCircularProgressBar),
			new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(ClassicCircularProgressBar),
			new FrameworkPropertyMetadata(Brushes.SteelBlue, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ClassicCircularProgressBar),
			new FrameworkPropertyMetadata(Stretch.Uniform, FrameworkPropertyMetadataOptions.AffectsRender));

		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public double InnerBorderThickness
		{
			get { return (double)GetValue(InnerBorderThicknessProperty); }
			set { SetValue(InnerBorderThicknessProperty, value); }
		}

		public Brush InnerBorderBrush
		{
			get { return (Brush)GetValue(InnerBorderBrushProperty); }
			set { SetValue(InnerBorderBrushProperty, value); }
		}

		public double BorderThickness
		{
			get { return (double)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
		}

		public Brush BorderBrush
		{
			get { return (Brush)GetValue(BorderBrushProperty); }
			set { SetValue(BorderBrushProperty, value); }
		}

		/// <summary>
		/// Fill stretches the ring to the whole area (an ellipse); any other value keeps it round.
		/// </summary>
		public Stretch Stretch
		{
			get { return (Stretch)GetValue(StretchProperty); }
			set { SetValue(StretchProperty, value); }
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			double width = ActualWidth;
			double height = ActualHeight;
			// For any Stretch other than Fill, the square's side is the smaller dimension: a
			// 200×120 box becomes 120×120. The centre below still uses the actual size, so the
			// square sits in the middle of the box.
			if (Stretch != Stretch.Fill)
				width = height = Math.Min(width, height);

			// Half of the thicker pen is taken off each radius, because a stroke is centred on its
			// path. Pens of 1 and 8 in a 120 box give an inset of 4 and radii of 56, so neither
			// stroke is clipped.
			double inset = Math.Max(InnerBorderThickness, BorderThickness) / 2;
			double radiusX = width / 2 - inset;
			double radiusY = height / 2 - inset;
			// When the pens are too thick for the size, nothing is drawn, not even the inner ring.
			if (radiusX <= 0 || radiusY <= 0)
				return;

			var center = new Point(ActualWidth / 2, ActualHeight / 2);
			drawingContext.DrawEllipse(null, new Pen(InnerBorderBrush, InnerBorderThickness), center, radiusX, radiusY);

			// The value is clamped to 0–100: -5 becomes 0 and 150 becomes 100. At 0, only the
			// inner ring shows.
			double value = Math.Max(0, Math.Min(100, Value));
			if (value <= 0)
				return;
			var pen = new Pen(BorderBrush, BorderThickness);
			// At 100 the start and end points would be the same, and an ArcSegment between two
			// identical points draws nothing, so the full ellipse is stroked instead.
			if (value >= 100)
			{
				drawingContext.DrawEllipse(null, pen, center, radiusX, radiusY);
				return;
			}

			// The arc starts at the top and runs clockwise.
			double angle = value / 100 * 2 * Math.PI;
			// The start is the top of the ellipse, because screen Y grows downward.
			var start = new Point(center.X, center.Y - radiusY);
			// The end point is measured clockwise from the top. For example, value 25 gives an
			// angle of π/2 and an end at (center.X + radiusX, center.Y).
			var end = new Point(center.X + radiusX * Math.Sin(angle), center.Y - radiusY * Math.Cos(angle));
			// The figure is left open, so no chord is drawn back to the start.
			var figure = new PathFigure { StartPoint = start, IsClosed = false };
			// isLargeArc is true above 50, because the arc then covers more than half the ellipse.
			// Without it, WPF would draw the shorter arc between the same two points.
			figure.Segments.Add(new ArcSegment(end, new Size(radiusX, radiusY), 0, value > 50, SweepDirection.Clockwise, true));
			var geometry = new PathGeometry();
			geometry.Figures.Add(figure);
			drawingContext.DrawGeometry(null, pen, geometry);
		}
	}
}

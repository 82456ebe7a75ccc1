/*
 * Dims everything in the visible adorner layer except the adorned element by filling an even-odd
 * group of two rectangles. Both rectangles are in the element's coordinates, found by undoing the
 * artboard's centering, scroll offset and zoom.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Adorners;

public class SmokeAdorner : AdornerBase
{
	public static readonly DependencyProperty SmokeBrushProperty = DependencyProperty.Register("SmokeBrush", typeof(Brush), typeof(SmokeAdorner), new PropertyMetadata(null));

	public Brush SmokeBrush
	{
		get
		{
			return (Brush)GetValue(SmokeBrushProperty);
		}
		set
		{
			SetValue(SmokeBrushProperty, value);
		}
	}

	public SmokeAdorner(PhotomontageView view, UIElement adornedElement)
		: base(view, adornedElement)
	{
		SetResourceReference(SmokeBrushProperty, "WindowBackgroundBrush");
	}

	protected override void OnRender(DrawingContext dc)
	{
		GeometryGroup geometryGroup = new GeometryGroup();
		ScrollView artboard = ((SceneView)base.View).Artboard;
		// Zoomed content narrower than the viewport is centered, so half the spare width is added:
		// viewport 1000, extent 600 and offset 0 give 200.
		double canvasLeft = System.Math.Max(0.0, artboard.ViewportWidth - artboard.ZoomedExtentWidth) * 0.5 - artboard.HorizontalOffset;
		double canvasTop = System.Math.Max(0.0, artboard.ViewportHeight - artboard.ZoomedExtentHeight) * 0.5 - artboard.VerticalOffset;
		AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(base.AdornedElement);
		// At zoom 2 with canvasLeft 200, the layer's left edge maps to x = -100.
		Rect rect = new Rect((0.0 - canvasLeft) / artboard.ZoomFactor, (0.0 - canvasTop) / artboard.ZoomFactor, adornerLayer.ActualWidth / artboard.ZoomFactor, adornerLayer.ActualHeight / artboard.ZoomFactor);
		geometryGroup.Children.Add(new RectangleGeometry(rect));
		// Under the group's default even-odd fill, this overlap stays unpainted.
		geometryGroup.Children.Add(new RectangleGeometry(new Rect(base.AdornedElement.RenderSize)));
		geometryGroup.Freeze();
		dc.PushOpacity(0.9);
		dc.DrawGeometry(SmokeBrush, null, geometryGroup);
		dc.Pop();
	}
}

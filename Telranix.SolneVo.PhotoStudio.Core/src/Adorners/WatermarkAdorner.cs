/*
 * Draws a tiled, half-transparent watermark image across the whole adorned element without taking
 * mouse input. The brush is built on first use and reused for later renders.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.PhotoStudio.Core.Adorners;

public class WatermarkAdorner : Adorner
{
    private ImageBrush _watermarkBrush;

    public ImageBrush WatermarkBrush
    {
        get
        {
            if (_watermarkBrush == null)
            {
                // The image is loaded from a pack URI that points into the entry assembly.
                BitmapImage imageSource = new BitmapImage(UriHelper.MakePackUri("Resources/watermark.png", Assembly.GetEntryAssembly()));
                // Absolute viewport units fix each tile at 576 by 512 units whatever the element's
                // size, and Tile repeats it to fill the rectangle.
                _watermarkBrush = new ImageBrush(imageSource)
                {
                    ViewportUnits = BrushMappingMode.Absolute,
                    Viewport = new Rect(0.0, 0.0, 576.0, 512.0),
                    TileMode = TileMode.Tile,
                    Opacity = 0.5
                };
            }
            return _watermarkBrush;
        }
    }

    public WatermarkAdorner(UIElement adornedElement)
        : base(adornedElement)
    {
        base.IsHitTestVisible = false;
    }

    protected override void OnRender(DrawingContext dc)
    {
        // The rectangle starts at the origin and takes the element's render size, so it covers the
        // element in its own coordinates.
        Rect rect = new Rect(base.AdornedElement.RenderSize);
        dc.DrawRectangle(WatermarkBrush, null, rect);
    }
}

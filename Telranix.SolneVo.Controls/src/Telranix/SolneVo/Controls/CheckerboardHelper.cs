using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Brushes that show transparency as a checkerboard of two colours.
    /// </summary>
    public static class CheckerboardHelper
    {
        /// <summary>
        /// A tiled brush of size x size squares, c1 on the diagonal and c2 between.
        /// </summary>
        public static Brush MakeCheckerboardBrush(double size, Color c1, Color c2)
        {
            var squares = new GeometryGroup();
            squares.Children.Add(new RectangleGeometry(new Rect(0, 0, size, size)));
            squares.Children.Add(new RectangleGeometry(new Rect(size, size, size, size)));
            var drawing = new DrawingGroup();
            drawing.Children.Add(new GeometryDrawing(new SolidColorBrush(c2), null, new RectangleGeometry(new Rect(0, 0, size * 2, size * 2))));
            drawing.Children.Add(new GeometryDrawing(new SolidColorBrush(c1), null, squares));
            var brush = new DrawingBrush(drawing)
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, size * 2, size * 2),
                ViewportUnits = BrushMappingMode.Absolute
            };
            brush.Freeze();
            return brush;
        }
    }
}

using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Adorners
{
    /// <summary>
    /// <see cref="StreamGeometryContext"/> extensions.
    /// </summary>
    public static class StreamGeometryContextExtensions
    {
        /// <summary>
        /// Adds a line to <paramref name="ctx"/>.
        /// </summary>
        public static void AddLine(
            this StreamGeometryContext ctx,
            Point lineStart,
            Point lineEnd)
        {
            // The line figure is open and unfilled, so it contributes only a stroke.
            ctx.BeginFigure(lineStart, false, false);
            ctx.LineTo(lineEnd, true, false);
        }

        /// <summary>
        /// Adds a rectangle to <paramref name="ctx"/>.
        /// </summary>
        public static void AddRectangle(
            this StreamGeometryContext ctx,
            Rect rect,
            bool isFilled)
        {
            // The figure is closed, so the fourth edge back to TopLeft is added implicitly.
            ctx.BeginFigure(rect.TopLeft, isFilled, true);
            ctx.LineTo(rect.TopRight, true, true);
            ctx.LineTo(rect.BottomRight, true, true);
            ctx.LineTo(rect.BottomLeft, true, true);
        }
    }
}

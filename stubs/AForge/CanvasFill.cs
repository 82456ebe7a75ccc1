// Stands in for AForge.Imaging.Filters.CanvasFill (AForge.NET Imaging): fills a rectangle of a
// bitmap with one colour, in place.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AForge.Imaging.Filters
{
    public class CanvasFill
    {
        public CanvasFill(Rectangle region, Color fillColor)
        {
            Region = region;
            FillColor = fillColor;
        }

        public Rectangle Region { get; set; }

        public Color FillColor { get; set; }

        /// <summary>Every pixel of Region (clipped to the image) takes FillColor, alpha included.</summary>
        public void ApplyInPlace(Bitmap image)
        {
            using var graphics = Graphics.FromImage(image);
            graphics.CompositingMode = CompositingMode.SourceCopy;
            using var brush = new SolidBrush(FillColor);
            graphics.FillRectangle(brush, Rectangle.Intersect(Region, new Rectangle(0, 0, image.Width, image.Height)));
        }
    }
}

/*
 * Acts as the base control for icons, with IconElementConverter attached as its type converter. It
 * also turns a WPF Geometry into a minimal SVG document. ToSVG returns null here and is virtual,
 * so subclasses can supply their own markup.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// https://docs.microsoft.com/en-us/windows/uwp/design/controls-and-patterns/icons
    /// </summary>
    [TypeConverter(typeof(IconElementConverter))]
    public class IconElement : Control
    {
        static IconElement()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconElement), new FrameworkPropertyMetadata(typeof(IconElement)));
        }

        public virtual string ToSVG(int size)
        {
            return null;
        }

        /// <summary>
        /// Builds the SVG text from a geometry: the figures become the path data and the bounds
        /// size becomes the viewBox. A null title becomes "Unnamed", and the title is inserted
        /// without escaping.
        /// </summary>
        public static string GeometryToSVG(Geometry g, string title = null)
        {
            if(title == null)
                title = "Unnamed";

            PathGeometry pathGeometry = g as PathGeometry;
            if (pathGeometry == null)
            {
                // Other geometry kinds, such as an EllipseGeometry or a GeometryGroup, are wrapped
                // in a new PathGeometry so their figures can be read the same way.
                pathGeometry = new PathGeometry();
                pathGeometry.AddGeometry(g);
            }

            var pfcc = new PathFigureCollectionConverter();
            // The invariant string is WPF path markup; commas are replaced by spaces, so a point
            // written 10,5 becomes 10 5 in the d attribute.
            var path = pfcc.ConvertToInvariantString(pathGeometry.Figures).Replace(",", " ");

            // Output geom to svg path
            var width = pathGeometry.Bounds.Width.ToString(CultureInfo.InvariantCulture);
            // The viewBox always starts at 0 0 and takes only the bounds' width and height.
            // Example: bounds starting at (2,3) and measuring 20 by 10 give viewBox 0 0 20 10, and
            // the path's offset stays as it is.
            var height = pathGeometry.Bounds.Height.ToString(CultureInfo.InvariantCulture);

            var outputText = new StringBuilder();
            outputText.AppendLine("<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox =\"0 0 " + width + " " + height + "\">");
            outputText.AppendLine("<defs><style>.cls-1{fill:#000000;}</style></defs>");
            outputText.AppendLine("<title>" + title + "</title>");
            outputText.AppendLine("<g id=\"Calque_1\" data-name=\"Calque 1\">");
            outputText.AppendLine("<path class=\"cls-1\" d=\"" + path + "\"/>");
            outputText.AppendLine("</g>");
            outputText.AppendLine("</svg>");

            return outputText.ToString();
        }
    }
}

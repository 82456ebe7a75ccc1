// Stands in for SharpVectors.Converters.FileSvgReader (SharpVectors.Wpf): reads an SVG document
// and converts its shapes (path, rect, circle, ellipse, line, polyline, polygon, groups, use)
// into a WPF DrawingGroup of GeometryDrawings, with fill, stroke, opacity and transforms.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using SharpVectors.Renderers.Wpf;

namespace SharpVectors.Converters
{
    /// <summary>
    /// Parses an SVG document with LINQ to XML and walks its elements recursively to build a WPF
    /// DrawingGroup. Read indexes the elements by id, keeping the first element for each id, and
    /// maps the viewBox onto width and height with a root transform. It also records DeclaredSize.
    /// AddElement carries a Style, cloned and updated per element, down the tree. It turns groups
    /// and use references into nested DrawingGroups and shapes into GeometryDrawings, adding
    /// wrapper groups for transforms and for opacity below 1. _ids is filled by Read and used
    /// afterwards by AddElement and GradientColor.
    /// </summary>
    public sealed class FileSvgReader
    {
        private static readonly XNamespace SvgNs = "http://www.w3.org/2000/svg";
        private static readonly XNamespace XLinkNs = "http://www.w3.org/1999/xlink";
        private static readonly Regex NumberRegex = new Regex(@"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?", RegexOptions.Compiled);
        private static readonly Regex TransformRegex = new Regex(@"(matrix|translate|scale|rotate|skewX|skewY)\s*\(([^)]*)\)", RegexOptions.Compiled);

        private readonly WpfDrawingSettings _settings;
        private Dictionary<string, XElement> _ids;

        public FileSvgReader(WpfDrawingSettings settings)
        {
            _settings = settings ?? new WpfDrawingSettings();
        }

        /// <summary>Size the SVG declares (width/height, else its viewBox); Size.Empty when none.</summary>
        public Size DeclaredSize { get; private set; } = Size.Empty;

        public DrawingGroup Read(string fileName)
        {
            using var stream = File.OpenRead(fileName);
            return Read(stream);
        }

        public DrawingGroup Read(Stream stream)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(stream, LoadOptions.None);
            }
            catch (XmlException ex)
            {
                throw new SvgErrorException("The SVG document is not well-formed.", ex);
            }
            var root = document.Root;
            if (root == null || root.Name.LocalName != "svg")
                throw new SvgErrorException("The document is not an SVG document.");
            _ids = document.Descendants().Where(e => e.Attribute("id") != null)
                           .GroupBy(e => (string)e.Attribute("id")).ToDictionary(g => g.Key, g => g.First());

            var result = new DrawingGroup();
            var viewBox = ParseNumbers((string)root.Attribute("viewBox"));
            double width = ParseLength((string)root.Attribute("width"));
            double height = ParseLength((string)root.Attribute("height"));
            if (viewBox.Count == 4 && viewBox[2] > 0 && viewBox[3] > 0)
            {
                if (width <= 0) width = viewBox[2];
                if (height <= 0) height = viewBox[3];
                var map = new Matrix();
                map.Translate(-viewBox[0], -viewBox[1]);
                map.Scale(width / viewBox[2], height / viewBox[3]);
                result.Transform = new MatrixTransform(map);
            }
            DeclaredSize = width > 0 && height > 0 ? new Size(width, height) : Size.Empty;

            var style = new Style();
            foreach (var child in root.Elements())
                AddElement(result, child, style.Inherit(root, this));
            return result;
        }

        private void AddElement(DrawingGroup parent, XElement element, Style inherited)
        {
            string name = element.Name.LocalName;
            // Clip paths, masks and style sheets are skipped here and never applied to the
            // drawing. SharpVectors applies clipping, masks and CSS style rules.
            if (name == "defs" || name == "title" || name == "desc" || name == "metadata" || name == "style"
                || name == "clipPath" || name == "mask" || name == "linearGradient" || name == "radialGradient"
                || name == "pattern" || name == "symbol")
                return;
            var style = inherited.Inherit(element, this);
            if (style.Display == "none")
                return;

            Drawing drawing = null;
            if (name == "g" || name == "svg" || name == "a" || name == "switch")
            {
                var group = new DrawingGroup();
                foreach (var child in element.Elements())
                    AddElement(group, child, style);
                drawing = group;
            }
            else if (name == "use")
            {
                string href = (string)element.Attribute(XLinkNs + "href") ?? (string)element.Attribute("href");
                if (href != null && href.StartsWith("#") && _ids.TryGetValue(href.Substring(1), out var target) && !target.AncestorsAndSelf().Contains(element))
                {
                    var group = new DrawingGroup();
                    if (target.Name.LocalName == "symbol")
                    {
                        foreach (var child in target.Elements())
                            AddElement(group, child, style);
                    }
                    else
                    {
                        AddElement(group, target, style);
                    }
                    double x = ParseLength((string)element.Attribute("x")), y = ParseLength((string)element.Attribute("y"));
                    if (x != 0 || y != 0)
                        group.Transform = new TranslateTransform(x, y);
                    drawing = WrapTransform(group, ParseTransform((string)element.Attribute("transform")));
                    AddDrawing(parent, drawing, style.Opacity);
                }
                return;
            }
            else
            {
                var geometry = CreateGeometry(element, style);
                if (geometry == null)
                    return;
                var brush = style.Fill;
                var pen = style.Stroke != null && style.StrokeWidth > 0
                    ? new Pen(style.Stroke, style.StrokeWidth)
                    {
                        StartLineCap = style.LineCap,
                        EndLineCap = style.LineCap,
                        LineJoin = style.LineJoin,
                        MiterLimit = style.MiterLimit
                    }
                    : null;
                if (brush == null && pen == null)
                    return;
                drawing = new GeometryDrawing(brush, pen, geometry);
            }

            var transform = ParseTransform((string)element.Attribute("transform"));
            if (transform != null)
            {
                var wrapper = drawing as DrawingGroup ?? new DrawingGroup();
                if (!ReferenceEquals(wrapper, drawing))
                    wrapper.Children.Add(drawing);
                wrapper.Transform = transform;
                drawing = wrapper;
            }
            AddDrawing(parent, drawing, style.Opacity);
        }

        private static Drawing WrapTransform(DrawingGroup group, Transform transform)
        {
            if (transform == null)
                return group;
            var wrapper = new DrawingGroup { Transform = transform };
            wrapper.Children.Add(group);
            return wrapper;
        }

        private static void AddDrawing(DrawingGroup parent, Drawing drawing, double opacity)
        {
            if (opacity < 1)
            {
                var group = drawing as DrawingGroup ?? new DrawingGroup { Children = { drawing } };
                group.Opacity = opacity;
                drawing = group;
            }
            parent.Children.Add(drawing);
        }

        private Geometry CreateGeometry(XElement element, Style style)
        {
            double N(string attribute) => ParseLength((string)element.Attribute(attribute));
            switch (element.Name.LocalName)
            {
                case "path":
                    {
                        string data = (string)element.Attribute("d");
                        if (string.IsNullOrWhiteSpace(data))
                            return null;
                        try
                        {
                            return Geometry.Parse((style.EvenOdd ? "F0 " : "F1 ") + NormalizePathData(data));
                        }
                        catch (FormatException ex)
                        {
                            throw new SvgErrorException("Invalid path data: " + data, ex);
                        }
                    }
                case "rect":
                    {
                        double rx = N("rx"), ry = N("ry");
                        if (rx <= 0) rx = ry;
                        if (ry <= 0) ry = rx;
                        double w = N("width"), h = N("height");
                        return w > 0 && h > 0 ? new RectangleGeometry(new Rect(N("x"), N("y"), w, h), rx, ry) : null;
                    }
                case "circle":
                    {
                        double r = N("r");
                        return r > 0 ? new EllipseGeometry(new Point(N("cx"), N("cy")), r, r) : null;
                    }
                case "ellipse":
                    return N("rx") > 0 && N("ry") > 0 ? new EllipseGeometry(new Point(N("cx"), N("cy")), N("rx"), N("ry")) : null;
                case "line":
                    return new LineGeometry(new Point(N("x1"), N("y1")), new Point(N("x2"), N("y2")));
                case "polyline":
                case "polygon":
                    {
                        var numbers = ParseNumbers((string)element.Attribute("points"));
                        if (numbers.Count < 4)
                            return null;
                        var figure = new PathFigure { StartPoint = new Point(numbers[0], numbers[1]), IsClosed = element.Name.LocalName == "polygon" };
                        for (int i = 2; i + 1 < numbers.Count; i += 2)
                            figure.Segments.Add(new LineSegment(new Point(numbers[i], numbers[i + 1]), true));
                        return new PathGeometry(new[] { figure }) { FillRule = style.EvenOdd ? FillRule.EvenOdd : FillRule.Nonzero };
                    }
                // Any other element, such as text or image, gives no geometry and is not drawn.
                // SharpVectors renders text and images.
                default:
                    return null;
            }
        }

        /// <summary>Rewrites SVG path data as space-separated tokens WPF's path syntax reads (compact numbers and arc flags split).</summary>
        private static string NormalizePathData(string data)
        {
            var sb = new StringBuilder();
            char command = ' ';
            int argIndex = 0;
            int i = 0;
            while (i < data.Length)
            {
                char c = data[i];
                if (char.IsWhiteSpace(c) || c == ',')
                {
                    i++;
                    continue;
                }
                if (char.IsLetter(c) && c != 'e' && c != 'E')
                {
                    command = c;
                    argIndex = 0;
                    sb.Append(c).Append(' ');
                    i++;
                    continue;
                }
                if ((command == 'A' || command == 'a') && (argIndex % 7 == 3 || argIndex % 7 == 4) && (c == '0' || c == '1'))
                {
                    sb.Append(c).Append(' ');
                    argIndex++;
                    i++;
                    continue;
                }
                var match = NumberRegex.Match(data, i);
                if (!match.Success || match.Index != i)
                    throw new SvgErrorException("Invalid path data: " + data);
                sb.Append(match.Value).Append(' ');
                argIndex++;
                i += match.Length;
            }
            return sb.ToString();
        }

        private static List<double> ParseNumbers(string text)
        {
            var list = new List<double>();
            if (string.IsNullOrEmpty(text))
                return list;
            foreach (Match m in NumberRegex.Matches(text))
                list.Add(double.Parse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture));
            return list;
        }

        /// <summary>
        /// Units are ignored, so "10mm" and "10pt" both give 10, and a percentage gives 0.
        /// SharpVectors converts absolute units to pixels and resolves percentages against the
        /// viewport.
        /// </summary>
        private static double ParseLength(string text)
        {
            if (string.IsNullOrWhiteSpace(text) || text.Trim().EndsWith("%"))
                return 0;
            var m = NumberRegex.Match(text);
            return m.Success ? double.Parse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : 0;
        }

        private static Transform ParseTransform(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var matrix = Matrix.Identity;
            foreach (Match m in TransformRegex.Matches(text))
            {
                var a = ParseNumbers(m.Groups[2].Value);
                var t = Matrix.Identity;
                switch (m.Groups[1].Value)
                {
                    case "matrix" when a.Count == 6:
                        t = new Matrix(a[0], a[1], a[2], a[3], a[4], a[5]);
                        break;
                    case "translate" when a.Count >= 1:
                        t.Translate(a[0], a.Count > 1 ? a[1] : 0);
                        break;
                    case "scale" when a.Count >= 1:
                        t.Scale(a[0], a.Count > 1 ? a[1] : a[0]);
                        break;
                    case "rotate" when a.Count >= 1:
                        if (a.Count >= 3)
                            t.RotateAt(a[0], a[1], a[2]);
                        else
                            t.Rotate(a[0]);
                        break;
                    case "skewX" when a.Count == 1:
                        t.Skew(a[0], 0);
                        break;
                    case "skewY" when a.Count == 1:
                        t.Skew(0, a[0]);
                        break;
                }
                // SVG lists transforms outermost first: each applies before the ones to its left.
                matrix = t * matrix;
            }
            return matrix.IsIdentity ? null : new MatrixTransform(matrix);
        }

        /// <summary>The presentation attributes in force on an element (attributes and the style attribute, inherited from parents).</summary>
        private sealed class Style
        {
            public Brush Fill = Brushes.Black;
            public Brush Stroke;
            public double StrokeWidth = 1;
            public double FillOpacity = 1;
            public double StrokeOpacity = 1;
            public double Opacity = 1;
            public bool EvenOdd;
            public PenLineCap LineCap = PenLineCap.Flat;
            public PenLineJoin LineJoin = PenLineJoin.Miter;
            public double MiterLimit = 4;
            public string Display;
            public Color CurrentColor = Colors.Black;
            private string _fillText = "black";
            private string _strokeText = "none";

            public Style Inherit(XElement element, FileSvgReader reader)
            {
                var s = (Style)MemberwiseClone();
                s.Opacity = 1;
                s.Display = null;
                var values = new Dictionary<string, string>();
                foreach (var attribute in element.Attributes())
                {
                    if (attribute.Name.NamespaceName.Length == 0)
                        values[attribute.Name.LocalName] = attribute.Value;
                }
                if (values.TryGetValue("style", out var css))
                {
                    foreach (var declaration in css.Split(';'))
                    {
                        int colon = declaration.IndexOf(':');
                        if (colon > 0)
                            values[declaration.Substring(0, colon).Trim()] = declaration.Substring(colon + 1).Trim();
                    }
                }
                if (values.TryGetValue("color", out var color) && reader.TryParseColor(color, s.CurrentColor, out var c))
                    s.CurrentColor = c;
                if (values.TryGetValue("fill", out var fill)) s._fillText = fill;
                if (values.TryGetValue("stroke", out var stroke)) s._strokeText = stroke;
                if (values.TryGetValue("stroke-width", out var sw)) s.StrokeWidth = ParseLength(sw);
                if (values.TryGetValue("fill-opacity", out var fo)) s.FillOpacity = ParseLength(fo);
                if (values.TryGetValue("stroke-opacity", out var so)) s.StrokeOpacity = ParseLength(so);
                if (values.TryGetValue("opacity", out var op)) s.Opacity = ParseLength(op);
                if (values.TryGetValue("fill-rule", out var fr)) s.EvenOdd = fr.Trim() == "evenodd";
                if (values.TryGetValue("display", out var display)) s.Display = display.Trim();
                if (values.TryGetValue("stroke-miterlimit", out var ml)) s.MiterLimit = ParseLength(ml);
                if (values.TryGetValue("stroke-linecap", out var cap))
                    s.LineCap = cap.Trim() switch { "round" => PenLineCap.Round, "square" => PenLineCap.Square, _ => PenLineCap.Flat };
                if (values.TryGetValue("stroke-linejoin", out var join))
                    s.LineJoin = join.Trim() switch { "round" => PenLineJoin.Round, "bevel" => PenLineJoin.Bevel, _ => PenLineJoin.Miter };
                s.Fill = reader.CreateBrush(s._fillText, s.FillOpacity, s.CurrentColor);
                s.Stroke = reader.CreateBrush(s._strokeText, s.StrokeOpacity, s.CurrentColor);
                return s;
            }
        }

        private Brush CreateBrush(string paint, double opacity, Color currentColor)
        {
            if (string.IsNullOrWhiteSpace(paint) || paint.Trim() == "none" || paint.Trim() == "transparent")
                return null;
            Color color;
            if (paint.TrimStart().StartsWith("url(", StringComparison.Ordinal))
                color = GradientColor(paint) ?? _settings.FallbackFill;
            else if (!TryParseColor(paint, currentColor, out color))
                color = _settings.FallbackFill;
            return new SolidColorBrush(color) { Opacity = Math.Max(0, Math.Min(1, opacity)) };
        }

        /// <summary>A gradient paint is drawn with its first stop colour.</summary>
        private Color? GradientColor(string paint)
        {
            var m = Regex.Match(paint, @"url\(\s*#([^)\s]+)\s*\)");
            if (!m.Success || !_ids.TryGetValue(m.Groups[1].Value, out var gradient))
                return null;
            for (int depth = 0; gradient != null && depth < 8; depth++)
            {
                var stop = gradient.Elements().FirstOrDefault(e => e.Name.LocalName == "stop");
                if (stop != null)
                {
                    string stopColor = (string)stop.Attribute("stop-color");
                    var css = (string)stop.Attribute("style");
                    var cm = css == null ? Match.Empty : Regex.Match(css, @"stop-color\s*:\s*([^;]+)");
                    if (cm.Success)
                        stopColor = cm.Groups[1].Value;
                    return TryParseColor(stopColor ?? "black", Colors.Black, out var c) ? c : (Color?)null;
                }
                string href = (string)gradient.Attribute(XLinkNs + "href") ?? (string)gradient.Attribute("href");
                gradient = href != null && href.StartsWith("#") && _ids.TryGetValue(href.Substring(1), out var next) ? next : null;
            }
            return null;
        }

        private bool TryParseColor(string text, Color currentColor, out Color color)
        {
            text = text.Trim();
            color = Colors.Black;
            if (text == "currentColor")
            {
                color = currentColor;
                return true;
            }
            if (text.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                var parts = text.Substring(text.IndexOf('(') + 1).TrimEnd(')').Split(',');
                if (parts.Length < 3)
                    return false;
                byte Channel(string p)
                {
                    p = p.Trim();
                    double v = p.EndsWith("%") ? ParseLength(p.TrimEnd('%')) * 2.55 : ParseLength(p);
                    return (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
                }
                byte alpha = parts.Length > 3 ? (byte)Math.Round(Math.Max(0, Math.Min(1, ParseLength(parts[3]))) * 255) : (byte)255;
                color = Color.FromArgb(alpha, Channel(parts[0]), Channel(parts[1]), Channel(parts[2]));
                return true;
            }
            try
            {
                color = (Color)ColorConverter.ConvertFromString(text);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}

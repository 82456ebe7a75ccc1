using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.SolneVo.DesignSurface.Models;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

/// <summary>
///     Document node representing a polygon.
/// </summary>
public class PolygonDocumentNode : ShapeDocumentNode
{
    private int _pointCount;
    private double _innerRadius;

    private static int DefaultPointCount = 5;
    private static double DefaultInnerRadius = 0.5;

    public override void UpdateDefaultValues()
    {
        base.UpdateDefaultValues();
        DefaultPointCount = PointCount;
        DefaultInnerRadius = InnerRadius;
    }

    /// <summary>
    ///     Gets the number of points of the polygon.
    /// </summary>
    [DefaultValue(5)]
    public int PointCount
    {
        get => _pointCount;
        set => _pointCount = value;
    }

    /// <summary>
    ///     Gets the current inner size of the polygon.
    /// </summary>
    [DefaultValue(0.5)]
    public double InnerRadius
    {
        get => _innerRadius;
        set => _innerRadius = value;
    }

    /// <summary>
    /// Default constructor
    /// </summary>
    public PolygonDocumentNode()
    {
        PointCount = 5;
        InnerRadius = 0.5;
    }

    protected override void SetDefaults()
    {
        PointCount = DefaultPointCount;
        InnerRadius = DefaultInnerRadius;
        base.SetDefaults();
    }

    /// <summary>
    /// Applies the document properties on the given WPF node.
    /// </summary>
    /// <param name="element">WPF UI element</param>
    internal override UIElement ApplyProperties(UIElement element)
    {
        var path    = element as Path;
        var node    = base.ApplyProperties(element);
        if (path != null)
        {
            path.Stretch     = Stretch.None;
            var logicalBounds = PolygonGeometrySource.GetLogicalBounds(new Rect(0, 0, Width, Height), Stroke, StrokeThickness);
            path.Data        = PolygonGeometrySource.CreateGeometry(logicalBounds, PointCount, InnerRadius);
        }

        return node;
    }

    /// <summary>
    /// Converts the document node to an WPF UI element.
    /// </summary>
    /// <param name="loader">The document loader</param>
    /// <returns>The created WPF UI element.</returns>
    public override UIElement ConvertToUIElement(IDocumentLoader loader)
    {
        var  result = new Path();
        return ApplyProperties(result);
    }
}

using System.ComponentModel;
using System.Windows;
using System.Windows.Shapes;
using Telranix.SolneVo.DesignSurface.Models;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

/// <summary>
/// Document node representing a rectangle.
/// </summary>
public class RectangleDocumentNode : ShapeDocumentNode
{
    private double _radiusX;
    private double _radiusY;

    private static double DefaultRadiusX;
    private static double DefaultRadiusY;

    /// <summary>
    /// Stores this node's radii as the defaults for every later rectangle node, because the fields
    /// are static. Until this runs, both are 0.0, which matches the DefaultValue attributes.
    /// </summary>
    public override void UpdateDefaultValues()
    {
        DefaultRadiusX = RadiusX;
        DefaultRadiusY = RadiusY;
        base.UpdateDefaultValues();
    }

    protected override void SetDefaults()
    {
        // The radii are set before the base defaults, so the base step runs with the rectangle's
        // radii already in place.
        RadiusX = DefaultRadiusX;
        RadiusY = DefaultRadiusY;
        base.SetDefaults();
    }

    /// <summary>
    /// X radius of the rectangle corner rounding.
    /// </summary>
    [TypeConverter(typeof(LengthConverter))]
    [DefaultValue(0.0)]
    public double RadiusX
    {
        get => _radiusX;
        set => _radiusX = value;
    }

    /// <summary>
    /// Y radius of the rectangle corner rounding.
    /// </summary>
    [TypeConverter(typeof(LengthConverter))]
    [DefaultValue(0.0)]
    public double RadiusY
    {
        get => _radiusY;
        set => _radiusY = value;
    }

    /// <summary>
    /// Applies the document properties on the given WPF node.
    /// </summary>
    /// <param name="element">WPF UI element</param>
    internal override UIElement ApplyProperties(UIElement element)
    {
        // The cast is taken before the base call. The radii are applied only when the element is a
        // Rectangle; any other element gets only the base properties.
        var rectangle = element as Rectangle;
        var node = base.ApplyProperties(element);
        if (rectangle != null)
        {
            rectangle.RadiusX = RadiusX;
            rectangle.RadiusY = RadiusY;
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
        // Each call builds a new Rectangle, so the returned element never shares state with an
        // earlier one.
        var result = new Rectangle();
        return ApplyProperties(result);
    }
}

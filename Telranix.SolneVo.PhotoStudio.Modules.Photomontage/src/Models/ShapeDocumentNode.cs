using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.SolneVo.DesignSurface.Models;
using Newtonsoft.Json;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;

/// <summary>
/// Document node representing shapes.
/// </summary>
public class ShapeDocumentNode : Base2DDocumentNode
{
    protected static Brush DefaultFill;
    protected static Brush DefaultStroke;
    protected static double DefaultStrokeThickness;
    private Brush _fill;
    private Brush _stroke;
    private double _strokeThickness;

    static ShapeDocumentNode()
    {
        DefaultFill            = new SolidColorBrush(Color.FromArgb(255, 255, 221, 0));
        DefaultStroke          = Brushes.Black;
        DefaultStrokeThickness = 1.0;
    }

    public override void UpdateDefaultValues()
    {
        // Fill and Stroke must be non-null here, since CloneCurrentValue is called on them
        // directly. The copies keep later edits to this node out of the shared defaults.
        base.UpdateDefaultValues();
        DefaultFill            = Fill.CloneCurrentValue();
        DefaultStroke          = Stroke.CloneCurrentValue();
        DefaultStrokeThickness = StrokeThickness;
    }
    
    /// <summary>
    /// Default constructor
    /// </summary>
    public ShapeDocumentNode()
    {
    }

    /// <inheritdoc />
    protected override void SetDefaults()
    {
        base.SetDefaults();
        StrokeThickness = DefaultStrokeThickness;
        // Each node gets its own copies of the default brushes.
        Fill            = DefaultFill.CloneCurrentValue();
        Stroke          = DefaultStroke.CloneCurrentValue();
    }

    /// <summary>
    /// Gets the interior fill brush of the shape.
    /// </summary>
    public Brush Fill
    {
        get => _fill;
        set => _fill = value;
    }

    /// <summary>
    /// Gets the border line brush of the shape.
    /// </summary>
    public Brush Stroke
    {
        get => _stroke;
        set => _stroke = value;
    }

    /// <summary>
    /// Gets the current stroke thickness of the brush border used to border and fill the shape.
    /// </summary>
    [DefaultValue(0.0)]
    [TypeConverter(typeof(LengthConverter))]
    public double StrokeThickness
    {
        get => _strokeThickness;
        set => _strokeThickness = value;
    }

    /// <summary>
    /// Applies the document properties on the given WPF node.
    /// </summary>
    /// <param name="element">WPF UI element</param>
    internal override UIElement ApplyProperties(UIElement element)
    {
        var shape = element as Shape;
        var node  = base.ApplyProperties(element);
        if (shape != null)
        {
            // The element gets copies, so changes on the UI side do not reach the model's brushes.
            // Stretch is always Fill, so the geometry scales to the element's size.
            shape.Fill             = Fill.CloneCurrentValue();
            shape.Stroke           = Stroke.CloneCurrentValue();
            shape.StrokeThickness  = StrokeThickness;
            shape.Stretch          = Stretch.Fill;
        }
        return node;
    }

    /// <summary>
    /// Calculates the effective render transform of the node.
    /// </summary>
    public Matrix GetEffectiveRenderTransform()
    {
        // Returns the render transform applied about RenderTransformOrigin instead of (0,0).
        // Example: Width 100, Height 50 and origin (0.5,0.5) give the pivot (50,25). With a scale
        // of 2, point (0,0) maps to (-50,-25).
        var logicalRect = new Rect(0.0, 0.0, this.Width, this.Height);
        var transform   = RenderTransform.Value;
        var rtOrigin    = logicalRect.RelativePoint(RenderTransformOrigin);
        // The prepend and append order is what makes the transform act about the pivot. Swapping
        // them gives a plain offset.
        transform.TranslatePrepend(-rtOrigin.X, -rtOrigin.Y);
        transform.Translate(rtOrigin.X, rtOrigin.Y);
        return transform;
    }
}

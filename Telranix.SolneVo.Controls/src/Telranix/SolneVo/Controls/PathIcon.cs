using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// Display s Path icon.
/// </summary>
public sealed class PathIcon : IconElement
{
    /// <summary>
    /// Shared across all instances and created on first use by the string constructor, so icons
    /// built from other data never allocate it.
    /// </summary>
    private static GeometryConverter? _converter;

    /// <summary>
    /// Identifies the <see cref="Data"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register(
            nameof(Data),
            typeof(Geometry),
            typeof(PathIcon),
            new PropertyMetadata(null, OnDataChanged));

    /// <summary>
    /// Points the default style key at this type so the theme can supply a PathIcon template
    /// instead of the base one.
    /// </summary>
    static PathIcon()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PathIcon),
            new FrameworkPropertyMetadata(typeof(PathIcon)));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PathIcon"/> class.
    /// </summary>
    public PathIcon()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PathIcon"/> class.
    /// </summary>
    /// <param name="abbrevGeo">
    /// Geometry data in abbreviated form, as described here in the Windows documentation:
    /// https://docs.microsoft.com/en-us/windows/win32/direct2d/path-geometry-data-string-syntax.
    /// </param>
    /// <exception cref="ArgumentException">If the abbreviated form is not correct.</exception>
    public PathIcon(string abbrevGeo)
    {
        // Parsing uses the invariant culture, so decimal separators in the path string are always
        // dots whatever the UI culture.
        _converter ??= new GeometryConverter();
        // A malformed string throws here, before Data is set, so no half-built icon is left with
        // stale data.
        Data = (Geometry)_converter.ConvertFromInvariantString(abbrevGeo);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PathIcon"/> class.
    /// </summary>
    /// <param name="data">
    /// The Geometry data displayed as the icon content.
    /// </param>
    public PathIcon(Geometry data)
    {
        Data = data;
    }

    /// <summary>
    /// Gets or sets the path data displayed as the icon content.
    /// </summary>
    public Geometry Data
    {
        get => (Geometry)GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }

    /// <summary>
    /// Static callback required by the property metadata; it forwards to the instance so subclasses
    /// of behaviour stay per object.
    /// </summary>
    private static void OnDataChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        ((PathIcon)sender).OnDataChanged((Geometry)args.OldValue, (Geometry)args.NewValue);
    }

    void OnDataChanged(Geometry oldValue, Geometry newValue)
    {
    }

    /// <summary>
    /// Recreates an SVG representation of the icon for serialization.
    /// </summary>
    /// <param name="size">The maximum size, relative to which the Icon's width and height are recalculated, if needed.</param>
    /// <returns>Returns the serialized representation of the icon.</returns>
    public override string ToSVG(int size)
    {
        // The size argument is not used; the SVG comes from the geometry alone.
        return GeometryToSVG(Data, null);
    }
}

using System.Windows;
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// A DataTemplateSelector for displaying IconSource based on the type of IconSource.
/// </summary>
public class IconSourceTemplateSelector : System.Windows.Controls.DataTemplateSelector
{
    private System.Windows.DataTemplate? _symbolIconSourceTemplate;

    private System.Windows.DataTemplate? _fabricIconSourceTemplate;

    private System.Windows.DataTemplate? _fontIconSourceTemplate;

    private System.Windows.DataTemplate? _pathIconSourceTemplate;

    private System.Windows.DataTemplate? _bitmapIconSourceTemplate;

    private System.Windows.DataTemplate? _svgIconSourceTemplate;

    private System.Windows.DataTemplate? _fluentIconSourceTemplate;

    private System.Windows.DataTemplate? _fluentIconSourceRegularTemplate;

    /// <summary>
    /// Initializes a new instance of the <see cref="IconSourceTemplateSelector"/> class.
    /// </summary>
    public IconSourceTemplateSelector()
    {
    }

    /// <summary>
    /// Gets or sets the DataTemplate used to display a SymbolIconSource.
    /// </summary>
    public System.Windows.DataTemplate? SymbolIcon
    {
        get => this._symbolIconSourceTemplate;
        set => this._symbolIconSourceTemplate = value;
    }

    /// <summary>
    /// Gets or sets the DataTemplate used to display a FabricIconSource.
    /// </summary>
    public System.Windows.DataTemplate? FabricIcon
    {
        get => this._fabricIconSourceTemplate;
        set => this._fabricIconSourceTemplate = value;
    }

    /// <summary>
    /// Gets or sets the DataTemplate used to display a FontIconSource.
    /// </summary>
    public System.Windows.DataTemplate? FontIcon
    {
        get => this._fontIconSourceTemplate;
        set => this._fontIconSourceTemplate = value;
    }

    /// <summary>
    /// Gets or sets the DataTemplate used to display a PathIconSource.
    /// </summary>
    public System.Windows.DataTemplate? PathIcon
    {
        get => this._pathIconSourceTemplate;
        set => this._pathIconSourceTemplate = value;
    }

    /// <summary>
    /// Gets or sets the DataTemplate used to display a BitmapIconSource.
    /// </summary>
    public System.Windows.DataTemplate? BitmapIcon
    {
        get => this._bitmapIconSourceTemplate;
        set => this._bitmapIconSourceTemplate = value;
    }

    /// <summary>
    /// Gets or sets the DataTemplate used to display a SvgIconSource.
    /// </summary>
    public System.Windows.DataTemplate? SvgIcon
    {
        get => this._svgIconSourceTemplate;
        set => this._svgIconSourceTemplate = value;
    }

    /// <summary>
    /// Gets or sets the DataTemplate used to display a FluentIconSource.
    /// </summary>
    public System.Windows.DataTemplate? FluentIcon
    {
        get => this._fluentIconSourceTemplate;
        set => this._fluentIconSourceTemplate = value;
    }

    /// <summary>
    /// Gets or sets the DataTemplate used to display a FluentIconSourceRegular.
    /// </summary>
    public System.Windows.DataTemplate? FluentIconRegular
    {
        get => this._fluentIconSourceRegularTemplate;
        set => this._fluentIconSourceRegularTemplate = value;
    }

    /// <summary>
    /// When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate"/> based on custom logic.
    /// </summary>
    /// <param name="item">The data object for which to select the template.</param>
    /// <param name="container">The data-bound object.</param>
    /// <returns>Returns a <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.</returns>
    public override System.Windows.DataTemplate? SelectTemplate(object? item, System.Windows.DependencyObject container)
    {
        // Each source type is matched with "is", so a subclass of one of these sources gets its
        // base type's template; the first match wins.
        if (item is SymbolIconSource)
        {
            return this.SymbolIcon;
        }
        else if (item is FabricIconSource)
        {
            return this.FabricIcon;
        }
        else if (item is FontIconSource)
        {
            return this.FontIcon;
        }
        else if (item is PathIconSource)
        {
            return this.PathIcon;
        }
        else if (item is BitmapIconSource)
        {
            return this.BitmapIcon;
        }
        else if (item is FluentIconSource)
        {
            return this.FluentIcon;
        }
        else if (item is SvgIconSource)
        {
            return this.SvgIcon;
        }
        else if (item is FluentIconSourceRegular)
        {
            return this.FluentIconRegular;
        }

        // Unknown items, including null, fall back to the base selector, which returns null.
        return base.SelectTemplate(item, container);
    }
}

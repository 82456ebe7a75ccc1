using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// Implements a <see cref="IconSource"/> that produces a <see cref="FabricIcon"/>.
/// </summary>
public class FabricIconSource : IconSource
{
    /// <summary>
    /// Represents the dependency property for setting the <see cref="FabricIconSource.Symbol"/>.
    /// </summary>
    public static readonly DependencyProperty SymbolProperty =
        DependencyProperty.Register(
            nameof(Symbol),
            typeof(FabricSymbol),
            typeof(FabricIconSource),
            new PropertyMetadata(default(FabricSymbol)));

    /// <summary>
    /// Initializes a new instance of the <see cref="FabricIconSource"/> class.
    /// </summary>
    public FabricIconSource()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FabricIconSource"/> class with the specified Symbol.
    /// </summary>
    /// <param name="symbol">The Symbol.</param>
    public FabricIconSource(FabricSymbol symbol)
    {
        // Stored through the dependency property, so bindings and styles can replace it later.
        Symbol = symbol;
    }

    /// <summary>
    /// Gets or sets the symbol that represents the symbol icon.
    /// </summary>
    public FabricSymbol Symbol
    {
        // Defaults to the FabricSymbol zero value when never set.
        get => (FabricSymbol)GetValue(SymbolProperty);
        set => SetValue(SymbolProperty, value);
    }

    /// <summary>
    /// Creates and initializes a new <see cref="FabricIcon"/> for displaying the icon.
    /// </summary>
    /// <returns>An instance of <see cref="FabricIcon"/>.</returns>
    public override IconElement CreateIconElement()
    {
        // Symbol and Foreground are copied at creation; later changes to this source do not update
        // an existing FabricIcon.
        return new FabricIcon { Symbol = Symbol, Foreground = Foreground };
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// Implements a <see cref="IconSource"/> that produces a <see cref="SymbolIcon"/>.
/// </summary>
public class SymbolIconSource : IconSource
{
    /// <summary>
    /// Represents the dependency property for setting the <see cref="SymbolIconSource.Symbol"/>.
    /// </summary>
    public static readonly DependencyProperty SymbolProperty =
        DependencyProperty.Register(
            nameof(Symbol),
            typeof(Symbol),
            typeof(SymbolIconSource),
            new PropertyMetadata(default(Symbol)));

    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolIconSource"/> class.
    /// </summary>
    public SymbolIconSource()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolIconSource"/> class with the specified Symbol.
    /// </summary>
    /// <param name="symbol">The Symbol.</param>
    public SymbolIconSource(Symbol symbol)
    {
        // Setting through the property keeps the value in the dependency property system, so later
        // bindings or styles can override it.
        Symbol = symbol;
    }

    /// <summary>
    /// Gets or sets the symbol that represents the symbol icon.
    /// </summary>
    public Symbol Symbol
    {
        // Defaults to the enum's zero value when never set.
        get => (Symbol)GetValue(SymbolProperty);
        set => SetValue(SymbolProperty, value);
    }

    /// <summary>
    /// Creates and initializes a new <see cref="SymbolIcon"/> for displaying the icon.
    /// </summary>
    /// <returns>An instance of <see cref="SymbolIcon"/>.</returns>
    public override IconElement CreateIconElement()
    {
        // Symbol and Foreground are copied once; later changes to this source do not reach an
        // element already created.
        return new SymbolIcon { Symbol = Symbol, Foreground = Foreground };
    }
}

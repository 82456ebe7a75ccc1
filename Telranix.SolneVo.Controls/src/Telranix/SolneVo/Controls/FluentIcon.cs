/*
 * Declares an icon whose only state is a FluentSymbol in the Symbol dependency property. Symbol
 * defaults to the enum's zero value and has no change callback. The static constructor points
 * DefaultStyleKey at this type, so how Symbol is displayed depends entirely on the style and
 * template keyed on FluentIcon.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
	/// <summary>
	/// Represents a symbol icon from the Fluent symbol library.
	/// Provides XAML element syntax for displaying an icon at run-time.
	/// </summary> 
	public sealed class FluentIcon : IconElement
    {
        public static readonly DependencyProperty SymbolProperty;

        static FluentIcon()
        {
            SymbolProperty = DependencyProperty.Register(
                "Symbol",
                typeof(FluentSymbol),
                typeof(FluentIcon),
                new PropertyMetadata(default(FluentSymbol)));

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof (FluentIcon),
                new FrameworkPropertyMetadata(typeof (FluentIcon)));
        }

        public FluentIcon()
        {
        }

        public FluentIcon(FluentSymbol symbol)
        {
            // Stored as a local value, so it takes precedence over a Symbol setter in the style.
            Symbol = symbol;
        }

        public FluentSymbol Symbol
        {
            get { return (FluentSymbol)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }
    }
}

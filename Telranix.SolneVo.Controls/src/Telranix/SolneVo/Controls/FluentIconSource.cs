/*
 * Holds a FluentSymbol as a dependency property and, on each CreateIconElement call, builds a new
 * FluentIcon carrying that symbol and the Foreground inherited from IconSource.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class FluentIconSource : IconSource
    {
        /// <summary>
        /// Defaults to FluentSymbol.None, which the parameterless constructor leaves in place.
        /// </summary>
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(nameof(Symbol), typeof(FluentSymbol), typeof(FluentIconSource), new PropertyMetadata(FluentSymbol.None));


        public FluentIconSource()
        {

        }

        public FluentIconSource(FluentSymbol symbol)
        {
            Symbol = symbol;
        }

        public FluentSymbol Symbol
        {
            get
            {
                return (FluentSymbol)GetValue(SymbolProperty);
            }
            set
            {
                SetValue(SymbolProperty, value);
            }
        }

        public override IconElement CreateIconElement()
        {
            return new FluentIcon { Symbol = Symbol, Foreground = Foreground };
        }
    }
}

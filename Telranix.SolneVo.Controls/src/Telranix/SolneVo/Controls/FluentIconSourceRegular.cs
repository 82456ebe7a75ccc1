/*
 * Stores a FluentSymbolRegular as a dependency property and builds a new FluentIconRegular from it
 * and the inherited Foreground each time CreateIconElement runs.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class FluentIconSourceRegular : IconSource
    {
        /// <summary>
        /// The default is a concrete symbol rather than an empty value, so a source made with the
        /// parameterless constructor still names a glyph.
        /// </summary>
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(nameof(Symbol), typeof(FluentSymbolRegular), typeof(FluentIconSourceRegular), new PropertyMetadata(FluentSymbolRegular.CheckboxCheckedSync20Regular));

        public FluentIconSourceRegular()
        {

        }

        public FluentIconSourceRegular(FluentSymbolRegular symbol)
        {
            Symbol = symbol;
        }

        public FluentSymbolRegular Symbol
        {
            get
            {
                return (FluentSymbolRegular)GetValue(SymbolProperty);
            }
            set
            {
                SetValue(SymbolProperty, value);
            }
        }

        public override IconElement CreateIconElement()
        {
            return new FluentIconRegular { Symbol = Symbol, Foreground = Foreground };
        }
    }
}

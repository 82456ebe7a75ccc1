/*
 * Shows one glyph of the Segoe MDL2 font, chosen by a Symbol enum value whose numeric value is the
 * character code. Both constructors assign FontFamily from FontIcon's shared static field. Reading
 * that field makes FontIcon's static constructor run first and load the embedded fonts. A change
 * to Symbol goes through a static callback to an instance method with the old and new values.
 * ToSVG draws the same character with that font and converts its first path geometry through the
 * base class's GeometryToSVG.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
	/// <summary>
	/// Represents a symbol icon from the Segoe MDL2 symbol library.
	/// Provides XAML element syntax for displaying an icon at run-time.
	/// </summary> 
	public sealed class SymbolIcon : IconElement
    {
        public static readonly DependencyProperty SymbolProperty;

        static SymbolIcon()
        {
            SymbolProperty = DependencyProperty.Register(
                "Symbol",
                typeof(Symbol),
                typeof(SymbolIcon),
                new PropertyMetadata(default(Symbol), OnSymbolPropertyChanged));
            
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof (SymbolIcon),
                new FrameworkPropertyMetadata(typeof (SymbolIcon)));
        }

        public SymbolIcon()
        {
			this.FontFamily = FontIcon.SegoeMDL2Assets;
        }

        public SymbolIcon(Symbol symbol)
        {
			this.FontFamily = FontIcon.SegoeMDL2Assets;

			Symbol = symbol;
        }

        public Symbol Symbol
        {
            get { return (Symbol)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        private static void OnSymbolPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SymbolIcon)d).OnSymbolChanged(
                (Symbol)e.OldValue,
                (Symbol)e.NewValue);
        }

        private void OnSymbolChanged(Symbol oldValue, Symbol newValue)
        {
        }

		public override string ToSVG(int size)
		{
			// The cast to char treats Symbol's numeric value as a code point; for example, a
			// member with value 0x41 becomes "A". The text is drawn at em size size in the font's
			// first typeface.
			var ft = new FormattedText(
				((char)Symbol).ToString(),
				CultureInfo.InvariantCulture,
				FlowDirection.LeftToRight,
				FontIcon.SegoeMDL2Assets.GetTypefaces().First(),
				size,
				Brushes.Black);
			var geo = ft.BuildGeometry(new Point(0.0, 0.0));
			var pathGeometry = default(PathGeometry);
			// A nested GeometryGroup keeps only the first path of its first inner group. Any other
			// geometry is used directly if it is a PathGeometry, or flattened into one.
			if (geo is GeometryGroup)
				pathGeometry = ((geo as GeometryGroup).Children[0] as GeometryGroup).Children[0] as PathGeometry;
			else
				pathGeometry = geo as PathGeometry ?? geo.GetFlattenedPathGeometry();
			return GeometryToSVG(pathGeometry, null);
		}
	}
}

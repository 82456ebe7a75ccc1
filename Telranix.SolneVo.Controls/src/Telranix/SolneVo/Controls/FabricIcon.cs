/*
 * Shows one glyph of the Fabric MDL2 font, chosen by a FabricSymbol enum value whose numeric value
 * serves as the character code. Both constructors assign FontFamily from FontIcon's shared static
 * field. Reading that field makes FontIcon's static constructor run first, which loads the font. A
 * change to Symbol goes through a static callback to an instance method with the old and new
 * values. ToSVG draws the same character with that font and passes the resulting path geometry to
 * the base class's GeometryToSVG.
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
	/// Represents a symbol icon from the Fabric MDL2 symbol library.
	/// Provides XAML element syntax for displaying an icon at run-time.
	/// </summary> 
	public sealed class FabricIcon : IconElement
    {
        public static readonly DependencyProperty SymbolProperty;

        static FabricIcon()
        {
            SymbolProperty = DependencyProperty.Register(
                "Symbol",
                typeof(FabricSymbol),
                typeof(FabricIcon),
                new PropertyMetadata(default(FabricSymbol), OnSymbolPropertyChanged));
            
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof (FabricIcon),
                new FrameworkPropertyMetadata(typeof (FabricIcon)));
        }

        public FabricIcon()
        {
			this.FontFamily = FontIcon.FabricMDL2Assets;
		}

        public FabricIcon(FabricSymbol symbol)
        {
			this.FontFamily = FontIcon.FabricMDL2Assets;

			Symbol = symbol;
        }

        public FabricSymbol Symbol
        {
            get { return (FabricSymbol)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        private static void OnSymbolPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FabricIcon)d).OnSymbolChanged(
                (FabricSymbol)e.OldValue,
                (FabricSymbol)e.NewValue);
        }

        private void OnSymbolChanged(FabricSymbol oldValue, FabricSymbol newValue)
        {
        }

		public override string ToSVG(int size)
		{
			// Casting Symbol to char uses its numeric value as the code point; for example, a
			// member with value 0x41 gives "A". The font's first typeface is used, and size
			// becomes the em size.
			var ft = new FormattedText(
				((char)Symbol).ToString(),
				CultureInfo.InvariantCulture,
				FlowDirection.LeftToRight,
				FontIcon.FabricMDL2Assets.GetTypefaces().First(),
				size,
				Brushes.Black);
			var geo = ft.BuildGeometry(new Point(0.0, 0.0));
			var pathGeometry = default(PathGeometry);
			// For a GeometryGroup, the code expects the first child to be another group and keeps
			// only that group's first child as the path. Any other geometry is used directly if it
			// is already a PathGeometry, and is flattened into one otherwise.
			if (geo is GeometryGroup)
				pathGeometry = ((geo as GeometryGroup).Children[0] as GeometryGroup).Children[0] as PathGeometry;
			else
				pathGeometry = geo as PathGeometry ?? geo.GetFlattenedPathGeometry();
			return GeometryToSVG(pathGeometry, null);
		}
	}
}

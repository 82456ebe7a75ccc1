/*
 * Shows a text glyph as an icon, and also holds the two embedded icon fonts that SymbolIcon and
 * FabricIcon use. The static constructor registers Glyph, IsTextScaleFactorEnabled (default true)
 * and MirroredWhenRightToLeft (default false). It then builds each FontFamily by parsing a short
 * XAML element that refers to a font resource in this assembly, and stores the result in a public
 * static field. Other icon types read those fields in their constructors and ToSVG methods, so
 * this static constructor runs before they use them. ToSVG lays out the Glyph string in the Segoe
 * font and returns an SVG for its first path.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
	public sealed class FontIcon : IconElement
	{
		/// <summary>
		///     Identifies the <see cref="Glyph" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty GlyphProperty;
		/// <summary>
		///     Identifies the <see cref="IsTextScaleFactorEnabled" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsTextScaleFactorEnabledProperty;
		/// <summary>
		///     Identifies the <see cref="MirroredWhenRightToLeft" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty MirroredWhenRightToLeftProperty;

		static FontIcon()
		{
			GlyphProperty = DependencyProperty.Register(
				"Glyph",
				typeof(string),
				typeof(FontIcon),
				new PropertyMetadata(null, OnGlyphPropertyChanged));

			IsTextScaleFactorEnabledProperty = DependencyProperty.Register(
				"IsTextScaleFactorEnabled",
				typeof(bool),
				typeof(FontIcon),
				new PropertyMetadata(true));

			MirroredWhenRightToLeftProperty = DependencyProperty.Register(
				"MirroredWhenRightToLeft",
				typeof(bool),
				typeof(FontIcon),
				new PropertyMetadata(false));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(FontIcon),
				new FrameworkPropertyMetadata(typeof(FontIcon)));

			// Parsing happens once, during type initialisation. If XamlReader throws here,
			// FontIcon and every type that reads these fields fails for the rest of the process.
			if (SegoeMDL2Assets == null)
			{
				SegoeMDL2Assets =
					XamlReader.Parse(
							"<FontFamily xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">pack://application:,,,/Telranix.SolneVo.Controls;component/Fonts/#Segoe MDL2 Assets</FontFamily>")
						as FontFamily;
			}
			if (FabricMDL2Assets == null)
			{
				FabricMDL2Assets =
					XamlReader.Parse(
							"<FontFamily xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">pack://application:,,,/Telranix.SolneVo.Controls;component/Fonts/#Fabric MDL2 Assets</FontFamily>")
						as FontFamily;
			}
		}

		public FontIcon()
		{
		}

		public FontIcon(string glyph)
		{
			Glyph = glyph;
		}

		/// <summary>
		/// SymbolIcon and this class's ToSVG use SegoeMDL2Assets, and FabricIcon uses
		/// FabricMDL2Assets, both for FontFamily and for drawing.
		/// </summary>
		public static FontFamily SegoeMDL2Assets;
		public static FontFamily FabricMDL2Assets;

		public string Glyph
		{
			get { return (string)GetValue(GlyphProperty); }
			set { SetValue(GlyphProperty, value); }
		}

		private static void OnGlyphPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((FontIcon)d).OnGlyphChanged(
				(string)e.OldValue,
				(string)e.NewValue);
		}

		private void OnGlyphChanged(string oldValue, string newValue)
		{
		}

		public bool IsTextScaleFactorEnabled
		{
			get { return (bool)GetValue(IsTextScaleFactorEnabledProperty); }
			set { SetValue(IsTextScaleFactorEnabledProperty, value); }
		}

		public bool MirroredWhenRightToLeft
		{
			get { return (bool)GetValue(MirroredWhenRightToLeftProperty); }
			set { SetValue(MirroredWhenRightToLeftProperty, value); }
		}

		public override string ToSVG(int size)
		{
			// Glyph must not be null, because FormattedText rejects null text. A multi-character
			// Glyph is laid out as a single line, and with size 16 each character is drawn at an
			// em size of 16 device-independent units.
			var ft = new FormattedText(
				Glyph,
				CultureInfo.InvariantCulture,
				FlowDirection.LeftToRight,
				SegoeMDL2Assets.GetTypefaces().First(),
				size,
				Brushes.Black);
			var geo = ft.BuildGeometry(new Point(0.0, 0.0));
			var pathGeometry = default(PathGeometry);
			// As in the other icon types, only the first path of the nested group is kept; any
			// other geometry is used as a path or flattened into one.
			if (geo is GeometryGroup)
				pathGeometry = ((geo as GeometryGroup).Children[0] as GeometryGroup).Children[0] as PathGeometry;
			else
				pathGeometry = geo as PathGeometry ?? geo.GetFlattenedPathGeometry();
			return GeometryToSVG(pathGeometry, null);
		}
	}
}

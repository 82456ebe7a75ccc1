/*
 * Converts WPF brushes to and from text. Hex colours, XAML brush markup, SVG-style gradient
 * elements and a JSON swatch format each select a parser by the first character. FromString is the
 * central parser, and ToString writes solid brushes as converter colour strings and gradients as
 * SVG-style markup, or XAML on request. Copy chains the two, so a brush survives only as far as
 * that text keeps its properties. Small helpers scale percentages to fractions and back, and read
 * colours in both directions.
 */
using System;
using System.IO;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Media;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telranix.SolneVo.Controls.Helpers
{
	public static class BrushUtil
	{
		/// <summary>
		/// Shared across all calls; ColorFromString and ColorToString go through this converter, as
		/// do the stop colours that ToString writes.
		/// </summary>
		static ColorConverter colorConverter = new ColorConverter();
		static BrushConverter brushConverter = new BrushConverter();

		/// <summary>
		/// Counts a brush as visible when any colour in it has non-zero alpha: the one colour of a
		/// solid brush, or any single gradient stop. Null, other brush types and fully transparent
		/// stops give false.
		/// </summary>
		public static bool IsOpaque(this Brush brush)
		{
			if (brush == null) return false;

			var ba = brush as SolidColorBrush;
			if (ba != null)
			{
				if (ba.Color.A > 0) return true;
			}

			var bv = brush as GradientBrush;
			if (bv != null)
			{
				foreach (var s in bv.GradientStops)
				{
					if (s.Color.A > 0) return true;
				}
			}

			return false;
		}

		/// <summary>
		/// This is the exact negation of IsOpaque, so a null brush counts as transparent.
		/// </summary>
		public static bool IsTransparent(this Brush brush)
		{
			return !brush.IsOpaque();
		}

		/// <summary>
		/// Makes a brush by writing it to text and parsing the result. Brush types that ToString
		/// does not handle throw NotImplementedException.
		/// </summary>
		public static Brush Copy(this Brush brush)
		{
			return BrushUtil.FromString(BrushUtil.ToString(brush));
		}

		/// <summary>
		/// Reads a JSON colour such as {"mode":"RGB","value":{"r":255,"g":0,"b":0}}. FromRgb sets
		/// alpha to 255, and any other mode throws.
		/// </summary>
		public static Color XDColor(string s)
		{
			dynamic o = JObject.Parse(s);
			if (o.mode == "RGB")
			{
				return Color.FromRgb((byte)o.value.r, (byte)o.value.g, (byte)o.value.b);
			}
			else throw new NotImplementedException($"Adobe XD Color mode = {o.mode}");
		}

		public static Brush FromFile(string path)
		{
			string s = System.IO.File.ReadAllText(path);
			return BrushUtil.FromString(s);
		}

		/// <summary>
		/// Checks only the prefixes that FromString dispatches on, so "&lt;foo" passes here even
		/// though FromString returns null for it.
		/// </summary>
		public static bool IsBrush(string s)
		{
			if (s == "none") return true;
			if (s?.Length > 0)
			{
				if (s[0] == '#') return true;
				if (s[0] == '<') return true;
				if (s[0] == '{') return true;
			}
			return false;
		}

		/// <summary>
		/// The second argument s2 is read only for JSON gradient fills, where it holds the document
		/// that the fill refers to.
		/// </summary>
		public static Brush FromString(string s, string s2 = null)
		{
			if (string.IsNullOrEmpty(s))
				return null;
			if (s == "none")
				return null;
			if (s[0] == '#')
				return BrushUtil.brushConverter.ConvertFromInvariantString(s) as Brush;
			if (s[0] == '<') //SVG and XAML
			{
				if (s.StartsWith("<SolidColorBrush") || s.StartsWith("<LinearGradientBrush") || s.StartsWith("<RadialGradientBrush"))
				{
					// XAML is parsed only after IsBrushMarkup has walked the markup and accepted
					// it.
					if (!BrushUtil.IsBrushMarkup(s))
						throw new XamlParseException("Brush markup contains unsupported content.");
					return (Brush)XamlReader.Parse(s);
				}
				else if (s.StartsWith("<linearGradient") || s.StartsWith("<radialGradient"))
				{
					var doc = new XmlDocument();
					// A null resolver makes the XML load resolve no external entities or DTDs.
					doc.XmlResolver = null;
					doc.LoadXml(s);
					GradientBrush br = null;
					if (doc.FirstChild.Name == "linearGradient")
					{
						var lbr = new LinearGradientBrush();
						// The start and end default to (0,0) and (1,0), a left-to-right gradient,
						// when the element leaves out x1, y1, x2 or y2.
						var p1 = new Point(0, 0);
						var p2 = new Point(1, 0);
						foreach (XmlAttribute att in doc.FirstChild.Attributes)
						{
							if (att.Name == "x1") p1.X = BrushUtil.ParseNumber(att.Value);
							else if (att.Name == "y1") p1.Y = BrushUtil.ParseNumber(att.Value);
							else if (att.Name == "x2") p2.X = BrushUtil.ParseNumber(att.Value);
							else if (att.Name == "y2") p2.Y = BrushUtil.ParseNumber(att.Value);
						}
						lbr.StartPoint = p1;
						lbr.EndPoint = p2;
						br = lbr;
					}
					else if (doc.FirstChild.Name == "radialGradient")
						br = new RadialGradientBrush();
					// Every child node is taken as a stop, and only its offset and stop-color
					// attributes are read; for example offset="50%" gives 0.5.
					foreach (XmlNode stopNode in doc.FirstChild.ChildNodes)
					{
						var gstop = new GradientStop();
						foreach (XmlAttribute att in stopNode.Attributes)
						{
							if (att.Name == "offset") gstop.Offset = BrushUtil.ParseNumber(att.Value);
							else if (att.Name == "stop-color") gstop.Color = BrushUtil.ColorFromString(att.Value);
						}
						br.GradientStops.Add(gstop);
					}
					return br;
				}
			}
			else if (s[0] == '{')
			{
				dynamic o = JObject.Parse(s);
				if (o.type == "none") return null;
				if (o.type == "solid")
				{
					return new SolidColorBrush(BrushUtil.XDColor(o.color.ToString()));
				}
				else if (o.type == "gradient") //the "impressive" conversion from here ->https://helpx.adobe.com/xd/help/gradient-swatches.html (No Samples!)
				{
					var gref = (string)o.gradient.@ref;
					// s2 must contain a "gradients" object whose property names are the refs; the
					// loop takes the property whose name equals this fill's ref. With no match the
					// method falls through and returns null.
					dynamic ograds = JObject.Parse(s2);
					foreach (dynamic ograd in ograds.gradients)
					{
						if (((JProperty)ograd).Name == gref)
						{
							dynamic ogr = JObject.Parse(((JProperty)ograd).Value.ToString());

							var gstops = new GradientStopCollection();
							foreach (dynamic stop in ogr.stops)
							{
								var x = new GradientStop();
								x.Offset = stop.offset;
								x.Color = BrushUtil.XDColor(stop.color.ToString());
								gstops.Add(x);
							}

							// Any gradient type other than "linear" becomes a radial brush that
							// keeps only its stops.
							if (ogr.type == "linear")
							{
								var br = new LinearGradientBrush(gstops);
								double x1 = o.gradient.x1, y1 = o.gradient.y1, x2 = o.gradient.x2, y2 = o.gradient.y2;
								br.StartPoint = new Point(x1, y1);
								br.EndPoint = new Point(x2, y2);
								return br;
							}
							else // radial
							{
								return new RadialGradientBrush(gstops);
							}
						}
					}
				}
			}
			return null;
		}

		private static bool IsBrushMarkup(string s)
		{
			// Walks the XAML node stream. It returns false on the first object whose type is not
			// Freezable, and on any directive member other than Items and Initialization.
			using (var reader = new System.Xaml.XamlXmlReader(new StringReader(s), System.Windows.Markup.XamlReader.GetWpfSchemaContext()))
			{
				while (reader.Read())
				{
					if (reader.NodeType == System.Xaml.XamlNodeType.StartObject)
					{
						var t = reader.Type?.UnderlyingType;
						if (t == null || !typeof(Freezable).IsAssignableFrom(t)) return false;
					}
					else if (reader.NodeType == System.Xaml.XamlNodeType.StartMember && reader.Member.IsDirective
						&& reader.Member != System.Xaml.XamlLanguage.Items && reader.Member != System.Xaml.XamlLanguage.Initialization)
					{
						return false;
					}
				}
			}
			return true;
		}

		private static string ColorToString(Color a)
		{
			return BrushUtil.colorConverter.ConvertToInvariantString(a);
		}

		private static Color ColorFromString(string a)
		{
			return (Color)BrushUtil.colorConverter.ConvertFromInvariantString(a);
		}

		private static string ToPercent(double a)
		{
			// Turns a fraction into text, so 0.25 becomes "25%"; ParseNumber reverses this.
			return (a * 100f).ToString(System.Globalization.CultureInfo.InvariantCulture) + "%";
		}

		private static double ParseNumber(string a)
		{
			// The percent sign marks a value to scale, so "50%" parses as 0.5 while "0.5" stays
			// 0.5.
			bool isPercent = a.Contains('%');
			a = a.Trim(' ', '%');
			var d = double.Parse(a, System.Globalization.CultureInfo.InvariantCulture);
			if (isPercent)
				d *= 0.01;
			return d;
		}

		public static string ToString(Brush brush, bool xaml = false)
		{
			if (brush == null) return null;
			if (brush is SolidColorBrush)
			{
				return BrushUtil.brushConverter.ConvertToInvariantString(brush);
			}
			else if (brush is GradientBrush)
			{
				if (xaml)
				{
					// The XAML path is taken for gradients only; solid brushes always come back as
					// converter strings.
					return System.Windows.Markup.XamlWriter.Save(brush);
				}
				var sb = new System.Text.StringBuilder();
				GradientBrush gb = (GradientBrush)brush;
				if (brush is LinearGradientBrush)
				{
					var lgb = (LinearGradientBrush)brush;
					sb.AppendLine($"<linearGradient x1='{BrushUtil.ToPercent(lgb.StartPoint.X)}' y1='{BrushUtil.ToPercent(lgb.StartPoint.Y)}' x2='{BrushUtil.ToPercent(lgb.EndPoint.X)}' y2='{BrushUtil.ToPercent(lgb.EndPoint.Y)}'>");
				}
				else if (brush is RadialGradientBrush)
				{
					sb.AppendLine("<radialGradient>");
				}
				foreach (var gs in gb.GradientStops)
				{
					sb.AppendLine($"<stop offset='{BrushUtil.ToPercent(gs.Offset)}' stop-color='{BrushUtil.ColorToString(gs.Color)}'/>");
				}
				if (brush is LinearGradientBrush)
				{
					sb.AppendLine("</linearGradient>");
				}
				else if (brush is RadialGradientBrush)
				{
					sb.AppendLine("</radialGradient>");
				}
				// Single quotes keep the interpolated strings readable, and they become double
				// quotes at the end, so x1='0%' is output as x1="0%".
				return sb.ToString().Replace('\'', '"');
			}
			else throw new NotImplementedException();
		}
	}
}

/*
 * Turns XAML or code values into icon elements for display. ConvertFrom tests the value in a fixed
 * order and returns the first icon that matches. A string, trimmed at the edges if needed, is
 * tried as an SVG path, a single glyph, path markup and then a name in four symbol enums. After
 * that it is tried as an image through a lazily created ImageSourceConverter, and otherwise ends
 * as a FontIcon showing the text. Non-string values map by runtime type; anything left over goes
 * to the image converter and then to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// Converts an <see cref="IconElement"/> from and to other types.
/// Converting to <see cref="IconElement"/> is interpreted depending on the <see cref="Type"/> of
/// the <i>value</i> parameter:
/// <list type="table">
/// <listheader><term>Type</term><description>Meaning</description></listheader>
/// <item>
/// <term><see cref="System.String"/></term>
/// <description>Either a <c>Glyph</c>, or the local or online URI of an SVG file. 
/// Note that an <see cref="IconElement"/> does not have a valid IconSource property that would accept 
/// a valid absolute "Pack Uri" to access an embedded resource in the local application assembly.</description>
/// </item>
/// <item>
/// <term><see cref="System.Uri"/></term>
/// <description>Either the local or online URI of an SVG file.</description>
/// </item>
/// <item>
/// <term><see cref="System.Windows.Media.ImageSource"/></term>
/// <description>A <see cref="System.Windows.Media.ImageSource"/>, that is displayed by an <see cref="BitmapIcon"/>.</description>
/// </item>
/// </list>
/// </summary>
public sealed class IconElementConverter : TypeConverter
{
    /// <summary>
    /// Stays null until a conversion reaches an image fallback; it is then created once and reused
    /// by later calls on this converter instance.
    /// </summary>
    ImageSourceConverter? _sourceConverter;

    void EnsureImageSourceConverter()
    {
        _sourceConverter ??= new ImageSourceConverter();
    }

    /// <inheritdoc/>
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
    {
        // byte[] and char have no branch of their own in ConvertFrom and can only be handled by
        // the image-converter fallback.
        if (sourceType == typeof(ImageSource) ||
            sourceType == typeof(Geometry) ||
            sourceType == typeof(Symbol) ||
            sourceType == typeof(FabricSymbol) ||
            sourceType == typeof(FluentSymbol) ||
            sourceType == typeof(FluentSymbolRegular) ||
            sourceType == typeof(Uri) ||
            sourceType == typeof(byte[]) ||
            sourceType == typeof(string) ||
            sourceType == typeof(char))
        {
            return true;
        }
        return base.CanConvertFrom(context, sourceType);
    }

    /// <inheritdoc/>
    public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
    {
        // Converting an icon element to another type is left entirely to the base TypeConverter.
        return base.CanConvertTo(context, destinationType);
    }

    /// <inheritdoc/>
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // A null value is rejected with the standard conversion exception; only empty or blank
        // strings produce null.
        if (value == null)
        {
            throw GetConvertFromException(value);
        }

        string? vStr = value as string;
        if (vStr != null)
        {
            if (string.IsNullOrEmpty(vStr))
            {
                return null;
            }

            // Trims only when the first or last character is whitespace: "  " trims to length 0
            // and gives null, while " a " becomes "a" and then a single-glyph FontIcon.
            if (char.IsWhiteSpace(vStr, 0) || char.IsWhiteSpace(vStr, vStr.Length - 1))
            {
                vStr = vStr.Trim();
                if (vStr.Length == 0)
                {
                    return null;
                }
            }

            // The suffix test ignores case, so "icons/Home.SVG" also becomes an SvgIcon; the text
            // is kept as a relative-or-absolute Uri without being resolved here.
            if (vStr.EndsWith(".svg", StringComparison.InvariantCultureIgnoreCase) ||
                vStr.EndsWith(".svg!", StringComparison.InvariantCultureIgnoreCase))
            {
                return new SvgIcon { UriSource = new Uri(vStr, UriKind.RelativeOrAbsolute) };
            }
            else if (vStr.Length == 1)
            {
                // Any one-character string is a glyph, and this check comes before path markup, so
                // "M" alone becomes a FontIcon.
                return new FontIcon(vStr);
            }
            else if (vStr[0] is 'F' or 'M' or 'm')
            {
                // Probably a path mini-language string.
                if (char.IsDigit(vStr[1]) || char.IsWhiteSpace(vStr[1]))
                {
                    // Parsing is tried only when the second character is a digit or whitespace:
                    // "M0,0 L10,10" becomes a PathIcon, while a name like "Mail" skips parsing and
                    // reaches the enum lookups.
                    try
                    {
                        var g = Geometry.Parse(vStr);
                        if (g != null)
                        {
                            return new PathIcon { Data = g };
                        }
                    }
                    catch (FormatException)
                    {
                        // A failed parse is only logged; the string then falls through to the enum
                        // lookups.
                        Debug.WriteLine("Invalid glyph FormatException");
                    }
                }
            }

            // The first successful lookup wins: FluentSymbolRegular (only for names ending in
            // "Regular"), then FluentSymbol, Symbol and FabricSymbol. Enum.TryParse also accepts
            // numeric text, so "12" already succeeds as a FluentSymbol.
            if (vStr.EndsWith("Regular") && Enum.TryParse<FluentSymbolRegular>(vStr, out var success))
            {
                return new FluentIconRegular(success);
            }
            else if (Enum.TryParse<FluentSymbol>(vStr, out var successFluent))
            {
                return new FluentIcon(successFluent);
            }
            else if (Enum.TryParse<Symbol>(vStr, out var successSym))
            {
                return new SymbolIcon(successSym);
            }
            else if (Enum.TryParse<FabricSymbol>(vStr, out var successFed))
            {
                return new FabricIcon(successFed);
            }
            else
            {
                try
                {
                    EnsureImageSourceConverter();
                    // The image attempt needs a context. Without one, or when the converter throws
                    // or returns a non-image, the trimmed text is used as a FontIcon glyph string.
                    if (context != null)
                    {
                        // The original untrimmed value is passed here, not vStr.
                        if (_sourceConverter!.ConvertFrom(context, culture, value) is ImageSource imageSource)
                        {
                            return new BitmapIcon { Source = imageSource };
                        }
                    }
                }
                catch { }
                return new FontIcon(vStr);
            }
        }

        // Non-string values are matched by runtime type. A Uri that does not end in .svg or .svg!
        // falls through to the image converter, as do byte[] and any other type.
        if (value is Symbol vSym)
        {
            return new SymbolIcon(vSym);
        }
        if (value is FluentSymbol vFluent)
        {
            return new FluentIcon(vFluent);
        }
        if (value is FabricSymbol vFed)
        {
            return new FabricIcon(vFed);
        }
        if (value is FluentSymbolRegular vFluentR)
        {
            return new FluentIconRegular(vFluentR);
        }
        if (value is Geometry vGeom)
        {
            return new PathIcon { Data = vGeom };
        }
        if (value is ImageSource vSource)
        {
            return new BitmapIcon { Source = vSource };
        }
        if (value is Uri vUri)
        {
            if (vUri.OriginalString.EndsWith(".svg", StringComparison.InvariantCultureIgnoreCase) ||
                vUri.OriginalString.EndsWith(".svg!", StringComparison.InvariantCultureIgnoreCase))
            {
                return new SvgIcon { UriSource = vUri };
            }
        }
        // Any exception from the image converter is swallowed so that the base conversion decides
        // the outcome.
        try
        {
            EnsureImageSourceConverter();
            if (context != null)
            {
                if (_sourceConverter!.ConvertFrom(context, culture, value) is ImageSource imageSource)
                {
                    return new BitmapIcon { Source = imageSource };
                }
            }
        }
        catch { }

        // Reached only when nothing above produced an icon; TypeConverter's base implementation
        // raises NotSupportedException for values it cannot handle.
        return base.ConvertFrom(context, culture, value);
    }

    /// <inheritdoc/>
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        return base.ConvertTo(context, culture, value, destinationType);
    }
}

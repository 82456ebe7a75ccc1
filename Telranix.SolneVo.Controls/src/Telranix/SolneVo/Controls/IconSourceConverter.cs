/*
 * Turns XAML or code values into IconSource objects, from which icon elements are later created
 * through CreateIconElement. IconSource's TypeConverter attribute routes attribute text for
 * IconSource properties here. ConvertFrom checks the value in a fixed order and returns the first
 * match. A string, edge-trimmed, is tried as an SVG path, a single glyph, path markup and then a
 * name in four symbol enums. It is then tried as an image through a lazily created
 * ImageSourceConverter, and otherwise ends as a FontIconSource holding the text. Non-string values
 * map by type, or else go to the image converter and then the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// Converts an <see cref="IconSource"/> from and to other types.
/// Converting to <see cref="IconSource"/> is interpreted depending on the <see cref="Type"/> of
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
public sealed class IconSourceConverter : TypeConverter
{
    /// <summary>
    /// Built on first use by EnsureImageSourceConverter and reused for the life of this converter
    /// instance.
    /// </summary>
    ImageSourceConverter? _sourceConverter;

    void EnsureImageSourceConverter()
    {
        _sourceConverter ??= new ImageSourceConverter();
    }

    /// <inheritdoc/>
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
    {
        // byte[] and char have no branch of their own and are handled, if at all, by the
        // image-converter fallback.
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
        // Conversion out of an icon source is left to the base TypeConverter.
        return base.CanConvertTo(context, destinationType);
    }

    /// <inheritdoc/>
    public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
    {
        // Null is rejected with the standard conversion exception; empty or all-whitespace strings
        // instead return null, meaning no icon source.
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

            // Trims only when the first or last character is whitespace, so " Home " becomes
            // "Home" before the checks below.
            if (char.IsWhiteSpace(vStr, 0) || char.IsWhiteSpace(vStr, vStr.Length - 1))
            {
                vStr = vStr.Trim();
                if (vStr.Length == 0)
                {
                    return null;
                }
            }

            // The suffix test is case-insensitive, so "a.SVG" and "a.svg!" both give an
            // SvgIconSource with a relative-or-absolute Uri.
            if (vStr.EndsWith(".svg", StringComparison.InvariantCultureIgnoreCase) ||
                vStr.EndsWith(".svg!", StringComparison.InvariantCultureIgnoreCase))
            {
                return new SvgIconSource { UriSource = new Uri(vStr, UriKind.RelativeOrAbsolute) };
            }
            else if (vStr.Length == 1)
            {
                // A one-character string is always a glyph, and this check comes before path
                // markup.
                return new FontIconSource(vStr);
            }
            else if (vStr[0] is 'F' or 'M' or 'm')
            {
                // Probably a path mini-language string.
                try
                {
                    // Every string of two or more characters that starts with F, M or m is handed
                    // to Geometry.Parse, so a name such as "Mail" reaches the enum lookups only if
                    // this parse fails or returns null.
                    var g = Geometry.Parse(vStr);
                    if (g != null)
                    {
                        return new PathIconSource { Data = g };
                    }
                }
                catch (FormatException)
                {
                    // Only FormatException is caught and logged; the string then falls through to
                    // the enum lookups.
                    Debug.WriteLine("Invalid glyph FormatException");
                }
            }

            // The first successful lookup wins: FluentSymbolRegular (only for names ending in
            // "Regular"), then FluentSymbol, Symbol and FabricSymbol. Numeric text such as "12"
            // already parses as a FluentSymbol.
            if (vStr.EndsWith("Regular") && Enum.TryParse<FluentSymbolRegular>(vStr, out var success))
            {
                return new FluentIconSourceRegular(success);
            }
            else if (Enum.TryParse<FluentSymbol>(vStr, out var successFluent))
            {
                return new FluentIconSource(successFluent);
            }
            else if (Enum.TryParse<Symbol>(vStr, out var successSym))
            {
                return new SymbolIconSource(successSym);
            }
            else if (Enum.TryParse<FabricSymbol>(vStr, out var successFed))
            {
                return new FabricIconSource(successFed);
            }
            else
            {
                try
                {
                    EnsureImageSourceConverter();
                    // An image is tried only when a context is present, and the converter receives
                    // the untrimmed original value.
                    if (context != null && _sourceConverter!.ConvertFrom(context, culture, value) is ImageSource imageSource)
                    {
                        return new BitmapIconSource { Source = imageSource };
                    }
                }
                catch
                {
                    // When image conversion throws for text starting with "/", such as
                    // "/Assets/logo.png", a Symbol.Photo2 placeholder is returned instead of a
                    // glyph string.
                    if (vStr.StartsWith("/"))
                    {
                        return new SymbolIconSource(Symbol.Photo2);
                    }
                }
                // Reached when there is no context, when the converter returns a non-image, or
                // when it throws on text not starting with "/": the text itself becomes the glyph.
                return new FontIconSource(vStr);
            }
        }

        // Non-string values are matched by runtime type; a Uri that does not end in .svg or .svg!
        // falls through to the image converter.
        if (value is Symbol vSym)
        {
            return new SymbolIconSource(vSym);
        }
        if (value is FluentSymbol vFluent)
        {
            return new FluentIconSource(vFluent);
        }
        if (value is FabricSymbol vFed)
        {
            return new FabricIconSource(vFed);
        }
        if (value is FluentSymbolRegular vFluentR)
        {
            return new FluentIconSourceRegular(vFluentR);
        }
        if (value is Geometry vGeom)
        {
            return new PathIconSource { Data = vGeom };
        }
        if (value is ImageSource vSource)
        {
            return new BitmapIconSource { Source = vSource };
        }
        if (value is Uri vUri)
        {
            if (vUri.OriginalString.EndsWith(".svg", StringComparison.InvariantCultureIgnoreCase) ||
                vUri.OriginalString.EndsWith(".svg!", StringComparison.InvariantCultureIgnoreCase))
            {
                return new SvgIconSource { UriSource = vUri };
            }
        }
        // Exceptions here are swallowed so that the base converter decides the outcome.
        try
        {
            EnsureImageSourceConverter();
            if (context != null && _sourceConverter!.ConvertFrom(context, culture, value) is ImageSource imageSource)
            {
                return new BitmapIconSource { Source = imageSource };
            }
        }
        catch { }

        // TypeConverter's base ConvertFrom raises NotSupportedException for values it cannot
        // handle, such as a non-SVG Uri converted with a null context.
        return base.ConvertFrom(context, culture, value);
    }

    /// <inheritdoc/>
    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
    {
        return base.ConvertTo(context, culture, value, destinationType);
    }
}

/*
 * Parses text to a nullable double and formats a double as text, and its TypeConverter attribute
 * names INumberFormatterConverter.
 */
namespace Telranix.SolneVo.Controls
{
    [System.ComponentModel.TypeConverter(typeof(INumberFormatterConverter))]
    public interface INumberFormatter
    {
        double? ParseDouble(string text);
        string FormatDouble(double d);
    }
}

/*
 * Holds four settable options: the fraction and integer digit counts, and flags for always showing
 * the decimal point and the sign.
 */
namespace Telranix.SolneVo.Controls
{
    public interface INumberFormatterOptions
    {
        int FractionDigits { get; set; }
        int IntegerDigits { get; set; }
        bool IsDecimalPointAlwaysDisplayed { get; set; }
        bool IsSignAlwaysDisplayed { get; set; }
    }
}

/*
 * Extends INumberFormatter with a second formatting call that also takes a count of digits.
 */
namespace Telranix.SolneVo.Controls
{
    public interface INumberFormatterForNumberBox : INumberFormatter
    {
        string FormatDoubleForNumberBox(double d, int digits);
    }
}

/*
 * Three token kinds, Numeric, Operator and Parenthesis, numbered 0 to 2 by default.
 */
namespace Telranix.SolneVo.Controls
{
    public enum MathTokenType
    {
        Numeric,
        Operator,
        Parenthesis
    }
}

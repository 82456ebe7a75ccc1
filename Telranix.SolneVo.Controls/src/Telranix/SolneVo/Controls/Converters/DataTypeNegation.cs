/*
 * Normal, value 0, is the default; Inverse, value 1, is the only other value.
 */
namespace Telranix.SolneVo.Controls.Converters;

public enum DataTypeNegation
{
    Normal,
    Inverse
}

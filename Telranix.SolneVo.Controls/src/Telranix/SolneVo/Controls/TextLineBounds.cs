/*
 * Four line-bound options, from Full at value 0 to Tight at value 3.
 */
namespace Telranix.SolneVo.Controls;

public enum TextLineBounds {
    Full,
    TrimToCapHeight,
    TrimToBaseline,
    Tight
}

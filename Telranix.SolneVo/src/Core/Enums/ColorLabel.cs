/*
 * Colour labels for tagging items; None is 0 and so the default, and Unknown closes the list.
 */
namespace Telranix.SolneVo.Core.Enums
{
    public enum ColorLabel
    {
        None,
        Red,
        Yellow,
        Green,
        Blue,
        Purple,
        Unknown
    }
}

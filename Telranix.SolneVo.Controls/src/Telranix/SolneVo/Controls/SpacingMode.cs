/*
 * Four spacing modes, from None at 0 to StartAndEndOnly at 3.
 */
namespace Telranix.SolneVo.Controls
{
    public enum SpacingMode
    {
        None = 0,
        Uniform =1,
        BetweenItemsOnly =2,
        StartAndEndOnly =3
    }
}

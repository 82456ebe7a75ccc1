/*
 * Scroll mode: Disabled is 0, Enabled is 1 and Auto is 2.
 */
namespace Telranix.SolneVo.Controls
{
    public enum ScrollMode
    {
        Disabled = 0,
        Enabled = 1,
        Auto = 2
    }
}

/*
 * Four input validation kinds with explicit values 0 to 3, where Auto is 0.
 */
namespace Telranix.SolneVo.Controls
{
    public enum InputValidationKind
    {
        Auto = 0,

        Compact = 1,

        Inline = 2,

        Hidden = 3,
    }
}

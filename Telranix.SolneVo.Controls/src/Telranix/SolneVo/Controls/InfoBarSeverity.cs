/*
 * Four severities, from Informational to Error, with explicit values 0 through 3.
 */
namespace Telranix.SolneVo.Controls
{
    public enum InfoBarSeverity
    {
        Informational = 0,

        Success = 1,

        Warning = 2,

        Error = 3
    }
}

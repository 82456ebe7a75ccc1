/*
 * Contract for a command bar element that exposes a settable IsCompact flag.
 */
namespace Telranix.SolneVo.Controls
{
    public interface ICommandBarElement
    {
        bool IsCompact { get; set; }
    }
}

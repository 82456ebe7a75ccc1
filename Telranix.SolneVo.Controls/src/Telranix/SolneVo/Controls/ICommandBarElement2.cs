/*
 * Adds a settable overflow order number and a read-only IsInOverflow flag, without inheriting
 * ICommandBarElement.
 */
namespace Telranix.SolneVo.Controls
{
    public interface ICommandBarElement2
    {
        int DynamicOverflowOrder { get; set; }
        bool IsInOverflow { get; }
    }
}

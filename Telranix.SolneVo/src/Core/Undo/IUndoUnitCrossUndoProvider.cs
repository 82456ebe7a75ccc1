/*
 * Cross-undo settings: the originator document, its container id and type, and a no-dirty-state
 * switch.
 */
namespace Telranix.SolneVo.Core.Undo
{
    public interface IUndoUnitCrossUndoProvider
    {
        bool NoDirtyState { get; set; }
        string DocumentOriginator { get; set; }
        int DocumentOriginatorContainerId { get; set; }
        OriginatorContainerType OriginatorContainerType { get; set; }
    }
}

/*
 * Kinds of change an undo stack reports: node added, node removed, or stack cleared.
 */
namespace Telranix.SolneVo.Core.Undo
{
    public enum UndoStackChangeType
    {
        NodeAdded,
        NodeRemoved,
        StackCleared
    }
}

/*
 * One reversible step: Undo and Redo with their capability flags, plus Merge, which reports an
 * UndoUnitMergeResult and returns the merged unit through its out parameter.
 */
using System;
namespace Telranix.SolneVo.Core.Undo
{
    public interface IUndoUnit : IDisposable
    {
        UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit);
        void Redo();
        void Undo();
        bool AllowsDeepMerge { get; }
        bool CanRedo { get; }
        bool CanUndo { get; }
        bool IsHidden { get; }
        int MergeKey { get; }
    }
}

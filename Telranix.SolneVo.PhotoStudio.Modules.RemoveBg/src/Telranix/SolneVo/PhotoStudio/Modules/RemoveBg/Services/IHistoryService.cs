/*
 * Generic undo and redo contract over reference-type history items, with CanUndo and CanRedo flags
 * to check before calling Undo or Redo.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public interface IHistoryService<THistoryItem>
    where THistoryItem : class
{
    bool CanUndo { get; }
    bool CanRedo { get; }
    THistoryItem Undo();
    THistoryItem Redo();
    void AddUndoItem(THistoryItem item);
    void AddRedoItem(THistoryItem item);
    void Reset();
    void ResetRedo();
}

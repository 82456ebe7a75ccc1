/*
 * Keeps undo and redo items in two LIFO stacks. Undo and Redo pop the newest item, or return null
 * when the stack is empty, but they never move it to the other stack. The caller must push the
 * item back itself, with AddRedoItem after an undo or AddUndoItem after a redo, and usually calls
 * ResetRedo when a new action is recorded.
 */
using System.Collections.Generic;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services.Implementation
{
    public class HistoryService<THistoryItem> : IHistoryService<THistoryItem> where THistoryItem : class
    {
        private readonly Stack<THistoryItem> _undoHistory;
        private readonly Stack<THistoryItem> _redoHistory;

        public bool CanUndo => _undoHistory.Count > 0;
        
        public bool CanRedo => _redoHistory.Count > 0;

        public HistoryService()
        {
            _undoHistory = new Stack<THistoryItem>();
            _redoHistory = new Stack<THistoryItem>();
        }

        public THistoryItem Undo() => CanUndo ? _undoHistory.Pop() : null;

        public THistoryItem Redo() => CanRedo ? _redoHistory.Pop() : null;

        public void AddUndoItem(THistoryItem item) => _undoHistory.Push(item);

        public void AddRedoItem(THistoryItem item) => _redoHistory.Push(item);

        public void Reset()
        {
            _undoHistory.Clear();
            ResetRedo();
        }

        public void ResetRedo() => _redoHistory.Clear();
    }
}

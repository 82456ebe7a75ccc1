using System.Windows;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.UndoUnits;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Selection
{
    /// <summary>
    ///     Base of the selection tools: draws into the selection of the active erase view model with
    ///     the current combine mode, and records each press that changed the selection as one undo
    ///     step.
    /// </summary>
    public abstract class SelectionToolBehavior : EraseToolBehavior
    {
        #region Fields

        /// <summary>
        /// Set by subclasses when a drawing operation of the current press changed the selection.
        /// </summary>
        protected bool _hasChangedAfterDown;

        private SelectionCombineMode _combineMode = SelectionCombineMode.Replace;

        /// <summary>
        /// Selection saved at button down, restored by the undo unit.
        /// </summary>
        private string _selectionBeforeDown;

        #endregion

        #region Constructors

        protected SelectionToolBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Name of the tool.
        /// </summary>
        public abstract string ToolName { get; }

        /// <summary>
        ///     The selection of the active view model; null without an erase view.
        /// </summary>
        public SelectionModel Selection => ActiveViewModel?.Selection;

        public bool HasSelection => Selection != null && !Selection.IsEmpty;

        public SelectionCombineMode CombineMode
        {
            get { return _combineMode; }
            set { SetAndRaisePropertyChanged(ref _combineMode, value, "CombineMode"); }
        }

        #endregion

        #region Events Handler

        protected override bool OnButtonDown(Point position)
        {
            _hasChangedAfterDown = false;
            _selectionBeforeDown = Selection?.Save();
            return true;
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            CommitSelectionChange();
            return true;
        }

        protected override bool OnClickEnd(Point position, int clickCount)
        {
            CommitSelectionChange();
            return true;
        }

        /// <summary>
        /// A press that left the selection as it was adds no undo step.
        /// </summary>
        private void CommitSelectionChange()
        {
            if (_hasChangedAfterDown && _selectionBeforeDown != null)
            {
                EnsureEditTransaction(ToolName);
                EditTransaction?.AddUndoUnit(new SelectionChangeUndoUnit(ActiveViewModel, _selectionBeforeDown, false));
                CommitEditTransaction();
            }
            _hasChangedAfterDown = false;
            _selectionBeforeDown = null;
        }

        #endregion
    }
}

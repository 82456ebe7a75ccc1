/*
 * Undo command for a scene view model: it can run only when SceneCommand's check passes and the
 * document reports CanUndo, and it hands its parameter to ViewModel.Undo.
 */
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.ViewModels;
using System;

namespace Telranix.SolneVo.DesignSurface.Models
{
    /// <summary>
    /// Handles the undo command.
    /// </summary>
    public class UndoCommand : SceneCommand
    {
        #region Construction

        public UndoCommand(SceneViewModel vm) : base(vm) { }

        #endregion

        /// <summary>
        /// Called when we're supposed to be able execute or not
        /// </summary>
        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            // Both conditions are needed: no undo or redo already running, and something on the
            // undo side to revert.
            return base.CanExecute(parameter) && ViewModel.Document.CanUndo;
        }

        public override void Execute(object parameter)
        {
            // The "as" cast turns a parameter that is not an IUndoUnitContainer into null rather
            // than throwing.
            ViewModel.Undo(parameter as IUndoUnitContainer);
        }
    }
}

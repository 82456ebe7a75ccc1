using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.ViewModels;
using System;

namespace Telranix.SolneVo.DesignSurface.Models
{
    /// <summary>
    /// Represents the command used to redo changes.
    /// </summary>
    public class RedoCommand : SceneCommand
    {
        #region Construction

        public RedoCommand(SceneViewModel vm) : base(vm) { }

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
            // Redo is offered only when no undo or redo is already running and the document has
            // something to redo.
            return base.CanExecute(parameter) && ViewModel.Document.CanRedo;
        }

        public override void Execute(object parameter)
        {
            // A parameter that is not an IUndoUnitContainer reaches Redo as null.
            ViewModel.Redo(parameter as IUndoUnitContainer);
        }
    }
}

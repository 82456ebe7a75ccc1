/*
 * Shared base for the distribute commands. It enables them only when at least three elements are
 * selected, because with two both would be fixed endpoints and nothing would move. It runs one
 * subclass pass inside a single edit transaction named by UndoDescription.
 */
using System;
using System.Collections.Generic;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public abstract class DistributeCommand : PhotomontageCommand
    {
        public DistributeCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        /// <summary>
        /// Turns a selection change into a CanExecuteChanged notification, so the three-element
        /// rule is checked again.
        /// </summary>
        public void OnSelectionChanged(object sender, EventArgs e)
        {
            base.OnCanExecuteChanged();
        }

        #region ICommand Members

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }
            return ViewModel.ElementSelectionSet.Count >= 3;
        }

        public sealed override void Execute(object parameter)
        {
            using (var transaction = ViewModel.Document.CreateEditTransaction(UndoDescription))
            {
                // The selection is copied because subclasses sort this list in place.
                var selectedChildren = new List<SceneElement>(ViewModel.ElementSelectionSet.Selection);
                DistributeElements(transaction, selectedChildren);
                transaction.Commit(true);
            }

            ViewModel.RefreshSelection();
        }

        protected abstract void DistributeElements(ISceneEditTransaction transaction, List<SceneElement> selectedChildren);

        protected abstract string UndoDescription { get; }

        #endregion
    }
}

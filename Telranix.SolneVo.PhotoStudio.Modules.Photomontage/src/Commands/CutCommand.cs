/*
 * Cuts the selection as one undoable edit. The elements' nodes go to the paste buffer, and then
 * each element's removal is recorded as an undo unit in a transaction labelled with the Cut
 * string. Availability is re-queried on each selection change.
 */
using System;
using System.Collections.Generic;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class CutCommand : PhotomontageCommand
    {
        public CutCommand(PhotomontageViewModel vm)
            : base(vm)
        {
            vm.SelectionChanged += VmOnSelectionChanged;
        }

        void VmOnSelectionChanged(object arg1, EventArgs arg2)
        {
            base.OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            ViewModel.SelectionChanged -= VmOnSelectionChanged;
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;
            // Needs both the view model's permission to delete the selection and a non-empty
            // selection.
            return ViewModel.CanDeleteSelection && CopyCommand.CanCopySelection(ViewModel);
        }

        public override void Execute(object parameter)
        {
            using (var sceneEditTransaction = ViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Cut))
            {
                // The selection is snapshotted before Clear(true) empties it, so the cut still
                // sees the selected elements.
                var elements = new List<SceneElement>(ViewModel.ElementSelectionSet.Selection);
                ViewModel.ElementSelectionSet.Clear(true);
                CutElements(sceneEditTransaction, ViewModel, elements);
            }
        }

        /// <summary>
        /// Copying happens before any undo unit is added, so the paste buffer is filled even if the
        /// removal is later cancelled.
        /// </summary>
        public virtual void CutElements(ISceneEditTransaction sceneEditTransaction, SceneViewModel viewModel, List<SceneElement> elements)
        {
            CopyCommand.CopyElements(viewModel, elements, true);
            try
            {
                foreach (var sceneElement in elements)
                {
                    // Each unit gets the parent node, the element's index among its siblings, its
                    // node, and null.
                    sceneEditTransaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ViewModel, sceneElement.ParentNode.DocumentNode, sceneElement.ParentNode.Children.IndexOf(sceneElement), sceneElement.DocumentNode, null));
                }
                sceneEditTransaction.Commit(true);
            }
            catch
            {
                // An exception from adding units or from committing is swallowed here, and the
                // transaction is cancelled instead.
                sceneEditTransaction.Cancel(true);
            }
        }
    }
}

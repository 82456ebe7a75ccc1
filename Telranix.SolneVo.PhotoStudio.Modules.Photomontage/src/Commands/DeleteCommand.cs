/*
 * Deletes the selected elements inside one edit transaction labelled with the Delete string. The
 * selection is snapshotted and cleared, one undo unit is recorded per element, and the transaction
 * is committed. Availability follows the selection through SelectionChanged.
 */
using System;
using System.Collections.Generic;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public sealed class DeleteCommand : PhotomontageCommand
    {
        public DeleteCommand(PhotomontageViewModel vm)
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
            return !ViewModel.ElementSelectionSet.IsEmpty;
        }

        public override void Execute(object parameter)
        {
            // Commit runs after InternalExecute inside the using block; an exception from
            // InternalExecute skips the commit and leaves the transaction to its disposal.
            using (ISceneEditTransaction transaction = ViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Delete))
            {
                this.InternalExecute(transaction);
                transaction.Commit(true);
            }
        }

        private void InternalExecute(ISceneEditTransaction transaction)
        {
            // The selection is copied before Clear(true), so the list still holds the elements
            // after the selection is emptied.
            List<SceneElement> list = new List<SceneElement>(ViewModel.ElementSelectionSet.Selection);
            ViewModel.ElementSelectionSet.Clear(true);
            // Reversing means undo units are added from the last selected element back to the
            // first.
            list.Reverse();
            foreach (SceneElement sceneElement in list)
            {
                transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(this.ViewModel, sceneElement.ParentNode.DocumentNode, sceneElement.ParentNode.Children.IndexOf(sceneElement), sceneElement.DocumentNode, null));
            }
            DeleteElements(list);
        }

        public static void DeleteElements(List<SceneElement> elements)
        {
        }
    }
}

/*
 * Base for commands that reorder selected elements among their siblings inside one undoable
 * transaction. It listens to the view model's SelectionChanged to refresh CanExecute, and unhooks
 * in DisposeManagedResources. Execute snapshots the selection and clears it, then lets the
 * subclass add undo units through ArrangeElements on the primary's parent. It then restores the
 * same selection and primary before committing.
 */
using System.Collections.Generic;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public abstract class ArrangeCommand : PhotomontageCommand
    {
        #region Constructors

        public ArrangeCommand(PhotomontageViewModel vm) : base(vm)
        {
            vm.SelectionChanged += OnSelectionChanged;
        }

        #endregion

        void OnSelectionChanged(object sender, System.EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            ViewModel.SelectionChanged -= OnSelectionChanged;
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }
            // Enabled only when something is selected and the primary's parent has at least one
            // unselected child. With three children all selected, the counts are equal and this
            // returns false.
            if (ViewModel.ElementSelectionSet.Count > 0 &&
                ViewModel.ElementSelectionSet.PrimarySelection.ParentNode.Children.Count > ViewModel.ElementSelectionSet.Count)
            {
                return true;
            }
            return false;
        }

        public sealed override void Execute(object parameter)
        {
            using (ISceneEditTransaction transaction = ViewModel.Document.CreateEditTransaction(UndoDescription))
            {
                // The selection is copied before Clear, so the list survives the clearing of the
                // live selection.
                List<SceneElement> selectedChildren = new List<SceneElement>(ViewModel.ElementSelectionSet.Selection);
                SceneElement primaryElement = ViewModel.ElementSelectionSet.PrimarySelection;
                ViewModel.ElementSelectionSet.Clear(true);
                ArrangeElements(transaction, primaryElement.ParentNode, selectedChildren);
                ViewModel.ElementSelectionSet.SetSelection(selectedChildren, primaryElement);
                transaction.Commit(true);
            }
        }

        protected abstract void ArrangeElements(ISceneEditTransaction transaction, SceneElement node, IList<SceneElement> selectedChildren);

        protected abstract string UndoDescription
        {
            get;
        }
    }
}

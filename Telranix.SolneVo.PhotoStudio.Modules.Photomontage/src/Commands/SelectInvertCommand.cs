/*
 * Selects the selectable children of the active insertion point that are not currently selected.
 * The command is enabled whenever the insertion point has at least one selectable child. It
 * re-evaluates that on each view-model selection change and unsubscribes on dispose.
 */
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class SelectInvertCommand : PhotomontageCommand
    {
        public SelectInvertCommand(PhotomontageViewModel vm) : base(vm)
        {
            ViewModel.SelectionChanged += ViewModel_SelectionChanged;
        }

        private void ViewModel_SelectionChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            ViewModel.SelectionChanged -= ViewModel_SelectionChanged;
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            if (base.CanExecute(parameter) && ViewModel.ActiveSceneInsertionPoint != null)
            {
                foreach (var element in ViewModel.ActiveSceneInsertionPoint.Children)
                {
                    if (element.IsSelectable)
                        return true;
                }
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            // The current selection is copied first, so the membership test uses the state from
            // before SetSelection runs.
            var elementsRemove = new List<SceneElement>(ViewModel.ElementSelectionSet.Selection);
            var elementsSelect = new List<SceneElement>();

            foreach (var element in ViewModel.ActiveSceneInsertionPoint.Children)
            {
                // With selectable children A, B and C and only A selected, B and C are passed on;
                // with all three selected, an empty list is passed.
                if (element.IsSelectable && !elementsRemove.Contains(element))
                {
                    elementsSelect.Add(element);
                }
            }
            // Null goes as the second argument, and no edit transaction is opened for this change.
            ViewModel.ElementSelectionSet.SetSelection(elementsSelect, null);
        }
    }
}

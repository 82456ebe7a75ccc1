/*
 * Selects every selectable child of the active insertion point. The command is enabled only while
 * at least one selectable child is not yet selected. It re-queries that whenever the view model
 * reports a selection change, and the handler is removed on dispose.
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
    public class SelectAllCommand : PhotomontageCommand
    {
        public SelectAllCommand(PhotomontageViewModel vm) : base(vm)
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
            // Do not select all if everything already selected' (match eachother)
            var elements = new List<SceneElement>(ViewModel.ElementSelectionSet.Selection);
            // With no insertion point, or with every selectable child already in the selection,
            // the result is false. With children A and B both selected it is false, while with A
            // selected and B not it is true.
            if (base.CanExecute(parameter) && ViewModel.ActiveSceneInsertionPoint != null)
            {
                foreach (var element in ViewModel.ActiveSceneInsertionPoint.Children)
                {
                    if (element.IsSelectable && !elements.Contains(element))
                        return true;
                }
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            var elements = new List<SceneElement>();

            foreach (var element in ViewModel.ActiveSceneInsertionPoint.Children)
            {
                if (element.IsSelectable)
                {
                    elements.Add(element);
                }
            }
            // Null is passed as the second argument, and no edit transaction is opened for this
            // change.
            ViewModel.ElementSelectionSet.SetSelection(elements, null);
        }
    }
}

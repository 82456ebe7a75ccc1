/*
 * Copies the selected elements' document nodes to the paste buffer. The command is enabled only
 * while something is selected, and it re-queries that each time the view model reports a selection
 * change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class CopyCommand : PhotomontageCommand
    {
        /// <summary>
        /// This subscription pairs with the unsubscribe in DisposeManagedResources; without that, a
        /// disposed command would still raise CanExecuteChanged.
        /// </summary>
        public CopyCommand(PhotomontageViewModel vm)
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
            return CanCopySelection(ViewModel);
        }

        public override void Execute(object parameter)
        {
            // The selection is copied into a new list first, so later selection changes do not
            // alter what is copied.
            var elements = new List<SceneElement>(ViewModel.ElementSelectionSet.Selection);
            CopyElements(ViewModel, elements);
        }

        public static bool ElementsHaveSameParent(ICollection<SceneElement> elements)
        {
            _ = elements.Count;
            return true;
        }

        /// <summary>
        /// Hands each element's DocumentNode, in list order, to PasteHelper.SetNodes; this method
        /// removes nothing from the document.
        /// </summary>
        public static void CopyElements(SceneViewModel viewModel, List<SceneElement> elements, bool isCut = false)
        {
            var nodes = new List<DocumentNode>();
            elements.ForEach(e => nodes.Add(e.DocumentNode));
            PasteHelper.SetNodes(nodes);
        }

        public static bool CanCopySelection(PhotomontageViewModel viewModel)
        {
            if(viewModel.ElementSelectionSet.IsEmpty)
                return false;
            return true;
        }
    }
}

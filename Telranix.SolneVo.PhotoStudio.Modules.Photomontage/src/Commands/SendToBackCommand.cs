/*
 * Moves the selected elements to index 0 of their parent's child collection. CanExecute enables
 * the command only when some selected element has an unselected sibling directly before it.
 * ArrangeElements records each move as a removal followed by an insertion at index 0 in the edit
 * transaction.
 */
using System;
using Telranix.SolneVo.DesignSurface.ViewModels;
using System.Collections.Generic;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.Core;
using System.Linq;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class SendToBackCommand : ArrangeCommand
    {
        public SendToBackCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            var primarySelection = ViewModel.ElementSelectionSet.PrimarySelection;
            var selectedChildren = new List<SceneElement>(ViewModel.ElementSelectionSet.Selection);
            var children = primarySelection.ParentNode.Children;
            // When every child is selected the order cannot change, so the command stays disabled.
            if (children.Count != selectedChildren.Count)
            {
                for (int i = 0; i < selectedChildren.Count; i++)
                {
                    var child = selectedChildren[i];
                    int index = children.IndexOf(child);
                    // Index 0 is already first, and -1 means the element is not a child of this
                    // parent. A selected predecessor means the element only follows other selected
                    // ones. With children A, B, C, D, selecting A and B gives false, while
                    // selecting B and C gives true because A comes before B.
                    if (index <= 0 || selectedChildren.Contains(children[index - 1]))
                        continue;
                    return true;
                }
            }
            return false;
        }

        protected override void ArrangeElements(ISceneEditTransaction transaction, SceneElement node, IList<SceneElement> selectedChildren)
        {
            var children = node.Children;
            if (children.Count != selectedChildren.Count)
            {
                // Going from the last selected element to the first and inserting each at 0 leaves
                // the moved elements at the front in selection order. For example, with B and C
                // selected, C goes first, then B goes ahead of it, giving B, C, A, D.
                for (int i = selectedChildren.Count - 1; i >= 0; i--)
                {
                    var child = selectedChildren[i];
                    int index = children.IndexOf(child);
                    transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ViewModel, node.DocumentNode, index, child.DocumentNode, null));
                    transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ViewModel, node.DocumentNode, 0, null, child.DocumentNode));
                }
            }
        }

        protected override string UndoDescription
        {
            get
            {
                return Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_SendToBack;
            }
        }
    }
}

/*
 * Moves each selected element to the end of its parent's child list. CanExecute uses the same test
 * as the one-step forward move. It returns true if any selected element that is not last has an
 * unselected sibling at index + 1, so a selection that already forms the top run of siblings is
 * disabled.
 */
using System.Collections.Generic;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class BringToFrontCommand : ArrangeCommand
    {
        #region Constructors

        public BringToFrontCommand(PhotomontageViewModel vm) : base(vm)
        {
        }
        #endregion

        #region Methods

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            SceneElement primaryElement = ViewModel.ElementSelectionSet.PrimarySelection;
            List<SceneElement> selectedElements = new List<SceneElement>(ViewModel.ElementSelectionSet.Selection);
            ISceneElementChildrenCollection children = primaryElement.ParentNode.Children;

            if (children.Count != selectedElements.Count)
            {
                int highestIndex = children.Count - 1;
                // For children [A, B, C] with A and C selected, A at index 0 has the unselected B
                // above it, so this returns true.
                for (int i = (selectedElements.Count - 1); i >= 0; --i)
                {
                    SceneElement item = selectedElements[i];
                    int index = children.IndexOf(item);
                    if (index < highestIndex)
                    {
                        if (!selectedElements.Contains(children[index + 1]))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        protected override void ArrangeElements(ISceneEditTransaction transaction, SceneElement node, IList<SceneElement> selectedChildren)
        {
            ISceneElementChildrenCollection children = node.Children;

            if (children.Count != selectedChildren.Count)
            {
                // Unlike the one-step move, every selected item is moved whatever its position, in
                // selection-list order from first to last.
                for (int i = 0; i < (selectedChildren.Count); ++i)
                {
                    SceneElement item = selectedChildren[i];
                    int index = children.IndexOf(item);
                    // Each item is removed from its current index and inserted at children.Count,
                    // which is the end position as read when that unit is created.
                    transaction.AddUndoUnit(
                        new DocumentNodeCollectionChangeUndoUnit(this.ViewModel,
                            node.DocumentNode, index, item.DocumentNode, null));
                    transaction.AddUndoUnit(
                        new DocumentNodeCollectionChangeUndoUnit(this.ViewModel,
                            node.DocumentNode, children.Count, null, item.DocumentNode));
                }
            }
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_BringToFront; }
        }
        #endregion
    }
}

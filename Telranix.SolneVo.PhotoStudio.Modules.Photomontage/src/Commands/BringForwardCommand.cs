/*
 * Moves selected elements one step up in their parent's child order, past the sibling at the next
 * index. CanExecute and ArrangeElements share the same test. The parent must have children outside
 * the selection, and an element moves only when it is not already last and the sibling at index +
 * 1 is not itself selected. Elements are visited from the last entry of the selection list to the
 * first.
 */
using System.Collections.Generic;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class BringForwardCommand : ArrangeCommand
    {
        #region Constructors

        public BringForwardCommand(PhotomontageViewModel vm) : base(vm)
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
                for (int i = (selectedElements.Count - 1); i >= 0; --i)
                {
                    SceneElement item = selectedElements[i];
                    int index = children.IndexOf(item);
                    // Example with children [A, B, C]: selecting B gives true, since index 1 is
                    // below the highest index 2 and C is unselected. Selecting B and C gives
                    // false, because C is last and B's next sibling is selected.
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
                int highestIndex = children.Count - 1;
                for (int i = (selectedChildren.Count - 1); i >= 0; --i)
                {
                    SceneElement item = selectedChildren[i];
                    int index = children.IndexOf(item);
                    if (index < highestIndex)
                    {
                        if (!selectedChildren.Contains(children[index + 1]))
                        {
                            // Removing at index and then inserting at index + 1 moves the item one
                            // slot up. For [A, B, C] moving A, the removal leaves [B, C] and the
                            // insertion gives [B, A, C].
                            transaction.AddUndoUnit(
                                new DocumentNodeCollectionChangeUndoUnit(this.ViewModel, node.DocumentNode, index, item.DocumentNode, null));
                            transaction.AddUndoUnit(
                                new DocumentNodeCollectionChangeUndoUnit(this.ViewModel, node.DocumentNode, (index + 1), null, item.DocumentNode));
                        }
                    }
                }
            }
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_BringForward; }
        }
        #endregion
    }
}

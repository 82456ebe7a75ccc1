/*
 * Moves selected elements one step down in their parent's child order, past the sibling at the
 * previous index. CanExecute and ArrangeElements share the same test. The parent must have
 * children outside the selection, and an element moves only when it is not already first and the
 * sibling at index - 1 is not selected. Elements are visited from the first entry of the selection
 * list to the last.
 */
using System.Collections.Generic;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class SendBackwardCommand : ArrangeCommand
    {
        #region Constructors

        public SendBackwardCommand(PhotomontageViewModel vm) : base(vm)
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
                for (int i = 0; i < selectedElements.Count; ++i)
                {
                    SceneElement item = selectedElements[i];
                    int index = children.IndexOf(item);
                    // With children [A, B, C], selecting B gives true because A is unselected.
                    // Selecting A and B gives false, because A is first and B's lower neighbour is
                    // selected.
                    if (index > 0)
                    {
                        if (!selectedElements.Contains(children[index - 1]))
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
                for (int i = 0; i < (selectedChildren.Count); ++i)
                {
                    SceneElement item = selectedChildren[i];
                    int index = children.IndexOf(item);
                    if (index > 0)
                    {
                        if (!selectedChildren.Contains(children[index - 1]))
                        {
                            // Removing at index and then inserting at index - 1 moves the item one
                            // slot down. For [A, B, C] moving C, the removal leaves [A, B] and the
                            // insertion gives [A, C, B].
                            transaction.AddUndoUnit(
                                new DocumentNodeCollectionChangeUndoUnit(this.ViewModel, node.DocumentNode, index, item.DocumentNode, null));
                            transaction.AddUndoUnit(
                                new DocumentNodeCollectionChangeUndoUnit(this.ViewModel, node.DocumentNode, (index - 1), null, item.DocumentNode));
                        }
                    }
                }
            }
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_SendBackward; }
        }
        #endregion
    }
}

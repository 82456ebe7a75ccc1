/*
 * Moves the selection to the selectable child just before the current selection in the active
 * insertion point, wrapping round at the start. The constructor subscribes to the view model's
 * SelectionChanged so CanExecute is re-queried, and DisposeManagedResources unsubscribes. Execute
 * walks a reversed copy of the children to find the previous candidate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    /// <summary>
    /// Select Previous Command.
    /// </summary>
    public class SelectPreviousCommand : PhotomontageCommand
    {
        /// <summary>
        /// Create select previous command.
        /// </summary>
        public SelectPreviousCommand(PhotomontageViewModel vm) : base(vm)
        {
            ((SceneViewModel)vm).SelectionChanged += OnSelectionChanged;
        }

        /// <summary>
        /// Raises can-execute-changed on each selection change so bound controls re-query
        /// CanExecute.
        /// </summary>
        void OnSelectionChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Detaches the handler attached in the constructor so the view model stops referencing
        /// this command.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            ((SceneViewModel)ViewModel).SelectionChanged -= OnSelectionChanged;
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Returns true if the parameter allows this command to execute.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            // The command is enabled only when the active insertion point has at least one
            // selectable child.
            if (((SceneViewModel)ViewModel).ActiveSceneInsertionPoint is not null)
            {
                foreach (SceneElement item in ((SceneViewModel)ViewModel).ActiveSceneInsertionPoint.Children)
                {
                    if (item.IsSelectable)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Select previous element.
        /// </summary>
        public override void Execute(object parameter)
        {
            // The selection is copied into a new list before SetSelection changes it, so the
            // Contains checks below see the old selection.
            List<SceneElement> oldSelection = new(((SceneViewModel)ViewModel).ElementSelectionSet.Selection);
            // In state 0 the loop looks for a selected element; in state 1 it takes the next
            // unselected selectable one. With A, B, C, D and C selected, the walk is D, C, B, so B
            // is chosen.
            int state = 0;
            SceneElement prev = null;
            List<SceneElement> children = new(((SceneViewModel)ViewModel).ActiveSceneInsertionPoint.Children);
            children.Reverse();

            foreach (SceneElement element in children)
            {
                if (state == 0)
                {
                    if (oldSelection.Contains(element))
                        state = 1;
                }
                else if (state == 1)
                {
                    if (!oldSelection.Contains(element) && element.IsSelectable)
                    {
                        prev = element;
                        break;
                    }
                }
            }

            // After the reversal, the first selectable entry is the last selectable child, so
            // with A, B, C and A selected the selection wraps to C.
            if (prev is null)
                prev = children.FirstOrDefault(e => e.IsSelectable) ?? children[0];

            ((SceneViewModel)ViewModel).ElementSelectionSet.SetSelection(prev);
        }
    }
}

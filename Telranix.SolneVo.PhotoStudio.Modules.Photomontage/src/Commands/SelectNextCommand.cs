using System;
using System.Collections.Generic;
using System.Linq;

using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    /// <summary>
    /// Select Next Command.
    /// </summary>
    public class SelectNextCommand : PhotomontageCommand
    {
        /// <summary>
        /// Create select next command.
        /// </summary>
        public SelectNextCommand(PhotomontageViewModel vm) : base(vm)
        {
            ((SceneViewModel)vm).SelectionChanged += OnSelectionChanged;
        }

        void OnSelectionChanged(object sender, EventArgs e)
        {
            // Re-queries enablement whenever the selection changes so bound keys and menus update.
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            ((SceneViewModel)ViewModel).SelectionChanged -= OnSelectionChanged;
            // Unsubscribing stops the view model from keeping this disposed command alive through
            // its handler.
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Returns true if the parameter allows this command to execute.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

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
        /// Select next element.
        /// </summary>
        public override void Execute(object parameter)
        {
            // The selection is copied first so the scan tests membership against a fixed list
            // while SetSelection later replaces the live one.
            List<SceneElement> oldSelection = new(((SceneViewModel)ViewModel).ElementSelectionSet.Selection);
            // State 0 means no selected element has been passed yet; state 1 means the scan is
            // past the first selected one.
            int state = 0;
            SceneElement next = null;

            foreach (SceneElement element in ((SceneViewModel)ViewModel).ActiveSceneInsertionPoint.Children)
            {
                if (state == 0)
                {
                    if (oldSelection.Contains(element))
                        state = 1;
                }
                else if (state == 1)
                {
                    // With children A, B, C, D and B and C selected, this skips C and picks D.
                    if (!oldSelection.Contains(element) && element.IsSelectable)
                    {
                        next = element;
                        break;
                    }
                }
            }

            // No pick happens when nothing was selected or no unselected child follows, so
            // selection wraps to the first selectable child: with A, B, C and C selected, A is chosen.
            if (next is null)
                next = ((SceneViewModel)ViewModel).ActiveSceneInsertionPoint.Children.Cast<SceneElement>().FirstOrDefault(c => c.IsSelectable);

            ((SceneViewModel)ViewModel).ElementSelectionSet.SetSelection(next);
        }
    }
}

using System;

using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    /// <summary>
    /// Select None Command.
    /// </summary>
    public class SelectNoneCommand : PhotomontageCommand
    {
        /// <summary>
        /// Create select none command.
        /// </summary>
        public SelectNoneCommand(PhotomontageViewModel vm) : base(vm)
        {
            ((DesignSurface.ViewModels.SceneViewModel)vm).SelectionChanged += OnSelectionChanged;
        }

        void OnSelectionChanged(object sender, EventArgs e)
        {
            // Selection changes can flip the empty state, so enablement is re-queried here.
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            ((DesignSurface.ViewModels.SceneViewModel)ViewModel).SelectionChanged -= OnSelectionChanged;
            // Removes the handler before base disposal so the view model no longer references this
            // command.
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Returns true if the parameter allows this command to execute.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            // Clearing is enabled only while at least one element is selected.
            return !((DesignSurface.ViewModels.SceneViewModel)ViewModel).ElementSelectionSet.IsEmpty;
        }

        /// <summary>
        /// Clear selection of elements.
        /// </summary>
        public override void Execute(object parameter)
        {
            ((DesignSurface.ViewModels.SceneViewModel)ViewModel).ElementSelectionSet.Clear(true);
        }
    }
}

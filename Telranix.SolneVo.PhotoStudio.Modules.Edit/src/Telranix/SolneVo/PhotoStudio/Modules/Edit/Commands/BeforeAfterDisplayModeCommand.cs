/*
 * Abstract base for commands that put the view into one fixed before/after display mode.
 * Subclasses supply only DisplayMode, and both enabling and running depend on the view's
 * CanDualView.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public abstract class BeforeAfterDisplayModeCommand : EditCommand
    {
        public BeforeAfterDisplayModeCommand(EditViewModel vm)
			: base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return View.CanDualView;
        }

        public override void Execute(object parameter)
        {
            // Checked again because Execute can be invoked without a prior CanExecute; a view that
            // cannot dual-view is left unchanged.
            if (View.CanDualView)
            {
                View.BeforeAfterDisplayMode = DisplayMode;
            }
        }

        #region Abstract

        /// <summary>
        /// Mode written to View.BeforeAfterDisplayMode, read on each Execute.
        /// </summary>
        protected abstract BeforeAfterDisplayMode DisplayMode { get; }

        #endregion
    }
}

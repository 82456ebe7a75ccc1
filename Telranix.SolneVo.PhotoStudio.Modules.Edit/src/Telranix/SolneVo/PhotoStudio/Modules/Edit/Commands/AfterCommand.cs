/*
 * Before/after command whose DisplayMode is None, so running it on a view that can dual-view
 * clears any before/after comparison layout.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
	public class AfterCommand : BeforeAfterDisplayModeCommand
    {
        public AfterCommand(EditViewModel vm)
			: base(vm)
		{
		}
		 
        protected override BeforeAfterDisplayMode DisplayMode
        {
            // CycleViewModeCommand treats None as the state it leaves by restoring
            // LastBeforeAfterDisplayMode.
            get { return BeforeAfterDisplayMode.None; }
        }
	}
}

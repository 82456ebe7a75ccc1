/*
 * Before/after command that sets the display mode to TopBottomSplit, after which
 * CycleViewModeCommand wraps back to LeftRight; the base class checks CanDualView first.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
	public class BeforeAfterTopBottomSplitCommand : BeforeAfterDisplayModeCommand
    {
        public BeforeAfterTopBottomSplitCommand(EditViewModel vm)
			: base(vm)
		{
		}
		 
        protected override BeforeAfterDisplayMode DisplayMode
        {
            get { return BeforeAfterDisplayMode.TopBottomSplit; }
        }
	}
}

/*
 * Before/after command that sets BeforeOnly; this mode is outside the cycle, and
 * CycleViewModeCommand leaves it by going to LeftRight.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
	public class BeforeCommand : BeforeAfterDisplayModeCommand
    {
        public BeforeCommand(EditViewModel vm)
			: base(vm)
		{
		}
		 
        protected override BeforeAfterDisplayMode DisplayMode
        {
            get { return BeforeAfterDisplayMode.BeforeOnly; }
        }
	}
}

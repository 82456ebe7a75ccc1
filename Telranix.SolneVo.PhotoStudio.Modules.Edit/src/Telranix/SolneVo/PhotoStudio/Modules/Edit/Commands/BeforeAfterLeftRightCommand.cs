/*
 * Before/after command that sets the display mode to LeftRight; the base class applies it only
 * when the view reports CanDualView.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
	public class BeforeAfterLeftRightCommand : BeforeAfterDisplayModeCommand
    {
        public BeforeAfterLeftRightCommand(EditViewModel vm)
			: base(vm)
		{
		}
		 
        protected override BeforeAfterDisplayMode DisplayMode
        {
            get { return BeforeAfterDisplayMode.LeftRight; }
        }
	}
}

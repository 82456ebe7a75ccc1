/*
 * Overrides only the undo label and the scale pair that FlipXCommand exposes: X stays 1 and Y is
 * -1, a scale that negates only the vertical axis.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public class FlipYCommand : FlipXCommand
    {
        public FlipYCommand(EditViewModel vm) : base(vm)
        {
        }

        protected override string UndoDescription
        {
            get { return "FlipY"; }
        }

        protected override double ScaleX
        {
            get { return 1; }
        }

        protected override double ScaleY
        {
            get { return -1; }
        }
    }
}

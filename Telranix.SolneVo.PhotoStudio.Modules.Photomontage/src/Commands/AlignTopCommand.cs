/*
 * Aligns top edges, with no horizontal shift. The offset is the primary's Top minus the element's
 * Top, so a primary Top of 10 and an element Top of 40 give (0, -30), which moves the element 30
 * units up.
 */
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class AlignTopCommand : AlignCommand
    {
        public AlignTopCommand(PhotomontageViewModel vm) : base(vm)
        {
        }

        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point(
                0.0,
                primaryBoundingBox.Top - elementBoundingBox.Top);
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_AlignTop; }
        }
    }
}

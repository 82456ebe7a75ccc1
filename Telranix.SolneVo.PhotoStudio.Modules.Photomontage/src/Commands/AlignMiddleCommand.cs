/*
 * Aligns vertical centers, with no horizontal shift; each center is the average of Top and Bottom.
 * A primary spanning 0 to 100 (center 50) and an element spanning 20 to 40 (center 30) give an
 * offset of (0, 20).
 */
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class AlignMiddleCommand : AlignCommand
    {
        public AlignMiddleCommand(PhotomontageViewModel vm) : base(vm)
        {
        }

        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point(0.0, (primaryBoundingBox.Top + primaryBoundingBox.Bottom) / 2 - (elementBoundingBox.Top + elementBoundingBox.Bottom) / 2);
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_AlignMiddle; }
        }
    }
}

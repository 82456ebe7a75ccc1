/*
 * Aligns right edges, with no vertical shift. The offset is the primary's Right minus the
 * element's Right, so a primary Right of 300 and an element Right of 250 give (50, 0), which moves
 * the element 50 units right.
 */
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class AlignRightCommand : AlignCommand
    {
        public AlignRightCommand(PhotomontageViewModel vm) : base(vm)
        {
        }

        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point(primaryBoundingBox.Right - elementBoundingBox.Right, 0.0);
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_AlignRight; }
        }
    }
}

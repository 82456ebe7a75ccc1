/*
 * Aligns left edges. The offset is the primary's Left minus the element's Left, with no vertical
 * shift: a primary Left of 100 and an element Left of 130 give (-30, 0), which moves the element
 * 30 units left.
 */
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class AlignLeftCommand : AlignCommand
    {
        public AlignLeftCommand(PhotomontageViewModel vm) : base(vm)
        {
        }

        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point(primaryBoundingBox.Left - elementBoundingBox.Left, 0.0);
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_AlignLeft; }
        }
    }
}

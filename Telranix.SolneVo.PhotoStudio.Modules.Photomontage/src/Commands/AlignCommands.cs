/*
 * Supplies the alignment offsets for two alignment commands, each overriding GetOffset and
 * UndoDescription from AlignCommand. GetOffset takes the primary selection's bounding box and one
 * element's box and returns how far that element must shift to line up with the primary.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class AlignBottomCommand : AlignCommand
    {
        #region Constructor

        public AlignBottomCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The shift is vertical only: a primary bottom at 200 and an element bottom at 150 give
        /// (0, 50), moving the element down by 50.
        /// </summary>
        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point(0,  primaryBoundingBox.Bottom - elementBoundingBox.Bottom);
        }

        protected override string UndoDescription
        {
            get
            {
                return StringTable.UndoUnit_AlignBottom;
            }
        }

        #endregion
    }

    public class AlignCenterCommand : AlignCommand
    {
        #region Constructor

        public AlignCenterCommand(PhotomontageViewModel vm)
            : base(vm)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The shift is horizontal only, between the two horizontal midpoints: a primary spanning 0
        /// to 100 (midpoint 50) and an element spanning 20 to 40 (midpoint 30) give (20, 0).
        /// </summary>
        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point(((primaryBoundingBox.Left + primaryBoundingBox.Right) / 2 - (elementBoundingBox.Left + elementBoundingBox.Right) / 2), 0);
        }

        protected override string UndoDescription
        {
            get
            {
                return StringTable.UndoUnit_AlignCenter;
            }
        }

        #endregion
    }
}

/*
 * ArrangeElements adds no undo units, so Execute only clears and restores the selection in a
 * transaction carrying this description. Whether the command is enabled follows the base rule
 * unchanged: a nonempty selection with at least one unselected sibling.
 */
using System.Collections.Generic;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands
{
    public class BringInFrontOfTextCommand : ArrangeCommand
    {
        public BringInFrontOfTextCommand(PhotomontageViewModel vm) : base(vm)
        {
        }

        protected override void ArrangeElements(ISceneEditTransaction transaction, SceneElement node, IList<SceneElement> selectedChildren)
        {
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_BringInFrontOfText; }
        }
    }
}

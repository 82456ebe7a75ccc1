/*
 * Rotates the image by Angle degrees, which is 90 here and overridden by subclasses. While the
 * crop tool is active, only the crop behavior's pending RotateFlip changes. Otherwise the pan tool
 * is made active for the duration of the change, the document's orientation RotateFlip is rotated
 * inside a Begin/EndSettingsChanges pair labeled with UndoDescription, and the previous tool is
 * then restored.
 */
using System.Linq;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;
using EditViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public class RotateRightCommand : EditCommand
    {
        public RotateRightCommand(EditViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter);
        }

        protected virtual int Angle { get { return 90; } }
        protected virtual string UndoDescription { get { return "RotateRight"; } }

        public override void Execute(object parameter)
        {
            var cropTool = ToolManager.ActiveTool as CropTool;
            // Crop path: the rotation goes into the CropBehavior stored as the tool's DataContext
            // and returns before any document settings change.
            if (cropTool != null)
            {
                var cropBehavior = (CropBehavior)cropTool.DataContext;
                cropBehavior.RotateFlip = RotateFlipHelper.Rotate(cropBehavior.RotateFlip, Angle);
                return;
            }

            // Remembered so the original tool can be put back afterwards.
            var oldTool = ToolManager.ActiveTool as ITool;
            if (!(ToolManager.ActiveTool is PanTool))
            {
                // First throws if Tools contains no PanTool.
                ToolManager.ActiveTool = ToolManager.Tools.First(t => t is PanTool);
            }

            // Begin and End must stay paired; the orientation change between them is grouped under
            // UndoDescription.
            Document.BeginSettingsChanges(UndoDescription);
            Settings.Orientation.RotateFlip = RotateFlipHelper.Rotate(Settings.Orientation.RotateFlip, Angle);
            Document.EndSettingsChanges(true, true);

            // Restores the earlier tool only if the active tool was switched above.
            if (ToolManager.ActiveTool != oldTool)
                ToolManager.ActiveTool = oldTool;
        }
    }
}

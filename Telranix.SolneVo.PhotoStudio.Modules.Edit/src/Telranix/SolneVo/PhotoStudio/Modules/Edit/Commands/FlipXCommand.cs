/*
 * Mirrors the image horizontally, or vertically when a subclass changes UndoDescription. With the
 * crop tool active, only the crop behavior's pending orientation changes. Otherwise the document's
 * orientation setting changes inside one settings-change block named by UndoDescription. The pan
 * tool is active for the duration, and the previous tool is restored afterwards.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Linq;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    /// <summary>
    /// FlipXCommand class
    /// </summary>
    public class FlipXCommand : EditCommand
    {
        #region Ctors
        public FlipXCommand(EditViewModel vm)
            : base(vm)
        {
        }
        #endregion

        #region Properties
        protected virtual double ScaleX => -1;
        protected virtual double ScaleY => 1;
        /// <summary>
        /// Selects the flip: exactly "FlipX" flips on X, and any other value flips on Y. The same
        /// text is passed to BeginSettingsChanges as the change's name.
        /// </summary>
        protected virtual string UndoDescription => "FlipX";
        #endregion

        #region Methods
        public override void Execute(object parameter)
        {
            if (ToolManager.ActiveTool is EditViewModels.CropTool cropTool)
            {
                // The cast throws InvalidCastException if the crop tool's DataContext is not a
                // CropBehavior.
                var cropBehavior = (CropBehavior)cropTool.DataContext;
                cropBehavior.RotateFlip = UndoDescription == "FlipX" ? cropBehavior.RotateFlip.FlipX() : cropBehavior.RotateFlip.FlipY();
            }
            else
            {
                var oldTool = ToolManager.ActiveTool;
                if (!(ToolManager.ActiveTool is EditViewModels.PanTool))
                {
                    // First throws InvalidOperationException if the tool manager holds no PanTool.
                    ToolManager.ActiveTool = ToolManager.Tools.First(t => t is EditViewModels.PanTool);
                }

                Document.BeginSettingsChanges(UndoDescription);
                if (UndoDescription == "FlipX")
                {
                    Settings.Orientation.RotateFlip = Settings.Orientation.RotateFlip.FlipX();
                }
                else
                {
                    Settings.Orientation.RotateFlip = Settings.Orientation.RotateFlip.FlipY();
                }
                // Closes the block opened by BeginSettingsChanges, so the orientation change is
                // bracketed as one settings change.
                Document.EndSettingsChanges(true, true);

                if (ToolManager.ActiveTool != oldTool)
                {
                    ToolManager.ActiveTool = oldTool;
                }
            }
        }
        #endregion
    }
}

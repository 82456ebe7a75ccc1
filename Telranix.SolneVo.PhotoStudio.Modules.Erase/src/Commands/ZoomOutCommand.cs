/*
 * Zoom-out command: disabled once the artboard's zoom factor equals its minimum, and otherwise
 * passes execution straight to the artboard's ZoomOut.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands;

/// <summary>
///     Command to zoom out the image.
/// </summary>
public class ZoomOutCommand : EraseCommand
{
    #region Constructor

    public ZoomOutCommand(EraseViewModel vm)
        : base(vm)
    {
    }

    #endregion

    #region Overriden Methods

    public override bool CanExecute(object parameter)
    {
        return View.Artboard.ZoomFactor != View.Artboard.MinZoomFactor;
    }

    public override void Execute(object parameter)
    {
        View.Artboard.ZoomOut();
    }

    #endregion
}

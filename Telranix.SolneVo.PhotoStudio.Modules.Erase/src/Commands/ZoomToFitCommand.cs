/*
 * Zoom-to-fit command: the artboard decides through CanZoomToFit whether fitting is possible, and
 * Execute ignores its parameter and calls ZoomToFit.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands;

/// <summary>
///     Command to resize the image in order to fit artboard.
/// </summary>
public class ZoomToFitCommand : EraseCommand
{
    #region Constructor

    public ZoomToFitCommand(EraseViewModel vm)
        : base(vm)
    {
    }

    #endregion

    #region Overriden Methods

    public override bool CanExecute(object parameter)
    {
        return View.Artboard.CanZoomToFit();
    }

    public override void Execute(object parameter)
    {
        View.Artboard.ZoomToFit();
    }

    #endregion
}

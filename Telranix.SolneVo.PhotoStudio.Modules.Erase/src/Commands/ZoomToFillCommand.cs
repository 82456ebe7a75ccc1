/*
 * Zoom-to-fill command: Execute ignores its parameter and calls the artboard's ZoomToFill;
 * CanExecute comes from EraseCommand.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands;

/// <summary>
///     Command to resize image filling all artboard.
/// </summary>
public class ZoomToFillCommand : EraseCommand
{
    #region Constructor

    public ZoomToFillCommand(EraseViewModel vm)
        : base(vm)
    {
    }

    #endregion

    #region Overriden Methods

    public override void Execute(object parameter)
    {
        View.Artboard.ZoomToFill();
    }

    #endregion
}

using System;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands;

/// <summary>
///     Command to step through the before/after display modes, or to set the one given as parameter.
/// </summary>
public class CycleViewModeCommand : EraseCommand
{
    #region Constructor

    public CycleViewModeCommand(EraseViewModel vm)
        : base(vm)
    {
    }

    #endregion

    #region Overriden Methods

    public override bool CanExecute(object parameter)
    {
        return View.CanDualView;
    }

    /// <summary>
    ///     A BeforeAfterDisplayMode, boxed or as its name, is set as is; anything else cycles.
    /// </summary>
    public override void Execute(object parameter)
    {
        if (!View.CanDualView)
        {
            return;
        }

        if (parameter is BeforeAfterDisplayMode displayMode)
        {
            View.BeforeAfterDisplayMode = displayMode;
            return;
        }

        // Enum.TryParse is case-sensitive, so "leftright" cycles instead.
        if (parameter is string s && Enum.TryParse(s, out BeforeAfterDisplayMode parsedDisplayMode))
        {
            View.BeforeAfterDisplayMode = parsedDisplayMode;
            return;
        }

        switch (View.BeforeAfterDisplayMode)
        {
            // Leaving the after-only view returns to the layout last used.
            case BeforeAfterDisplayMode.Off:
                View.BeforeAfterDisplayMode = View.LastBeforeAfterDisplayMode;
                break;

            case BeforeAfterDisplayMode.LeftRight:
                View.BeforeAfterDisplayMode = BeforeAfterDisplayMode.LeftRightSplit;
                break;

            case BeforeAfterDisplayMode.LeftRightSplit:
                View.BeforeAfterDisplayMode = BeforeAfterDisplayMode.TopBottom;
                break;

            case BeforeAfterDisplayMode.TopBottom:
                View.BeforeAfterDisplayMode = BeforeAfterDisplayMode.TopBottomSplit;
                break;

            // Before-only is not part of the cycle; the next step goes to LeftRight.
            case BeforeAfterDisplayMode.TopBottomSplit:
            case BeforeAfterDisplayMode.BeforeOnly:
                View.BeforeAfterDisplayMode = BeforeAfterDisplayMode.LeftRight;
                break;
        }
    }

    #endregion
}

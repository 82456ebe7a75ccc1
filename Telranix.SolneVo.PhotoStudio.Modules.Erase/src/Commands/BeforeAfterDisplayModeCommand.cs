/*
 * Erase commands that each switch the view to one fixed before/after display mode. The base class
 * holds the shared gating and assignment, and each subclass supplies only the mode through
 * DisplayMode. CanExecute and Execute both check View.CanDualView, so Execute sets nothing while
 * dual view is unavailable.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands;

public abstract class BeforeAfterDisplayModeCommand : EraseCommand
{
    #region Constructor

    public BeforeAfterDisplayModeCommand(EraseViewModel vm)
        : base(vm)
    {
    }

    #endregion

    #region Overriden Methods

    public override bool CanExecute(object parameter)
    {
        // The before side shows the original image, which exists once the engine is ready.
        return View.CanDualView;
    }

    public override void Execute(object parameter)
    {
        // Checked again because Execute can be called directly without CanExecute having been
        // asked first, and in that case the call does nothing.
        if (View.CanDualView)
        {
            View.BeforeAfterDisplayMode = DisplayMode;
        }
    }

    #endregion

    #region Abstract

    /// <summary>
    /// The mode each subclass assigns; it is read on every Execute.
    /// </summary>
    protected abstract BeforeAfterDisplayMode DisplayMode { get; }

    #endregion
}

/// <summary>
///     Shows only the original image.
/// </summary>
public class BeforeCommand : BeforeAfterDisplayModeCommand
{
    public BeforeCommand(EraseViewModel vm) : base(vm)
    {
    }

    protected override BeforeAfterDisplayMode DisplayMode => BeforeAfterDisplayMode.BeforeOnly;
}

/// <summary>
///     Shows only the erased image; the before artboard is kept for the next before/after mode.
/// </summary>
public class AfterCommand : BeforeAfterDisplayModeCommand
{
    public AfterCommand(EraseViewModel vm) : base(vm)
    {
    }

    /// <summary>
    /// Off is the after-only state, and CycleViewModeCommand leaves it by returning to
    /// View.LastBeforeAfterDisplayMode.
    /// </summary>
    protected override BeforeAfterDisplayMode DisplayMode => BeforeAfterDisplayMode.Off;
}

/// <summary>
/// Sets the LeftRight layout. CycleViewModeCommand steps through LeftRight, LeftRightSplit,
/// TopBottom and TopBottomSplit in that order.
/// </summary>
public class BeforeAfterLeftRightCommand : BeforeAfterDisplayModeCommand
{
    public BeforeAfterLeftRightCommand(EraseViewModel vm) : base(vm)
    {
    }

    protected override BeforeAfterDisplayMode DisplayMode => BeforeAfterDisplayMode.LeftRight;
}

public class BeforeAfterLeftRightSplitCommand : BeforeAfterDisplayModeCommand
{
    public BeforeAfterLeftRightSplitCommand(EraseViewModel vm) : base(vm)
    {
    }

    protected override BeforeAfterDisplayMode DisplayMode => BeforeAfterDisplayMode.LeftRightSplit;
}

public class BeforeAfterTopBottomCommand : BeforeAfterDisplayModeCommand
{
    public BeforeAfterTopBottomCommand(EraseViewModel vm) : base(vm)
    {
    }

    protected override BeforeAfterDisplayMode DisplayMode => BeforeAfterDisplayMode.TopBottom;
}

public class BeforeAfterTopBottomSplitCommand : BeforeAfterDisplayModeCommand
{
    public BeforeAfterTopBottomSplitCommand(EraseViewModel vm) : base(vm)
    {
    }

    protected override BeforeAfterDisplayMode DisplayMode => BeforeAfterDisplayMode.TopBottomSplit;
}

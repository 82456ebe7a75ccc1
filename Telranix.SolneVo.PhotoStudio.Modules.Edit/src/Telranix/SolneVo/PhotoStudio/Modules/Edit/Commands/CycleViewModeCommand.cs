/*
 * Sets or steps the view's before/after display mode, enabled only while the view can dual-view. A
 * non-null parameter selects an exact mode, either as a boxed BeforeAfterDisplayMode or as a
 * string naming an enum value. With no parameter, a parameter of another type, or a string that
 * fails to parse, the current mode advances one step through a fixed cycle instead.
 */
using System;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public class CycleViewModeCommand : EditCommand
    {
        public CycleViewModeCommand(EditViewModel vm)
			: base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return View.CanDualView;
        }

        public override void Execute(object parameter)
        {
            if (View.CanDualView)
            {
                // Specific before/after mode
                if (parameter != null)
                {
                    // The as-cast to a nullable enum accepts a boxed enum value; a parameter of
                    // any other type yields null and falls through.
                    var displayMode = parameter as BeforeAfterDisplayMode?; // Also allow boxed values
                    if (displayMode != null)
                    {
                        View.BeforeAfterDisplayMode = (BeforeAfterDisplayMode)displayMode;
                        return;
                    }

                    var s = parameter as string;
                    if (s != null)
                    {
                        BeforeAfterDisplayMode parsedDisplayMode;
                        // TryParse here is case-sensitive and also accepts numeric text such as
                        // "2"; a failed parse falls through to cycling.
                        if (Enum.TryParse(s, out parsedDisplayMode))
                        {
                            View.BeforeAfterDisplayMode = parsedDisplayMode;
                            return;
                        }
                    }
                }

                // Cycle mode
                switch (View.BeforeAfterDisplayMode)
                {
                    // From None, restores whatever LastBeforeAfterDisplayMode holds instead of
                    // starting at the head of the cycle.
                    case BeforeAfterDisplayMode.None:
                        View.BeforeAfterDisplayMode = View.LastBeforeAfterDisplayMode;
                        break;

                    // Cycle order is LeftRight, LeftRightSplit, TopBottom, TopBottomSplit, then
                    // back to LeftRight; for example, three runs starting from LeftRight end on
                    // TopBottomSplit.
                    case BeforeAfterDisplayMode.LeftRight:
                        View.BeforeAfterDisplayMode = BeforeAfterDisplayMode.LeftRightSplit;
                        break;

                    case BeforeAfterDisplayMode.LeftRightSplit:
                        View.BeforeAfterDisplayMode = BeforeAfterDisplayMode.TopBottom;
                        break;

                    case BeforeAfterDisplayMode.TopBottom:
                        View.BeforeAfterDisplayMode = BeforeAfterDisplayMode.TopBottomSplit;
                        break;

                    case BeforeAfterDisplayMode.TopBottomSplit:
                        View.BeforeAfterDisplayMode = BeforeAfterDisplayMode.LeftRight;
                        break;

                    // BeforeOnly is not part of the cycle; the next run enters the cycle at
                    // LeftRight.
                    case BeforeAfterDisplayMode.BeforeOnly:
                        View.BeforeAfterDisplayMode = BeforeAfterDisplayMode.LeftRight;
                        break;

                    // Any other value leaves the mode unchanged.
                    default:
                        break;
                }
            }
        }
    }
}

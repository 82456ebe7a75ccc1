/*
 * Offers two layout choices, horizontal or vertical, for a content dialog's buttons.
 */
using Telranix.SolneVo.PhotoStudio.Controls.Buttons;

namespace Telranix.SolneVo.PhotoStudio.Controls;

public enum ContentDialogButtonsOrientation
{
    Horizontal,
    Vertical,
}

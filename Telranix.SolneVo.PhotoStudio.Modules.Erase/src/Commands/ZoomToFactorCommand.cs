using System.Globalization;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands;

/// <summary>
///     Command to resize image using a specified zoom level.
/// </summary>
public class ZoomToFactorCommand : EraseCommand
{
    #region Constructor

    public ZoomToFactorCommand(EraseViewModel vm)
        : base(vm)
    {
    }

    #endregion

    #region Overriden Methods

    /// <summary>
    ///     Execute command with parameter (zoomValue of ComboBox).
    /// </summary>
    /// <param name="parameter">Expect a double, or a string such as "0.5" or "1:2".</param>
    public override void Execute(object parameter)
    {
        // Parameter could be a string formatted with a ':'
        double zoom = double.NaN;
        // A double from a binding is used as is, with no parsing.
        if (parameter is double value)
        {
            zoom = value;
        }
        else if (parameter is string stringvalue)
        {
            // A ratio such as "1:2" gives 0.5; "3:1" gives 3.0.
            if (stringvalue.Contains(":"))
            {
                var splitted = stringvalue.Split(':');
                // Both sides must be integers; "1.5:2" or a missing side throws here rather than
                // being ignored.
                var nominator = int.Parse(splitted[0]);
                var denominator = int.Parse(splitted[1]);

                // The cast makes this floating division, so "1:2" is 0.5 and not 0; a zero
                // denominator yields infinity, not an exception.
                zoom = (double) nominator / denominator;
            }
            else
            {
                // Invariant culture keeps "0.5" readable where the system locale uses a comma as
                // decimal separator.
                zoom = double.Parse(stringvalue, CultureInfo.InvariantCulture);
            }
        }

        // Any other parameter type leaves zoom as NaN, so the command quietly does nothing.
        if (!double.IsNaN(zoom))
        {
            View.Artboard.ZoomToFactor(zoom);
        }
    }

    #endregion
}

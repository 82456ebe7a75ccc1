/*
 * Zooms the artboard to a factor given as a double, a ratio string such as "1:2", or a plain
 * number string; any other parameter leaves the zoom unchanged.
 */
using System;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Commands
{
    public class ZoomToFactorCommand : EditCommand
    {
        public ZoomToFactorCommand(EditViewModel vm)
			: base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            var zoomFactor = double.NaN;
            // Only a boxed double matches this branch; an int or float parameter is ignored.
            if (parameter is double)
            {
                zoomFactor = ((IConvertible)parameter).ToDouble(null);
            }
            else if (parameter is string)
            {
                var parameterString = ((IConvertible)parameter).ToString(null);
                if (parameterString.Contains(":"))
                {
                    // For example, "1:2" gives 1/2 = 0.5. Parts after the second are ignored, a
                    // non-integer part throws FormatException, and "1:0" gives positive infinity.
                    var split = parameterString.Split(new[] { ':' });
                    var a = int.Parse(split[0]);
                    var b = int.Parse(split[1]);

                    zoomFactor = (double)a / b;
                }
                else
                {
                    // For example, "1.5" parses to 1.5 whatever the current culture is; invalid
                    // text throws.
                    zoomFactor = double.Parse(parameterString, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            // NaN marks that no usable parameter was given.
            if (!double.IsNaN(zoomFactor))
            {
                ((SceneView)View).Artboard.ZoomToFactor(zoomFactor);
            }
        }
    }
}

/*
 * Turns its parameter into a zoom factor and publishes it with the navigator's zoom-to-factor
 * event.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Commands
{
    using System;
    using System.Globalization;

    using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
    using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
    using Prism.Events;
    using Prism.Ioc;

    public class ZoomToFactorCommand : RemoveBgCommand
    {
        public ZoomToFactorCommand(RemoveBackgroundViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            // NaN marks "no factor": a null, a boxed int or any other type leaves it unchanged,
            // and nothing is published.
            var factor = double.NaN;

            if (parameter is double)
            {
                factor = (double) parameter;
            }
            else if (parameter is string)
            {
                var strfactor = (string) parameter;
                // A ratio such as "1:2" gives 0.5; parts after the second are ignored, and "1:0"
                // gives infinity, which is still published.
                if (strfactor.Contains(":"))
                {
                    var values = strfactor.Split(new[] {':'});
                    var x = int.Parse(values[0]);
                    var y = int.Parse(values[1]);
                    factor = (double) x/y;
                }
                else
                {
                    // Invariant culture makes "1.5" read as 1.5 under any system locale.
                    factor = double.Parse(strfactor, CultureInfo.InvariantCulture);
                }
            }
            
            if (!double.IsNaN(factor))
            {
                ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ImageNavigatorZoomToFactorEvent>().Publish(factor);
            }
        }
    }
}

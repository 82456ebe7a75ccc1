/*
 * Publishes the image navigator's center event when run and ignores its parameter; the view model
 * passed in is only handed to the base command, and the aggregator is resolved from the global
 * container on each run.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Commands
{
    using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
    using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
    using Prism.Events;
    using Prism.Ioc;

    public class CenterCommand : RemoveBgCommand
    {
        public CenterCommand(RemoveBackgroundViewModel vm) : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ImageNavigatorCenterEvent>().Publish();
        }
    }
}

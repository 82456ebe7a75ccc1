/*
 * Publishes the image navigator's zoom-out event when run, ignoring its parameter.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Commands
{
    using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;
    using Prism.Events;
    using Prism.Ioc;

    public class ZoomOutCommand : RemoveBgCommand
    {
        public ZoomOutCommand(RemoveBackgroundViewModel vm) : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Overrides the base check and answers true for any parameter, including null.
            return true;
        }

        public override void Execute(object parameter)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<Core.AggregationEvents.ImageNavigatorZoomOutEvent>().Publish();
        }
    }
}

/*
 * Serves as the base for this module's commands, giving them typed access to the
 * background-removal view model, its default view and its document.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Commands
{
    using System;
    using Telranix.SolneVo.DesignSurface.Models;
    using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
    using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
    using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ViewModels;

    public class RemoveBgCommand : SceneCommand
    {
        public RemoveBgCommand(RemoveBackgroundViewModel vm) : base(vm) { }

        protected RemoveBackgroundViewModel ViewModel
        {
            // Each typed getter uses as, so it yields null when the object is of another type.
            get { return base.ViewModel as RemoveBackgroundViewModel; }
        }

        protected RemoveBackgroundView View
        {
            get { return ViewModel.DefaultView as RemoveBackgroundView; }
        }

        protected RemoveBackgroundDocument Document
        {
            get { return ViewModel.Document as RemoveBackgroundDocument; }
        }

        protected string UndoString
        {
            // Strips every "Command" from the class name; for example, ZoomInCommand gives
            // "ZoomIn".
            get { return GetType().Name.Replace("Command", ""); }
        }
    }
}

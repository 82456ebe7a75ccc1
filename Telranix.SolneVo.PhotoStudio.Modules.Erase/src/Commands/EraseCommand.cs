/*
 * Gives erase commands typed access to the erase view model, its default view, its document and
 * the designer's tool manager. The three commands below forward to the view's Artboard. Each
 * accessor reads through ViewModel again on every use, so nothing is cached, and a cast that
 * yields null makes later member access throw.
 */
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands
{
    public class EraseCommand : SceneCommand
    {
        public EraseCommand(EraseViewModel vm) : base(vm)
        {

        }

        protected new EraseViewModel ViewModel => base.ViewModel as EraseViewModel;

        protected EraseView View => ViewModel.DefaultView as EraseView;

        protected EraseDocument Document => ViewModel.Document;

        protected ToolManager ToolManager => ViewModel.DesignerContext.ToolManager;

        /// <summary>
        /// The type name with every "Command" removed; ZoomInCommand gives "ZoomIn".
        /// </summary>
        protected string UndoString => GetType().Name.Replace("Command", "");
    }

    public class ActualSizeCommand : EraseCommand
    {
        public ActualSizeCommand(EraseViewModel vm) : base(vm)
        {

        }

        public override void Execute(object parameter)
        {
            View.Artboard.ActualSize();
        }
    }

    public class CenterCommand : EraseCommand
    {
        public CenterCommand(EraseViewModel vm) : base(vm)
        {

        }

        public override void Execute(object parameter)
        {
            View.Artboard.CenterView();
        }
    }

    public class ZoomInCommand : EraseCommand
    {
        public ZoomInCommand(EraseViewModel vm) : base(vm)
        {

        }

        /// <summary>
        /// Disabled only while the zoom factor equals the maximum exactly; any other value,
        /// including one above the maximum, enables zooming in.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return View.Artboard.ZoomFactor != View.Artboard.MaxZoomFactor;
        }

        public override void Execute(object parameter)
        {
            View.Artboard.ZoomIn();
        }
    }
}

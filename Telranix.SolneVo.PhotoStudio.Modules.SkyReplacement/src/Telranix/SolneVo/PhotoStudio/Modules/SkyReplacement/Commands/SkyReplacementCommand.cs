/*
 * Defines the sky replacement command base class and the zoom commands built on it.
 * SkyReplacementCommand passes the view model to SceneCommand and re-derives, on each access, the
 * view model cast, its default view, document, settings, tool manager and an undo label from the
 * class name, for example "ZoomIn" for ZoomInCommand. Each zoom command reaches the artboard
 * through View and makes one artboard call in Execute. Some of them also override CanExecute to
 * check the zoom limits or whether zoom to fit is possible.
 */
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using Prism.Commands;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Commands
{
    public class SkyReplacementCommand : SceneCommand
    {
        public SkyReplacementCommand(SkyReplacementViewModel vm)
            : base(vm)
        {

        }

        #region Property ViewModel

        /// <summary>
        /// Gets the viewModel.
        /// </summary>
        protected SkyReplacementViewModel ViewModel => base.ViewModel as SkyReplacementViewModel;

        #endregion

        #region Property View

        /// <summary>
        /// Gets the View.
        /// </summary>
        protected SkyReplacementView View => ViewModel.DefaultView;

        #endregion View

        #region Property Document

        /// <summary>
        /// Gets the document.
        /// </summary>
        protected SkyReplacementDocument Document => ViewModel.Document;

        #endregion Property Document

        #region Property Settings

        /// <summary>
        /// Gets the setting.
        /// </summary>
        protected Models.Settings Settings => Document?.Settings;

        #endregion Property Settings

        #region Property ToolManager

        /// <summary>
        /// ViewModel uses "as", so it is null for a view model of another type; this property, View
        /// and Document would then throw, while Settings only guards against a null Document.
        /// </summary>
        protected ToolManager ToolManager => ViewModel.DesignerContext.ToolManager;

        #endregion Property ToolManager

        #region Property UndoString

        /// <summary>
        /// Gets the undo string
        /// </summary>
        protected string UndoString => GetType().Name.Replace("Command", "");

        #endregion UndoString
    }

    public class ZoomToFactorCommand : SkyReplacementCommand
    {
        public ZoomToFactorCommand(SkyReplacementViewModel vm)
            : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            // Try to double, then paste as a <int>:<int>:ratio, then string as double
            double zoomFactor = double.NaN;

            // Only a boxed double is used directly; a boxed int or other type leaves NaN, so
            // nothing happens.
            if (parameter is double)
            {
                zoomFactor = (double)parameter;
            }
            else if (parameter is string)
            {
                string sparam = (string)parameter;
                // For "1:2", split gives "1" and "2" and the factor is 1.0 / 2.0 = 0.5. Only the
                // first two parts are read, and int.Parse throws on non-integer text. "1:0" gives
                // positive infinity, while "0:0" gives NaN and is skipped.
                if (sparam.Contains(":"))
                {
                    string[] split = sparam.Split(':');
                    int xDimension = int.Parse(split[0]);
                    int yDimension = int.Parse(split[1]);
                    zoomFactor = (double)xDimension / (double)yDimension;
                }
                else
                {
                    // Invariant culture reads "1.5" as 1.5 whatever the system decimal separator
                    // is, and invalid text throws FormatException.
                    zoomFactor = double.Parse(sparam, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            // NaN means no usable factor, so a null parameter, an unsupported type or "0:0" leaves
            // the zoom unchanged.
            if (!double.IsNaN(zoomFactor))
            {
                View.Artboard.ZoomToFactor(zoomFactor);
            }
        }
    }

    public class ZoomInCommand : SkyReplacementCommand
    {
        public ZoomInCommand(SkyReplacementViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Uses exact double comparison, so the command is disabled only when the factor equals
            // the maximum exactly.
            return View.Artboard.ZoomFactor != View.Artboard.MaxZoomFactor;
        }

        public override void Execute(object parameter)
        {
            View.Artboard.ZoomIn();
        }
    }

    public class ZoomOutCommand : SkyReplacementCommand
    {
        public ZoomOutCommand(SkyReplacementViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Like ZoomIn, this is disabled only at exactly the minimum factor.
            return View.Artboard.ZoomFactor != View.Artboard.MinZoomFactor;
        }

        public override void Execute(object parameter)
        {
            View.Artboard.ZoomOut();
        }
    }

    public class ZoomToFitCommand : SkyReplacementCommand
    {
        public ZoomToFitCommand(SkyReplacementViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return View.Artboard.CanZoomToFit();
        }

        public override void Execute(object parameter)
        {
            View.Artboard.ZoomToFit();
        }
    }

    public class ZoomToFillCommand : SkyReplacementCommand
    {
        public ZoomToFillCommand(SkyReplacementViewModel vm)
            : base(vm)
        {
        }

        /// <summary>
        /// Has no CanExecute override, so its availability comes from SceneCommand.
        /// </summary>
        public override void Execute(object parameter)
        {
            View.Artboard.ZoomToFill();
        }
    }
}

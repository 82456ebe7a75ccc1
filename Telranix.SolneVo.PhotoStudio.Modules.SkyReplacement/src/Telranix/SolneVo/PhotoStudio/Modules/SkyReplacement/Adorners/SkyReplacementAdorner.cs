using Telranix.SolneVo.PhotoStudio.Core.Adorners;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using Telranix.SolneVo.DesignSurface.Tools;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Adorners
{
    /// <summary>
    /// Base class of tool adorners for sky replacement.
    /// </summary>
    public class SkyReplacementAdorner : AdornerBase
    {
        /// <summary>
        /// Base for sky replacement adorners. It resolves the view, view model, tool manager and
        /// zoom factor from the sky replacement view.
        /// </summary>
        public SkyReplacementAdorner(SkyReplacementView view, System.Windows.UIElement adornedElement)
            : base(view, adornedElement)
        {
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        protected SkyReplacementView View => (SkyReplacementView)base.View;

        /// <summary>
        /// Gets the viewModel.
        /// </summary>
        protected SkyReplacementViewModel ViewModel => (SkyReplacementViewModel)base.ViewModel;

        /// <summary>
        /// The tool manager is taken from the view model's designer context.
        /// </summary>
        protected override ToolManager ToolManager => ViewModel.DesignerContext.ToolManager;

        /// <summary>
        /// Gets zoom factor
        /// </summary>
        protected override double ZoomFactor => View.Artboard.ZoomFactor;
    }
}

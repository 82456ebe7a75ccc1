/*
 * Base adorner for the Erase module: it casts the shared view and view model to the Erase types
 * and supplies the tool manager and the artboard's zoom factor to AdornerBase.
 */
using System.Windows;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Core.Adorners;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Adorners;

public class EraseAdorner : AdornerBase
{
    #region Protected Properties

    /// <summary>
    /// A hard cast, so a view that is not an EraseView throws InvalidCastException when this
    /// property is read.
    /// </summary>
    protected EraseView View => (EraseView) base.View;

    protected EraseViewModel ViewModel => (EraseViewModel) base.ViewModel;

    protected override ToolManager ToolManager => ViewModel.DesignerContext.ToolManager;

    protected override double ZoomFactor => View.Artboard.ZoomFactor;

    #endregion

    #region Constructor

    public EraseAdorner(EraseView view, UIElement adornedElement)
        : base(view, adornedElement)
    {
    }

    #endregion
}

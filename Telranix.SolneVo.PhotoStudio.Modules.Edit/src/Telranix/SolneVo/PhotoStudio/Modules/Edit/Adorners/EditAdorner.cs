/*
 * Gives the edit module's adorners typed access to its view and view model. It takes the tool
 * manager from the view model's designer context and the zoom factor from the view's artboard.
 */
using System.Windows;
using Telranix.SolneVo.PhotoStudio.Core.Adorners;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Adorners;

public class EditAdorner : AdornerBase
{
    public EditAdorner(EditView view, UIElement adornedElement) : base(view, adornedElement)
    {
    }

    protected EditView View
    {
        get
        {
            // The cast throws if base.View holds a type other than EditView.
            return (EditView)base.View;
        }
    }

    protected EditViewModel ViewModel
    {
        get
        {
            return (EditViewModel)base.ViewModel;
        }
    }

    protected override DesignSurface.Tools.ToolManager ToolManager
    {
        get
        {
            // Tool changes seen by subclasses come from this editor's designer context.
            return ViewModel.DesignerContext.ToolManager;
        }
    }

    protected override double ZoomFactor
    {
        get
        {
            // The zoom follows the artboard's current zoom.
            return View.Artboard.ZoomFactor;
        }
    }
}

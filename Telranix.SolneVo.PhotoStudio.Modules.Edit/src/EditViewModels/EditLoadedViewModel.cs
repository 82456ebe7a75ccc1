/*
 * Ties the generic loaded/unloaded view model base to the edit document, edit view and edit view
 * model types, and only passes the view service on to that base.
 */
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;

namespace EditViewModels;

sealed class EditLoadedViewModel : PhotoStudioLoadedUnloadedViewModel<EditDocument, EditView, EditViewModel>
{
    public EditLoadedViewModel(IViewService viewService) : base(viewService)
    {
    }
}

/*
 * Ties the sky replacement document, its view and its view model to the shared loaded/unloaded
 * view model base, adding no behavior beyond passing the view service to that base.
 */
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using Telranix.SolneVo.Documents;

namespace Licensing
{
	internal sealed class SkyReplacementDocumentViewModel : PhotoStudioLoadedUnloadedViewModel<SkyReplacementDocument, SkyReplacementView, Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels.SkyReplacementViewModel>
	{
		public SkyReplacementDocumentViewModel(IViewService viewService)
			: base(viewService)
		{
		}
	}
}

/*
 * Base for the photomontage module's commands, exposing the view model, its document and its
 * default view under their photomontage types.
 */
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

public class PhotomontageCommand : SceneCommand
{
	protected PhotomontageDocument Document => ViewModel.Document;

	protected new PhotomontageViewModel ViewModel => base.ViewModel as PhotomontageViewModel;

	protected PhotomontageView View => ((Telranix.SolneVo.DesignSurface.ViewModels.SceneViewModel)ViewModel).DefaultView as PhotomontageView;

	/// <summary>
	/// Removes every "Command" substring from the runtime type name, so a MatchWidthCommand
	/// instance yields "MatchWidth".
	/// </summary>
	protected string UndoString => GetType().Name.Replace("Command", "");

	public PhotomontageCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}
}

using System;
using System.Linq;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

/// <summary>
/// Base for commands that change the selected elements: enabled while at least one selected
/// element passes IsSelectedElementValid.
/// </summary>
public class FormatSelectedObjectsCommand : PhotomontageCommand
{
	public FormatSelectedObjectsCommand(PhotomontageViewModel vm)
		: base(vm)
	{
		vm.SelectionChanged += OnSelectionChanged;
	}

	private void OnSelectionChanged(object sender, EventArgs e)
	{
		OnCanExecuteChanged();
	}

	protected override void DisposeManagedResources()
	{
		ViewModel.SelectionChanged -= OnSelectionChanged;
		base.DisposeManagedResources();
	}

	/// <summary>
	/// Whether the command would change this selected element.
	/// </summary>
	protected virtual bool IsSelectedElementValid(SceneElement sceneNode)
	{
		return true;
	}

	public override bool CanExecute(object parameter)
	{
		if (!base.CanExecute(parameter))
			return false;
		return ViewModel.ElementSelectionSet.Selection.Any(IsSelectedElementValid);
	}
}

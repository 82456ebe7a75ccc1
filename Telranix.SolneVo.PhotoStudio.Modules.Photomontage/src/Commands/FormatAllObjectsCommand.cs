using System;
using System.Linq;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

/// <summary>
/// Base for commands that change every element of the page: enabled while the page has at least
/// one element that passes IsElementValid.
/// </summary>
public class FormatAllObjectsCommand : PhotomontageCommand
{
	public FormatAllObjectsCommand(PhotomontageViewModel vm)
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
	/// Whether the command would change this element of the page.
	/// </summary>
	protected virtual bool IsElementValid(SceneElement sceneNode)
	{
		return true;
	}

	public override bool CanExecute(object parameter)
	{
		if (!base.CanExecute(parameter))
			return false;
		ContainerElement root = ViewModel.ViewRoot;
		return root != null && root.GetChildren().Any(IsElementValid);
	}
}

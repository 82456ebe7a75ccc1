/*
 * Sets the cutout-placeholder flag on the selected elements, or clears it when a subclass
 * overrides Placeholder to false, and records every change in one undoable transaction.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

public class SetPlaceholderCommand : FormatSelectedObjectsCommand
{
	public virtual bool Placeholder => true;

	public SetPlaceholderCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}

	protected override bool IsSelectedElementValid(SceneElement sceneNode)
	{
		Base2DElement base2DElement = sceneNode as Base2DElement;
		if (base2DElement != null)
		{
			// An element qualifies only when its flag differs from the target and it can be
			// locked. With Placeholder true, an element that is already marked is rejected.
			return base2DElement.IsCutoutPlaceholder == !Placeholder && sceneNode.CanLock;
		}
		return false;
	}

	protected virtual string UndoDescription => StringTable.UndoUnit_SetPlaceholder;

	public override void Execute(object parameter)
	{
		SceneElementSelectionSet elementSelectionSet = ((SceneViewModel)ViewModel).ElementSelectionSet;
		using ISceneEditTransaction sceneEditTransaction = ((Telranix.SolneVo.DesignSurface.Models.SceneDocument)ViewModel.Document).CreateEditTransaction(UndoDescription);
		foreach (Base2DElement item in ((SelectionSet<SceneElement, SceneElementOrderedCollection>)elementSelectionSet).Selection)
		{
			// Execute adds a unit for each selected element whose CanHide is true, and each unit
			// changes IsCutoutPlaceholder from its current value to Placeholder.
			if (item.CanHide)
			{
				sceneEditTransaction.AddUndoUnit(new Telranix.SolneVo.DesignSurface.ViewModels.PropertyDictionaryChangeUndoUnit((Telranix.SolneVo.DesignSurface.ViewModels.SceneViewModel)ViewModel, item.DocumentNode, "IsCutoutPlaceholder", item.IsCutoutPlaceholder, Placeholder));
			}
		}
		sceneEditTransaction.Commit(true);
	}
}

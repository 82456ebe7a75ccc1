using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

/// <summary>
/// Locks the selected elements; UnlockCommand reuses it with Lock false.
/// </summary>
public class LockCommand : FormatSelectedObjectsCommand
{
	public virtual bool Lock => true;

	protected virtual string UndoDescription => StringTable.UndoUnit_LockObjects;

	public LockCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}

	/// <summary>
	/// Only elements whose lock differs from the target and that can be locked count.
	/// </summary>
	protected override bool IsSelectedElementValid(SceneElement sceneNode)
	{
		return sceneNode.IsLocked == !Lock && sceneNode.CanLock;
	}

	/// <summary>
	/// All changes go into one transaction, so one undo restores every element.
	/// </summary>
	public override void Execute(object parameter)
	{
		using ISceneEditTransaction transaction = ViewModel.Document.CreateEditTransaction(UndoDescription);
		foreach (SceneElement element in ViewModel.ElementSelectionSet.Selection)
		{
			if (IsSelectedElementValid(element))
			{
				transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "IsLocked", element.IsLocked, Lock));
			}
		}
		transaction.Commit(true);
		ViewModel.RefreshSelection();
	}
}

/// <summary>
/// Same as LockCommand, with the target lock set to false and its own undo text.
/// </summary>
public class UnlockCommand : LockCommand
{
	public override bool Lock => false;

	protected override string UndoDescription => StringTable.UndoUnit_UnlockObjects;

	public UnlockCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}
}

/// <summary>
/// Locks every element of the page; UnlockAllCommand reuses it with Lock false.
/// </summary>
public class LockAllCommand : FormatAllObjectsCommand
{
	public virtual bool Lock => true;

	protected virtual string UndoDescription => StringTable.UndoUnit_LockAllObjects;

	public LockAllCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}

	protected override bool IsElementValid(SceneElement sceneNode)
	{
		return sceneNode.IsLocked == !Lock && sceneNode.CanLock;
	}

	public override void Execute(object parameter)
	{
		using ISceneEditTransaction transaction = ViewModel.Document.CreateEditTransaction(UndoDescription);
		foreach (SceneElement element in ViewModel.ViewRoot.GetChildren())
		{
			if (IsElementValid(element))
			{
				transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "IsLocked", element.IsLocked, Lock));
			}
		}
		transaction.Commit(true);
		ViewModel.RefreshSelection();
	}
}

/// <summary>
/// Same as LockAllCommand, with the target lock set to false and its own undo text.
/// </summary>
public class UnlockAllCommand : LockAllCommand
{
	public override bool Lock => false;

	protected override string UndoDescription => StringTable.UndoUnit_UnlockAllObjects;

	public UnlockAllCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}
}

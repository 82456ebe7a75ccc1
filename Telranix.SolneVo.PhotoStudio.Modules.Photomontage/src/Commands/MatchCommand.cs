/*
 * Resizes each selected element other than the primary selection so that its width, its height or
 * both equal the primary's, all as one undoable edit. Subclasses choose the target size through
 * GetSize and name the edit through UndoDescription. The command re-raises its can-execute change
 * on each selection change and unhooks that handler when its managed resources are disposed.
 */
using System;
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

public abstract class MatchCommand : PhotomontageCommand
{
	protected abstract Size GetSize(Base2DElement element, Size primarySize);

	protected abstract string UndoDescription { get; }

	public MatchCommand(PhotomontageViewModel vm)
		: base(vm)
	{
		((SceneViewModel)vm).SelectionChanged += new EventHandler(OnSelectionChanged);
	}

	private void OnSelectionChanged(object sender, EventArgs e)
	{
		OnCanExecuteChanged();
	}

	protected override void DisposeManagedResources()
	{
		((SceneViewModel)ViewModel).SelectionChanged -= new EventHandler(OnSelectionChanged);
		base.DisposeManagedResources();
	}

	public override bool CanExecute(object parameter)
	{
		if (!base.CanExecute(parameter))
		{
			return false;
		}
		// At least two elements must be selected: the primary plus one or more to resize.
		return ((SelectionSet<Telranix.SolneVo.DesignSurface.ViewModels.SceneElement, SceneElementOrderedCollection>)((SceneViewModel)ViewModel).ElementSelectionSet).Count >= 2;
	}

	public override void Execute(object parameter)
	{
		Base2DElement primaryElement = ((SelectionSet<Telranix.SolneVo.DesignSurface.ViewModels.SceneElement, SceneElementOrderedCollection>)((SceneViewModel)ViewModel).ElementSelectionSet).PrimarySelection as Base2DElement;
		Size primarySize = new Size(primaryElement.Width, primaryElement.Height);
		// One transaction holds every change, so a single undo reverts the whole match, and the
		// finally block disposes the transaction even if a step throws before Commit.
		ISceneEditTransaction sceneEditTransaction = ((Telranix.SolneVo.DesignSurface.Models.SceneDocument)ViewModel.Document).CreateEditTransaction(UndoDescription);
		try
		{
			foreach (Base2DElement item in ((SelectionSet<Telranix.SolneVo.DesignSurface.ViewModels.SceneElement, SceneElementOrderedCollection>)((SceneViewModel)ViewModel).ElementSelectionSet).Selection)
			{
				if (item != primaryElement)
				{
					Size size = GetSize(item, primarySize);
					// Both units are added even when a dimension keeps its value: with a 200x100
					// primary and a 50x80 item, MatchWidth adds Width 50 to 200 and Height 80 to
					// 80.
					sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, item.DocumentNode, "Width", item.Width, size.Width));
					sceneEditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, item.DocumentNode, "Height", item.Height, size.Height));
				}
			}
			sceneEditTransaction.Commit(true);
		}
		finally
		{
			if (sceneEditTransaction != null)
			{
				((IDisposable)sceneEditTransaction).Dispose();
			}
		}
		((SceneViewModel)ViewModel).RefreshSelection();
	}
}

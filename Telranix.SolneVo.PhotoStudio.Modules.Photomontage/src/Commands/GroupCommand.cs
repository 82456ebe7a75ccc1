using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

/// <summary>
/// Puts the selected elements of one container into a new group that covers their bounds. The
/// group takes the place of the top-most element in the stacking order, and the elements keep
/// their place on the page.
/// </summary>
public class GroupCommand : PhotomontageCommand
{
	public GroupCommand(PhotomontageViewModel vm)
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
	/// Enabled for two or more unlocked 2D elements sharing one parent.
	/// </summary>
	public override bool CanExecute(object parameter)
	{
		if (!base.CanExecute(parameter))
			return false;
		List<SceneElement> selection = ViewModel.ElementSelectionSet.Selection.ToList();
		return selection.Count > 1
			&& selection.All(e => e is Base2DElement && !e.IsLocked && e.ParentNode != null && e.ParentNode == selection[0].ParentNode);
	}

	public override void Execute(object parameter)
	{
		SceneElement parent = ViewModel.ElementSelectionSet.PrimarySelection.ParentNode;
		List<Base2DElement> elements = ViewModel.ElementSelectionSet.Selection.OfType<Base2DElement>().OrderBy(e => parent.Children.IndexOf(e)).ToList();
		Rect bounds = Rect.Empty;
		foreach (Base2DElement element in elements)
			bounds.Union(element.GetBoundsInParent());

		var groupNode = new GroupDocumentNode
		{
			Width = bounds.Width,
			Height = bounds.Height
		};
		groupNode.RenderTransform.TranslationX = bounds.X;
		groupNode.RenderTransform.TranslationY = bounds.Y;

		using ISceneEditTransaction transaction = ViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Group);
		ViewModel.ElementSelectionSet.Clear(true);
		// Removed from the top down, so every index is still valid when it is used.
		int insertIndex = parent.Children.IndexOf(elements[elements.Count - 1]) - (elements.Count - 1);
		for (int i = elements.Count - 1; i >= 0; i--)
		{
			Base2DElement element = elements[i];
			transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ViewModel, parent.DocumentNode, parent.Children.IndexOf(element), element.DocumentNode, null));
		}
		transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ViewModel, parent.DocumentNode, insertIndex, null, groupNode));
		for (int i = 0; i < elements.Count; i++)
		{
			Base2DElement element = elements[i];
			// Inside the group the element is placed relative to the group's corner.
			transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "TranslationX", element.TranslationX, element.TranslationX - bounds.X));
			transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, element.DocumentNode, "TranslationY", element.TranslationY, element.TranslationY - bounds.Y));
			transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ViewModel, groupNode, i, null, element.DocumentNode));
		}
		ViewModel.ElementSelectionSet.SetSelection(ViewModel.GetSceneElement(groupNode));
		transaction.Commit(true);
	}
}

/// <summary>
/// Moves the children of the selected groups back into the groups' container, in the groups'
/// place, keeping their place on the page, and removes the groups.
/// </summary>
public class UngroupCommand : PhotomontageCommand
{
	public UngroupCommand(PhotomontageViewModel vm)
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

	public override bool CanExecute(object parameter)
	{
		if (!base.CanExecute(parameter))
			return false;
		return ViewModel.ElementSelectionSet.Selection.Any(e => e is GroupElement && !e.IsLocked);
	}

	public override void Execute(object parameter)
	{
		List<GroupElement> groups = ViewModel.ElementSelectionSet.Selection.OfType<GroupElement>().Where(g => !g.IsLocked).ToList();
		var newSelection = new List<SceneElement>();
		using ISceneEditTransaction transaction = ViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Ungroup);
		ViewModel.ElementSelectionSet.Clear(true);
		foreach (GroupElement group in groups)
		{
			SceneElement parent = group.ParentNode;
			int index = parent.Children.IndexOf(group);
			System.Windows.Media.Matrix groupTransform = group.GetEffectiveRenderTransform();
			List<Base2DElement> children = group.GetChildren().OfType<Base2DElement>().ToList();
			for (int i = children.Count - 1; i >= 0; i--)
				transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ViewModel, group.DocumentNode, i, children[i].DocumentNode, null));
			transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ViewModel, parent.DocumentNode, index, group.DocumentNode, null));
			for (int i = 0; i < children.Count; i++)
			{
				Base2DElement child = children[i];
				// The child's transform is composed with the group's, so it stays where it was.
				System.Windows.Media.Matrix effective = child.GetEffectiveRenderTransform() * groupTransform;
				Point origin = child.GetRenderTransformOriginInElementCoordinates();
				transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ViewModel, child.DocumentNode, "RenderTransform", child.RenderTransform, new System.Windows.Media.MatrixTransform(TranslateAboutOrigin(effective, origin))));
				transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ViewModel, parent.DocumentNode, index + i, null, child.DocumentNode));
				newSelection.Add(child);
			}
		}
		if (newSelection.Count > 0)
			ViewModel.ElementSelectionSet.SetSelection(newSelection, newSelection[newSelection.Count - 1]);
		transaction.Commit(true);
	}

	/// <summary>
	/// Turns a transform about the element's corner into the render transform that gives the same
	/// placement when applied about origin.
	/// </summary>
	private static System.Windows.Media.Matrix TranslateAboutOrigin(System.Windows.Media.Matrix effective, Point origin)
	{
		System.Windows.Media.Matrix result = effective;
		result.TranslatePrepend(origin.X, origin.Y);
		result.Translate(-origin.X, -origin.Y);
		return result;
	}
}

/*
 * Extends selection scaling so that elements are not shrunk below their own stroke, and so that
 * text and shapes scale their features along with the box. Initialize adds per-element bookkeeping
 * on top of the base start state. ApplyScale first calls ComputeTargetSizes, which may lower or
 * pin the requested scale for the whole selection and returns each element's new size. It then
 * builds each element's transform from its start matrix so that the element's origin scales about
 * the drag origin. Finally it writes that transform with the new size and records undoable changes
 * to text XAML, padding and border, or to shape stroke thickness.
 */
using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace PhotomontageSupport
{
	internal class ElementScaleBehavior : Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.ScaleElementsBehavior
	{
		private Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, bool> saveStrokeThicknesses;
		private Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, bool> elementScaleFeatures;
		private Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, System.Windows.Rect> childRects;
		private Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.LayoutFlags> restoreLayouts;
		private Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, System.CanonicalDecomposition> startDecompositions;
		public ElementScaleBehavior(Telranix.SolneVo.DesignSurface.Tools.ToolBehaviorContext context)
			: base(context)
		{
			saveStrokeThicknesses = new Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, bool>();
			elementScaleFeatures = new Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, bool>();
			childRects = new Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, System.Windows.Rect>();
			restoreLayouts = new Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.LayoutFlags>();
			startDecompositions = new Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, System.CanonicalDecomposition>();
		}

		protected override void Initialize()
		{
			// The base fills StartTransformsDictionary, which the loop reads for
			// startDecompositions, so this call must come first.
			base.Initialize();
			foreach (Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement element in base.EditingElementSet.Selection)
			{
				saveStrokeThicknesses[element] = true;
				elementScaleFeatures[element] = true;
				restoreLayouts[element] = Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.LayoutFlags.Size;
				childRects[element] = this.GetChildRect(element);
				startDecompositions[element] = new(base.StartTransformsDictionary[element]);
			}
		}

		/// <summary>
		/// Returns each element's target size and may change the caller's scale through ref.
		/// Whenever the scale changes, the loop restarts from the first element, so every stored
		/// size uses the final scale and later entries overwrite earlier ones.
		/// </summary>
		private Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, System.Windows.Size> ComputeTargetSizes(ref System.Windows.Vector scale)
		{
			var targetSizes = new Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, System.Windows.Size>();
			var absoluteScale = new System.Windows.Vector(System.Math.Abs(scale.X), System.Math.Abs(scale.Y));
			bool widthScaleLocked = false;
			bool heightScaleLocked = false;
			int index = 0;
			while (index < base.EditingElementSet.Selection.Count)
			{
				Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement base2DElement = base.EditingElementSet.Selection[index];
				System.Windows.Rect startBounds = base.StartBoundsDictionary[base2DElement];
				var size = default(System.Windows.Size);
				// An element with no start width, when TestFlags matches Left|Right, takes the
				// pointer's horizontal travel as its width, since any scale of zero stays zero,
				// e.g. start x 10 and current x 35 give 25.
				bool zeroWidth = System.Math.Abs(startBounds.Width) < 1E-06;
				bool zeroHeight = System.Math.Abs(startBounds.Height) < 1E-06;
				if (zeroWidth && TestFlags(Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.Left | Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.Right))
				{
					size.Width = System.Math.Abs(base.CurrentPointerPosition.X - base.StartPointerPosition.X);
				}
				else
				{
					size.Width = startBounds.Width * absoluteScale.X;
				}
				if (zeroHeight && TestFlags(Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.Top | Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.Bottom))
				{
					size.Height = System.Math.Abs(base.CurrentPointerPosition.Y - base.StartPointerPosition.Y);
				}
				else
				{
					size.Height = startBounds.Height * absoluteScale.Y;
				}
				double computedStrokeThickness = Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.Base2DElementExtensions.GetComputedStrokeThickness(base2DElement);
				bool restart;
				// If an element already starts thinner than its stroke, its thin side keeps its
				// start size. The scale on that axis is pinned to 1 for the whole selection.
				// Each lock flag lets this happen at most once per axis, which bounds the number
				// of restarts.
				if (startBounds.Width < computedStrokeThickness || startBounds.Height < computedStrokeThickness)
				{
					restart = false;
					// Pinning keeps the thin side at its start size, e.g. a 2-high line with
					// stroke 3 keeps height 2 and the Y scale becomes 1 for every element.
					if (!heightScaleLocked && startBounds.Height < computedStrokeThickness)
					{
						scale.Y = 1.0;
						absoluteScale.Y = 1.0;
						heightScaleLocked = true;
						restart = true;
						size.Height = startBounds.Height;
					}
					if (!widthScaleLocked && startBounds.Width < computedStrokeThickness)
					{
						scale.X = 1.0;
						absoluteScale.X = 1.0;
						widthScaleLocked = true;
						restart = true;
						size.Width = startBounds.Width;
					}
				}
				else if (size.Width >= computedStrokeThickness && size.Height >= computedStrokeThickness)
				{
					restart = false;
				}
				else
				{
					if (!widthScaleLocked && size.Width < computedStrokeThickness)
					{
						// The scale is lowered just enough to keep this element 0.1 past its
						// stroke, capped at 1. For example, width 50, stroke 4 and a requested
						// 0.05 (2.5 wide) give 4.1/50 = 0.082.
						scale.X = System.Math.Min(1.0, (computedStrokeThickness + 0.1) / startBounds.Width);
						absoluteScale.X = System.Math.Abs(scale.X);
					}
					if (!heightScaleLocked && size.Height < computedStrokeThickness)
					{
						scale.Y = System.Math.Min(1.0, (computedStrokeThickness + 0.1) / startBounds.Height);
						absoluteScale.Y = System.Math.Abs(scale.Y);
					}
					restart = true;
				}
				if (restart)
				{
					// Setting -1 means the increment below restarts the pass at element 0.
					index = -1;
				}
				else
				{
					targetSizes[base2DElement] = size;
				}
				index++;
			}
			return targetSizes;
		}

		protected override void ApplyScale(System.Windows.Vector scale, System.Windows.Point origin)
		{
			var targetSizes = this.ComputeTargetSizes(ref scale);
			// The signs are read after ComputeTargetSizes, which may have replaced a negative
			// scale with a positive one.
			var flipSigns = new System.Windows.Vector((scale.X < 0.0) ? (-1) : 1, (scale.Y < 0.0) ? (-1) : 1);
			Matrix startSharedTransform = this.StartSharedTransform;
			Matrix inverseSharedTransform = startSharedTransform.SafeInverse();
			foreach (Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement base2DElement in base.EditingElementSet.Selection)
			{
				double width = targetSizes[base2DElement].Width;
				double height = targetSizes[base2DElement].Height;
				System.Windows.Rect startBounds = base.StartBoundsDictionary[base2DElement];
				System.Windows.Point renderTransformOrigin = base2DElement.RenderTransformOrigin;
				// The element's render origin in its own coordinates, found from the start bounds
				// and the relative RenderTransformOrigin.
				var renderOrigin = new System.Windows.Point(startBounds.X + startBounds.Width * renderTransformOrigin.X, startBounds.Y + startBounds.Height * renderTransformOrigin.Y);
				Matrix elementToElements = base.ElementToElementsTransformDictionary[base2DElement];
				var pivotTranslation = default(Matrix);
				pivotTranslation.Translate(-origin.X, -origin.Y);
				// The origin is moved into the set's space relative to the drag origin and scaled
				// there. The difference is how far it must travel, e.g. 40 right of the origin at
				// scale 1.5 moves 20.
				System.Windows.Point pivotRelativePoint = (elementToElements * pivotTranslation).Transform(renderOrigin);
				System.Windows.Vector originShift = new System.Windows.Point(pivotRelativePoint.X * scale.X, pivotRelativePoint.Y * scale.Y) - pivotRelativePoint;
				// Resizing around a relative origin shifts where that origin falls inside the box,
				// e.g. width 100 to 150 with origin 0.5 gives 25; this shift is subtracted from
				// the translation.
				var sizeShift = new System.Windows.Vector((width - startBounds.Width) * renderTransformOrigin.X, (height - startBounds.Height) * renderTransformOrigin.Y);
				var translationDelta = originShift * startSharedTransform - sizeShift;
				Matrix startTransform = base.StartTransformsDictionary[base2DElement];
				// The start matrix is placed between the inverse scale and a scale about its own
				// offset, so its linear part is conjugated by the scale while its offset stays
				// put; the movement comes from translationDelta.
				Matrix scaledTransform = default(Matrix);
				scaledTransform.Scale(scale.X, scale.Y);
				scaledTransform = scaledTransform.SafeInverse();
				scaledTransform = scaledTransform * startTransform * inverseSharedTransform;
				var startOffset = new System.Windows.Vector(startTransform.OffsetX, startTransform.OffsetY) * inverseSharedTransform;
				scaledTransform.ScaleAt(scale.X, scale.Y, startOffset.X, startOffset.Y);
				var canonicalDecomposition = new System.CanonicalDecomposition(scaledTransform * startSharedTransform);
				// Mirroring is carried by the signs of the decomposition's scale, because the
				// written size is always built from absolute scales.
				canonicalDecomposition.ScaleX *= flipSigns.X;
				canonicalDecomposition.ScaleY *= flipSigns.Y;
				canonicalDecomposition.Translation += translationDelta;
				base.UpdateElementTransform(base2DElement, canonicalDecomposition, Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.TransformFlags.All, new System.Windows.Size(width, height), Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.LayoutFlags.Size);
				// Features follow the smaller absolute scale, e.g. scales 2 and 0.5 scale font
				// sizes, padding, borders and strokes by 0.5.
				double featureScale = System.Math.Min(System.Math.Abs(scale.X), System.Math.Abs(scale.Y));
				bool scaleContent = this.scaleFeatures;
				var richTextElement = base2DElement as Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.RichTextElement;
				if (richTextElement != null)
				{
					// Font sizes are derived from the start XAML rather than the current XAML, so
					// repeated drag steps don't compound; AdjustFontSize is given fixed limits as
					// its last two arguments.
					string newXaml = scaleContent ? Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls.TextControl.AdjustFontSize(this.StartFormattedTextsDictionary[base2DElement], featureScale, Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls.PropertyValueAction.ScaleValue, 0.0033333333333333335, 1638.0) : this.StartFormattedTextsDictionary[base2DElement];
					System.Windows.Thickness newPadding = this.StartPaddingsDictionary[base2DElement].Scale((!scaleContent) ? 1.0 : featureScale);
					System.Windows.Thickness newBorderThickness = this.StartBorderThicknessesDictionary[base2DElement].Scale((!scaleContent) ? 1.0 : featureScale);
					// Each drag step adds undo units to the edit transaction, with the element's
					// current value as the old value.
					base.EditTransaction.AddUndoUnit(new Telranix.SolneVo.DesignSurface.ViewModels.PropertyDictionaryChangeUndoUnit(base.ActiveViewModel, richTextElement.DocumentNode, "Xaml", richTextElement.Xaml, newXaml));
					base.EditTransaction.AddUndoUnit(new Telranix.SolneVo.DesignSurface.ViewModels.PropertyDictionaryChangeUndoUnit(base.ActiveViewModel, richTextElement.DocumentNode, "Padding", richTextElement.Padding, newPadding));
					base.EditTransaction.AddUndoUnit(new Telranix.SolneVo.DesignSurface.ViewModels.PropertyDictionaryChangeUndoUnit(base.ActiveViewModel, richTextElement.DocumentNode, "BorderThickness", richTextElement.BorderThickness, newBorderThickness));
				}
				else
				{
					Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.ShapeElement shapeElement = base2DElement as Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.ShapeElement;
					if (shapeElement != null)
					{
						double newStrokeThickness = base.StartStrokeThicknessesDictionary[base2DElement] * ((!scaleContent) ? 1.0 : featureScale);
						base.EditTransaction.AddUndoUnit(new Telranix.SolneVo.DesignSurface.ViewModels.PropertyDictionaryChangeUndoUnit(base.ActiveViewModel, shapeElement.DocumentNode, "StrokeThickness", shapeElement.StrokeThickness, newStrokeThickness));
					}
				}
			}
			base.EditingElementSet.Update();
		}

		protected override bool OnDragEnd(System.Windows.Point dragStartPosition, System.Windows.Point dragEndPosition)
		{
			return base.OnDragEnd(dragStartPosition, dragEndPosition);
		}
	}
}

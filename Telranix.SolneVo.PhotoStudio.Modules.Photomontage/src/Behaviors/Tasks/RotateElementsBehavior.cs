/*
 * Rotates every element of a selection together about the set's shared pivot. Initialize, called
 * from button down, records the set's start rotation, bounds, relative origin and pivot, plus each
 * element's start transform and the matrix from the set to that element. ApplyRotation turns the
 * snapped total into a change since the start and applies it to a clone of each element's start
 * transform, about the shared pivot expressed in that element's coordinates. It then sets the
 * set's box angle and, when the elements' rotations differ, moves the set's relative render origin
 * so that the pivot stays at the same point.
 */
using System.Collections.Generic;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks
{
	public sealed class RotateElementsBehavior : Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.RotateBehavior
	{
		private Rect startBounds;
		private System.Windows.Point startOriginInElementCoordinates;
		private System.Windows.Point startRenderTransformOrigin;
		private System.CanonicalDecomposition startRenderTransform;
		private Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, System.CanonicalTransform> startTransforms;
		private Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, Matrix> setToElementTransforms;
		public RotateElementsBehavior(Telranix.SolneVo.DesignSurface.Tools.ToolBehaviorContext ctx)
			: base(ctx)
		{
			startTransforms = new Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, System.CanonicalTransform>();
			setToElementTransforms = new Dictionary<Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement, Matrix>();
		}

		protected override void Initialize()
		{
			System.CanonicalDecomposition renderTransform = base.EditingElementSet.RenderTransform;
			// Replaces the base's start angle with the set's own rotation, so totals are measured
			// in the set's frame; ApplyRotation subtracts the same start angle again.
			base.UnsnappedAngle = renderTransform.RotationAngle;
			startBounds = base.EditingElementSet.BoundsInParent;
			startRenderTransformOrigin = base.EditingElementSet.RenderTransformOrigin;
			startRenderTransform = renderTransform;
			startOriginInElementCoordinates = base.EditingElementSet.RenderTransformOriginInElementCoordinates;
			foreach (Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement element in base.EditingElementSet.Selection)
			{
				// These start transforms are cloned on every drag step in ApplyRotation, so
				// successive steps never compound.
				startTransforms[element] = new System.CanonicalTransform(element.GetComputedRenderTransform(false));
				setToElementTransforms[element] = base.EditingElementSet.GetTransformFromElementSetToElement(element);
			}
		}

		protected override void ApplyRotation(double angle)
		{
			// Turns the absolute snapped angle into the change since button down, e.g. a set at
			// 30° dragged to 45° rotates each element by 15°.
			angle -= startRenderTransform.RotationAngle;
			foreach (Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels.Base2DElement e in base.EditingElementSet.Selection)
			{
				Matrix setToElement = setToElementTransforms[e];
				System.Windows.Point renderTransformOriginInElementCoordinates = e.GetRenderTransformOriginInElementCoordinates();
				// The set's start pivot is mapped into the element and then expressed relative to
				// the element's own render-transform origin.
				System.Windows.Point pivot = startOriginInElementCoordinates * setToElement;
				pivot = new System.Windows.Point(pivot.X - renderTransformOriginInElementCoordinates.X, pivot.Y - renderTransformOriginInElementCoordinates.Y);
				pivot = Telranix.Core.RoundingHelper.RoundPosition(pivot);
				System.CanonicalTransform canonicalTransform = (System.CanonicalTransform)startTransforms[e].Clone();
				canonicalTransform.ApplyRotation(angle, pivot);
				// Only rotation and translation are written; the element's scale and size are not
				// touched by this call.
				base.UpdateElementTransform(e, canonicalTransform, Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.TransformFlags.Rotation | Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.TransformFlags.TranslationX | Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.TransformFlags.TranslationY, default(System.Windows.Size), Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.LayoutFlags.None);
			}
			// The box angle is the change multiplied by the set's ScaleX and ScaleY, so a single
			// negative scale turns the box the other way.
			base.EditingElementSet.BoundingBoxRotationAngle = angle * base.EditingElementSet.RenderTransform.ScaleX * base.EditingElementSet.RenderTransform.ScaleY;
			if (!base.EditingElementSet.HasHomogeneousRotation)
			{
				System.Windows.Vector newRotationOriginShift = new System.Windows.Vector(0.0, 0.0);
				Rect boundsInParent = base.EditingElementSet.BoundsInParent;
				Rect initialBounds = startBounds;
				System.Windows.Point zeroPoint = new System.Windows.Point(0.0, 0.0);
				// The start origin's absolute point is the start top-left plus the relative origin
				// times the start size. Subtracting the new top-left and dividing by the new size
				// gives that same point as a fraction of the new bounds. For example, origin 0.5
				// on a 100-wide box at x 0 that grows to 120 wide from x -10 gives (0 + 50 + 10) /
				// 120 = 0.5.
				System.Windows.Vector originOffset = new System.Windows.Point(startRenderTransformOrigin.X * initialBounds.Width, startRenderTransformOrigin.Y * initialBounds.Height) - zeroPoint;
				System.Windows.Vector originShift = (startBounds.TopLeft + originOffset) - boundsInParent.TopLeft;
				originShift += newRotationOriginShift;
				originShift.X /= boundsInParent.Width;
				originShift.Y /= boundsInParent.Height;
				System.Windows.Point newOrigin = Telranix.Core.RoundingHelper.RoundPosition(zeroPoint + originShift);
				base.EditingElementSet.RenderTransformOrigin = newOrigin;
			}
		}
	}
}

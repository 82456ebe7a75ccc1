/*
 * Rotates the edited element by pointer drag about the set's render-transform origin. OnButtonDown
 * records the pivot, the pointer's start angle, a mirror sign and the start rotation, then calls
 * the Initialize hook. Each _OnDrag adds the wrapped change in pointer angle to an unsnapped
 * running total, and UpdateRotation snaps that total and passes it to ApplyRotation. OnKey reruns
 * UpdateRotation when Shift changes, so snapping switches on or off without moving the pointer.
 * Subclasses override Initialize and ApplyRotation; the base ApplyRotation records the angle as an
 * undoable Rotation property change.
 */
using System;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks
{
	public class RotateBehavior : TransformTask
	{
		/// <summary>
		/// Shift snaps the total to multiples of this step, e.g. 37° becomes 30° (37/15 = 2.47
		/// rounds to 2) and 38° becomes 45°.
		/// </summary>
		private static readonly double SnapAngleStep = 15.0;
		private System.Windows.Point rotationCenter;
		private double lastPointerAngle;
		/// <summary>
		/// Running rotation in degrees before snapping; it is kept apart from the applied angle so
		/// snapping never feeds back into later drag steps.
		/// </summary>
		private double unsnappedAngle;
		/// <summary>
		/// Holds +1 or -1 from the sign of the transform's determinant, so a mirrored set turns the
		/// same way the pointer does.
		/// </summary>
		private double angleDirection;
		private bool shiftSnapping;
		private System.CanonicalTransform startTransform;
		private bool snapToNinetyDegrees;
		public override string UndoUnitString
		{
			get
			{
				if (base.EditingElementSet.Selection.Count > 1)
				{
					return string.Format(System.Globalization.CultureInfo.CurrentCulture, Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_RotateMultiple, base.EditingElementSet.Selection.Count);
				}
				if (base.EditingElement != null)
				{
					string name = base.EditingElement.GetType().Name;
					return string.Format(System.Globalization.CultureInfo.CurrentCulture, Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_RotateOne, name);
				}
				return Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_Rotate;
			}
		}
		public double UnsnappedAngle
		{
			get
			{
				return unsnappedAngle;
			}
			set
			{
				unsnappedAngle = value;
			}
		}
		public RotateBehavior(Telranix.SolneVo.DesignSurface.Tools.ToolBehaviorContext ctx)
			: base(ctx)
		{
		}

		protected override bool OnButtonDown(System.Windows.Point pointerPosition)
		{
			angleDirection = 1.0;
			startTransform = new System.CanonicalTransform(base.EditingElement.GetComputedRenderTransform(false));
			Matrix transformMatrix = base.EditingElementSet.GetTransformMatrix(null);
			// The pivot is taken through the set's transform matrix, so it lies in the same
			// coordinates as the pointer positions whose angles are measured around it.
			rotationCenter = base.EditingElementSet.RenderTransformOriginInElementCoordinates * transformMatrix;
			Matrix identity = Matrix.Identity;
			angleDirection = System.Math.Sign(transformMatrix.Determinant);
			lastPointerAngle = this.GetPointerAngle(pointerPosition);
			// Starting the total from the element's current angle makes the first drag step
			// continue from it instead of jumping to the pointer's absolute angle.
			unsnappedAngle = startTransform.RotationAngle;
			shiftSnapping = base.IsShiftDown;
			// Runs last, so a subclass can overwrite the state set above, such as UnsnappedAngle.
			Initialize();
			return true;
		}

		protected virtual void Initialize()
		{
		}

		protected override void _OnDrag(System.Windows.Point dragStartPosition, System.Windows.Point dragCurrentPosition)
		{
			double pointerAngle = GetPointerAngle(dragCurrentPosition);
			double delta = pointerAngle - lastPointerAngle;
			lastPointerAngle = pointerAngle;
			// Atan2 jumps by 360 when the pointer crosses the negative x axis; folding the delta
			// into -180..180 keeps the total smooth, e.g. 179 to -179 gives -358, folded to +2.
			if (delta > 180.0)
			{
				delta -= 360.0;
			}
			else if (delta < -180.0)
			{
				delta += 360.0;
			}
			unsnappedAngle += delta;
			UpdateRotation();
		}

		protected override bool OnKey(Key key, bool isDown)
		{
			bool isShiftDown = base.IsShiftDown;
			// Only a change in Shift reapplies the rotation; every key is still reported as
			// handled.
			if (shiftSnapping != isShiftDown)
			{
				shiftSnapping = isShiftDown;
				UpdateRotation();
			}
			return true;
		}

		protected virtual void ApplyRotation(double angle)
		{
			base.EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(base.ActiveViewModel, base.EditingElement.DocumentNode, "Rotation", base.EditingElement.Rotation, angle));
		}

		private double GetPointerAngle(System.Windows.Point position)
		{
			double radians = System.Math.Atan2(position.Y - rotationCenter.Y, position.X - rotationCenter.X);
			// Atan2 gives -π..π, so the result is in -180..180 degrees, negated for a mirrored
			// set.
			return angleDirection * radians * 180.0 / System.Math.PI;
		}

		private double RoundToMultiple(double value, double step)
		{
			// Math.Round rounds halves to even, so 22.5 with step 15 gives 1.5, rounded to 2, so
			// 30.
			return step * System.Math.Round(value / step);
		}

		public bool SnapToNinetyDegrees
		{
			get
			{
				return snapToNinetyDegrees;
			}
			set
			{
				snapToNinetyDegrees = value;
			}
		}
		private void UpdateRotation()
		{
			double angle = unsnappedAngle;
			if (shiftSnapping)
			{
				angle = RoundToMultiple(unsnappedAngle, RotateBehavior.SnapAngleStep);
			}
			else if (SnapToNinetyDegrees)
			{
				double snapped = RoundToMultiple(unsnappedAngle, 90.0);
				// 90° snapping acts only within 1° of a multiple, e.g. 89.4 becomes 90 but 88.5
				// stays; Shift snapping takes precedence over it.
				if (System.Math.Abs(snapped - unsnappedAngle) < 1.0)
				{
					angle = snapped;
				}
			}
			angle = Telranix.Core.RoundingHelper.RoundAngle(angle);
			ApplyRotation(angle);
		}
	}
}

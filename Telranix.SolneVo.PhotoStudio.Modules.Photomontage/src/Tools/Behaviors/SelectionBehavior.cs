/*
 * Handles the selection tool's mouse and keyboard input on a photomontage design surface. On
 * button down, GetAction hit-tests the pointer against the resize, edge and rotate handles of the
 * current selection, then against the elements under the point. The result either starts a resize,
 * translate or rotate task, or falls to HandleDefaultEvent, which records the pointed element and
 * the mode set by the modifier keys. OnDrag then grows a rubber band or starts a translate task,
 * and OnDragEnd or OnClickEnd applies the selection change or enters text editing. The start flags
 * and pointedElement carry state from button down to those handlers, which reset them. Arrow keys
 * nudge the selection inside one undo transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telranix.Core;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
	public class SelectionBehavior : PhotomontageToolBehavior
	{
		public const int TextClickTimeout = 3000;

		/// <summary>
		/// Element under the pointer, found at button down by GetAction or HandleDefaultEvent, or
		/// at right button down. OnDrag may swap it for the selected element under the drag start,
		/// and later steps select or edit it.
		/// </summary>
		private Base2DElement pointedElement;

		private SceneElement elementToEdit;

		/// <summary>
		/// Set when button down finds no selectable element, or when a drag starts with Control
		/// down or on a root element. OnDrag then draws RubberBand, and CompleteRubberBanding or
		/// OnClickEnd clears the flag.
		/// </summary>
		private bool startRubberBand;

		/// <summary>
		/// Set when Alt is down without Shift over an element. OnClickEnd then picks the element
		/// lying below the selected one at that point.
		/// </summary>
		private bool startRubberBandToggle;

		/// <summary>
		/// Control plus an ISelectionTool over an element: SelectElement toggles the pointed
		/// element instead of replacing the selection.
		/// </summary>
		private bool startElementSelection;

		/// <summary>
		/// Shift over an element: SelectElement extends the selection with the pointed element.
		/// </summary>
		private bool startElementAdd;

		/// <summary>
		/// Set when the click lands on a text position of a rich text element, or on a second click
		/// on the sole selected editable text. OnClickEnd then enters edit mode.
		/// </summary>
		private bool startElementToEdit;

		/// <summary>
		/// Records whether the pointed element was already selected at button down.
		/// </summary>
		private bool activatePointedElementInMove;

		private Point previousButtonDownPosition;

		/// <summary>
		/// Count of consecutive button downs that land within 3 units of the previous one. It is
		/// passed to translate tasks as WasButtonDown.
		/// </summary>
		private int repeatedClicks;

		/// <summary>
		/// Set when a translate task is pushed. It is cleared at the next button down and on
		/// resume.
		/// </summary>
		private bool willMove;

		/// <summary>
		/// Pointer position at button down, used as one corner of the final rubber band rectangle
		/// in CompleteRubberBanding.
		/// </summary>
		private Point lastInitialPosition;

		private DateTime lastRightClickTime;

		private HandleHelper borderHelper;

		private HandleHelper edgeHelper;

		private HandleHelper rotateHelper;

		private HandleHelper containerHelper;

		/// <summary>
		/// Scratch state for the visual hit test in GetAction: ProcessHitTestResult reads this and
		/// writes prevTextControl, and a finally block clears both.
		/// </summary>
		private RichTextElement previewTextElement;

		private SimpleTextControl prevTextControl;

		private Base2DElement previewElement;

		private SelectionHandleHitResult activeHandle;

		private bool initNudge;

		private Rect? rubberBand;

		/// <summary>
		/// Unselected element under the hovering pointer. It is cleared at button down, on drag, at
		/// the end of rubber banding and on hover exit.
		/// </summary>
		public Base2DElement PreviewElement
		{
			get { return previewElement; }
			set
			{
				this.SetAndRaisePropertyChanged(ref previewElement, value, "PreviewElement");
			}
		}

		/// <summary>
		/// Action chosen at button down. While the button is held, OnQueryCursor uses it instead of
		/// hit-testing again, and it is reset to None on drag end, click end and resume.
		/// </summary>
		public SelectionHandleHitResult ActiveHandle
		{
			get { return activeHandle; }
			set
			{
				this.SetAndRaisePropertyChanged(ref activeHandle, value, "ActiveHandle");
			}
		}

		/// <summary>
		/// Returns true here, so every check of it in this class passes.
		/// </summary>
		public bool CanUseRubberBanding
		{
			get
			{
				return true;
			}
		}

		public Rect? RubberBand
		{
			get { return rubberBand; }
			set
			{
				this.SetAndRaisePropertyChanged(ref rubberBand, value, "RubberBand");
			}
		}

		/// <summary>
		/// Handle positions are given in unit coordinates of the bounds: (0.5, 0.0) is the middle
		/// of the top side and (1.0, 1.0) the bottom-right corner. Each vector points outward from
		/// the box. The rotate handles sit at the same eight points as the resize handles but with
		/// larger values. GetAction tries borderHelper before rotateHelper, so a pointer that hits
		/// both resolves as a resize. The edge line handles run along the four sides and report
		/// Move.
		/// </summary>
		public SelectionBehavior(Telranix.SolneVo.DesignSurface.Tools.ToolBehaviorContext toolContext)
			: base(toolContext)
		{
			edgeHelper = new HandleHelper();
			edgeHelper.AddLineHandle(SelectionHandleHitResult.Move, new Point(0.0, 0.0), new Point(1.0, 0.0), new Vector(0.0, -1.0), 0.0, 11.0);
			edgeHelper.AddLineHandle(SelectionHandleHitResult.Move, new Point(0.0, 0.0), new Point(0.0, 1.0), new Vector(-1.0, 0.0), 0.0, 11.0);
			edgeHelper.AddLineHandle(SelectionHandleHitResult.Move, new Point(1.0, 0.0), new Point(1.0, 1.0), new Vector(1.0, 0.0), 0.0, 11.0);
			edgeHelper.AddLineHandle(SelectionHandleHitResult.Move, new Point(0.0, 1.0), new Point(1.0, 1.0), new Vector(0.0, 1.0), 0.0, 11.0);
			borderHelper = new HandleHelper();
			borderHelper.AddPointHandle(SelectionHandleHitResult.TopLeft, new Point(0.0, 0.0), new Vector(-1.0, -1.0), 5.5, 11.0);
			borderHelper.AddPointHandle(SelectionHandleHitResult.TopRight, new Point(1.0, 0.0), new Vector(1.0, -1.0), 5.5, 11.0);
			borderHelper.AddPointHandle(SelectionHandleHitResult.BottomLeft, new Point(0.0, 1.0), new Vector(-1.0, 1.0), 5.5, 11.0);
			borderHelper.AddPointHandle(SelectionHandleHitResult.BottomRight, new Point(1.0, 1.0), new Vector(1.0, 1.0), 5.5, 11.0);
			borderHelper.AddPointHandle(SelectionHandleHitResult.Top, new Point(0.5, 0.0), new Vector(0.0, -1.0), 5.5, 11.0);
			borderHelper.AddPointHandle(SelectionHandleHitResult.Bottom, new Point(0.5, 1.0), new Vector(0.0, 1.0), 5.5, 11.0);
			borderHelper.AddPointHandle(SelectionHandleHitResult.Left, new Point(0.0, 0.5), new Vector(-1.0, 0.0), 5.5, 11.0);
			borderHelper.AddPointHandle(SelectionHandleHitResult.Right, new Point(1.0, 0.5), new Vector(1.0, 0.0), 5.5, 11.0);
			rotateHelper = new HandleHelper();
			rotateHelper.AddPointHandle(SelectionHandleHitResult.Rotate, new Point(0.0, 0.0), new Vector(-1.0, -1.0), 11.0, 22.0);
			rotateHelper.AddPointHandle(SelectionHandleHitResult.Rotate, new Point(1.0, 0.0), new Vector(1.0, -1.0), 11.0, 22.0);
			rotateHelper.AddPointHandle(SelectionHandleHitResult.Rotate, new Point(0.0, 1.0), new Vector(-1.0, 1.0), 11.0, 22.0);
			rotateHelper.AddPointHandle(SelectionHandleHitResult.Rotate, new Point(1.0, 1.0), new Vector(1.0, 1.0), 11.0, 22.0);
			rotateHelper.AddPointHandle(SelectionHandleHitResult.Rotate, new Point(0.5, 0.0), new Vector(0.0, -1.0), 11.0, 22.0);
			rotateHelper.AddPointHandle(SelectionHandleHitResult.Rotate, new Point(0.5, 1.0), new Vector(0.0, 1.0), 11.0, 22.0);
			rotateHelper.AddPointHandle(SelectionHandleHitResult.Rotate, new Point(0.0, 0.5), new Vector(-1.0, 0.0), 11.0, 22.0);
			rotateHelper.AddPointHandle(SelectionHandleHitResult.Rotate, new Point(1.0, 0.5), new Vector(1.0, 0.0), 11.0, 22.0);
			containerHelper = new HandleHelper();
			containerHelper.AddAreaHandle(SelectionHandleHitResult.Move, new Rect(0.0, 0.0, 1.0, 1.0));
		}

		/// <summary>
		/// Callback for VisualTreeHelper.HitTest in GetAction. It takes the SimpleTextControl above
		/// the topmost visual hit and keeps it only if its SceneTreeViewItem header is
		/// previewTextElement. It returns Stop, so only that first hit is examined. Resetting
		/// prevTextControl first leaves it null when the hit is some other visual.
		/// </summary>
		public HitTestResultBehavior ProcessHitTestResult(HitTestResult result)
		{
			prevTextControl = null;
			var simpleTextControl = HitTestHelper.FindParent<SimpleTextControl>(result.VisualHit);
			if (simpleTextControl != null)
			{
				var sceneElement = HitTestHelper.FindParent<SceneTreeViewItem>(simpleTextControl).Header as SceneElement;
				if (sceneElement != null && sceneElement == previewTextElement)
				{
					prevTextControl = simpleTextControl;
				}
			}
			return HitTestResultBehavior.Stop;
		}

		/// <summary>
		/// Decides what a press at pointerPosition would do. Control down, or an empty selection,
		/// gives None. Handle hits on the selection come first, and element is then set to the
		/// primary selection. Otherwise the first element under the root-space point decides. For
		/// rich text the result is Edit over a text position, Selection over an empty control or
		/// off the text, and None if no text control was hit. For any other element the result is
		/// Move if it is already selected, else Selection. None always comes with a null element.
		/// </summary>
		protected virtual SelectionHandleHitResult GetAction(Point pointerPosition, out Base2DElement element)
		{
			double radiusTolerance = 9.0 / ((Telranix.SolneVo.DesignSurface.Views.SceneView)ActiveView).Artboard.DpiAwareZoomFactor;
			if (base.IsControlDown && CanUseRubberBanding)
			{
				element = null;
				return SelectionHandleHitResult.None;
			}
			if ((ElementSelectionSet.Selection.Count > 0))
			{
				Base2DElement primarySelection = (Base2DElement)ElementSelectionSet.PrimarySelection;
				AdornerSceneNodeSet selectionTracker = ActiveViewModel.SelectionTracker;
				SelectionHandleHitResult result = SelectionHandleHitResult.None;
				if ((ElementSelectionSet.Selection.Count == 1))
				{
					// A single locked element offers no handles and no move, so the click falls to
					// default handling.
					if (primarySelection.IsLocked)
					{
						element = null;
						return SelectionHandleHitResult.None;
					}
					Rect primarySelectionRectangle = primarySelection.GetBounds();
					Matrix matrix = primarySelection.GetEffectiveRenderTransform();
					var scale = ((Telranix.SolneVo.DesignSurface.Views.SceneView)ActiveView).Artboard.DpiAwareZoomFactor;
					// Border handles are tried before edge lines and rotate handles. The first
					// non-null hit wins, using the element's bounds, its render transform and the
					// zoom factor as scale.
					object action = this.borderHelper.HitTestResizeOutside(pointerPosition, primarySelectionRectangle, matrix, scale)
						?? this.edgeHelper.HitTestResizeOutside(pointerPosition, primarySelectionRectangle, matrix, scale)
						?? this.rotateHelper.HitTestResizeOutside(pointerPosition, primarySelectionRectangle, matrix, scale);
					if ((action is SelectionHandleHitResult))
					{
						result = (SelectionHandleHitResult)action;
					}
				}
				else if ((ElementSelectionSet
					.Selection.Count > 1 && selectionTracker != null))
				{
					// With several elements selected, the handles follow the selection tracker's
					// bounds mapped to the adorner layer, and only the border handles use the
					// outside resize test.
					Rect selectionBounds = selectionTracker.Bounds;
					Matrix transformMatrix = selectionTracker.GetTransformMatrixToAdornerLayer();
					var scale = ((Telranix.SolneVo.DesignSurface.Views.SceneView)ActiveView).Artboard.DpiAwareZoomFactor;
					object action = this.borderHelper.HitTestResizeOutside(pointerPosition, selectionBounds, transformMatrix, scale)
						?? this.edgeHelper.HitTest(pointerPosition, selectionBounds, transformMatrix, scale)
						?? this.rotateHelper.HitTest(pointerPosition, selectionBounds, transformMatrix, scale);
					if ((action is SelectionHandleHitResult))
					{
						result = (SelectionHandleHitResult)action;
					}
				}
				if ((result != SelectionHandleHitResult.None))
				{
					element = primarySelection;
					return result;
				}
				// Maps the pointer into root coordinates by the active editing container's
				// transform so it matches GetElementsAtPoint.
				Matrix topContainerMatrix = ActiveViewModel.ActiveEditingContainer.GetTransformToRoot();
				Point inRootPoint = topContainerMatrix.Transform(pointerPosition);
				var hitElements = ActiveView.GetElementsAtPoint(inRootPoint, null);
				if (hitElements.Count > 0)
				{
					element = (Base2DElement)hitElements[0];
					RichTextElement richTextElement = element as RichTextElement;
					if (richTextElement != null)
					{
						PointHitTestParameters parameter = new PointHitTestParameters(inRootPoint);
						previewTextElement = richTextElement;
						// Walks the artboard's visual tree at the point, and ProcessHitTestResult
						// fills prevTextControl as a side effect.
						VisualTreeHelper.HitTest((System.Windows.Media.Visual)((ContentControl)Artboard).Content, null, ProcessHitTestResult, parameter);
						try
						{
							if ((prevTextControl != null))
							{
								if (prevTextControl.IsEmpty())
								{
									return SelectionHandleHitResult.Selection;
								}
								else
								{
									// Inverts the element's render transform to bring the root
									// point into the text element's own space before asking the
									// control for a text position.
									var invElementTransform = previewTextElement.GetEffectiveRenderTransform();
									invElementTransform.Invert();
									var point = invElementTransform.Transform(inRootPoint);
									// A null position counts as a click off the text, which gives
									// Selection rather than Edit.
									var prevTextPosition = prevTextControl.GetPositionFromPoint(point, false);
									if (prevTextPosition != null)
									{
										return SelectionHandleHitResult.Edit;
									}
									return SelectionHandleHitResult.Selection;
								}
							}
						}
						finally
						{
							previewTextElement = null;
							prevTextControl = null;
						}
					}
					else
					{
						if ((ElementSelectionSet.Selection
							.Contains(hitElements[0])))
						{
							return SelectionHandleHitResult.Move;
						}
						return SelectionHandleHitResult.Selection;
					}
				}
			}
			element = null;
			return SelectionHandleHitResult.None;
		}

		/// <summary>
		/// These overloads use the modifier state recorded at button down (toggle for Control, add
		/// for Shift).
		/// </summary>
		private void SelectElement(SceneElement element)
		{
			SelectElement(element, this.startElementSelection, this.startElementAdd, null);
		}

		private void SelectElement(SceneElement element, Point? pointerPosition)
		{
			SelectElement(element, this.startElementSelection, this.startElementAdd, pointerPosition);
		}

		/// <summary>
		/// Does nothing for a null or detached element. Toggle takes precedence over add. Without
		/// either, an unselected element replaces the selection. A selected element that is not
		/// primary is toggled off and back on, so it ends up still selected.
		/// </summary>
		private void SelectElement(SceneElement element, bool toggle, bool add, Point? pointerPosition)
		{
			if ((element != null && element.IsAttached))
			{
				SceneElementSelectionSet selection = this.ActiveViewModel.ElementSelectionSet;
				if (toggle)
				{
					selection.ToggleSelection(element);
				}
				else if (add)
				{
					selection.ExtendSelection(element);
				}
				else
				{
					if ((selection
						.IsSelected(element)))
					{
						if ((object)selection.PrimarySelection != element)
						{
							selection.ToggleSelection(element);
							selection.ToggleSelection(element);
						}
					}
					else
					{
						selection.SetSelection(element);
					}
				}
			}
		}

		private bool IsSelectionToolEnabled
		{
			get { return (ToolBehaviorContext.ActiveTool is Telranix.SolneVo.DesignSurface.Tools.ISelectionTool); }
		}

		private bool CheckAltWithoutShifts
		{
			get { return (IsAltDown && !IsShiftDown); }
		}

		/// <summary>
		/// While the button is held, uses the ActiveHandle chosen at button down, so element stays
		/// the primary selection. Otherwise GetAction both picks the action and overwrites element.
		/// A null element gives the rectangle cursor only with Control down.
		/// </summary>
		protected override Cursor OnQueryCursor(Point position)
		{
			Base2DElement element = ElementSelectionSet
				.PrimarySelection as Base2DElement;
			SelectionHandleHitResult hitResult = IsButtonDown ? ActiveHandle : GetAction(position, out element);
			if (startRubberBand)
			{
				return ToolCursors.Rect;
			}
			if ((element == null))
			{
				if (base.IsControlDown && CanUseRubberBanding)
				{
					return ToolCursors.Rect;
				}
				return Cursors.Arrow;
			}
			// Builds the element's or the tracker's scale and rotation so that resize cursors
			// follow a rotated shape. For example, the Right handle (1, 0) on an element rotated
			// by 90 degrees maps to (0, 1), giving a vertical size cursor.
			Matrix elementTransformMatrix = Matrix.Identity;
			Point center;
			// For multiple elements the rotation center is the tracker's transform origin in
			// adorner space. For a single element it is the element's parent-space bounds at its
			// RenderTransformOrigin.
			if ((SelectionTracker?.AdornsMultipleElements ?? false))
			{
				center = SelectionTracker.GetTransformMatrixToAdornerLayer().Transform(SelectionTracker.RenderTransformOriginInElementCoordinates);
				var transform = SelectionTracker.RenderTransform;
				elementTransformMatrix.Scale(transform.ScaleX, transform.ScaleY);
				elementTransformMatrix.Rotate(transform.RotationAngle);
			}
			else
			{
				center = element.GetBoundsInParent().Center(element.RenderTransformOrigin);
				elementTransformMatrix.Scale(element.ScaleX, element.ScaleY);
				elementTransformMatrix.Rotate(element.Rotation);
			}
			Matrix inverseMatrix = Matrix.Identity;
			inverseMatrix.Invert();
			elementTransformMatrix *= inverseMatrix;
			switch (hitResult)
			{
				case SelectionHandleHitResult.TopLeft:
					return ToolCursors.GetSize(elementTransformMatrix.Transform(new Vector(-1.0, -1.0)));
				case SelectionHandleHitResult.Top:
					return ToolCursors.GetSize(elementTransformMatrix.Transform(new Vector(0.0, -1.0)));
				case SelectionHandleHitResult.TopRight:
					return ToolCursors.GetSize(elementTransformMatrix.Transform(new Vector(1.0, -1.0)));
				case SelectionHandleHitResult.Left:
					return ToolCursors.GetSize(elementTransformMatrix.Transform(new Vector(-1.0, 0.0)));
				case SelectionHandleHitResult.Right:
					return ToolCursors.GetSize(elementTransformMatrix.Transform(new Vector(1.0, 0.0)));
				case SelectionHandleHitResult.BottomLeft:
					return ToolCursors.GetSize(elementTransformMatrix.Transform(new Vector(-1.0, 1.0)));
				case SelectionHandleHitResult.Bottom:
					return ToolCursors.GetSize(elementTransformMatrix.Transform(new Vector(0.0, 1.0)));
				case SelectionHandleHitResult.BottomRight:
					return ToolCursors.GetSize(elementTransformMatrix.Transform(new Vector(1.0, 1.0)));
				case SelectionHandleHitResult.Move:
				case SelectionHandleHitResult.MoveStart:
				case SelectionHandleHitResult.MoveEnd:
				case SelectionHandleHitResult.RotateScale:
					return base.IsDragging ? ToolCursors.Grabbing : ToolCursors.Grab;
				case SelectionHandleHitResult.Selection:
					return Cursors.Hand;
				case SelectionHandleHitResult.Edit:
					return Cursors.IBeam;
				case SelectionHandleHitResult.Rotate:
				case SelectionHandleHitResult.RotationRight:
					// The rotation cursor is chosen from the vector between the center and the
					// pointer. When GetRotation gives null, the grab cursor is used instead.
					var cursor = ToolCursors.GetRotation(inverseMatrix.Transform(position - center));
					if ((cursor == null))
					{
						cursor = base.IsDragging ? ToolCursors.Grabbing : ToolCursors.Grab;
					}
					return cursor;
			}
			return Cursors.Arrow;
		}

		protected override bool OnHoverExit()
		{
			elementToEdit = null;
			PreviewElement = null;
			return base.OnHoverExit();
		}

		/// <summary>
		/// Previews only a selectable element that is not already selected, so hovering over the
		/// selection shows nothing extra.
		/// </summary>
		protected override bool OnHover(Point pointerPosition)
		{
			Point inRootPoint = ActiveViewModel.ActiveEditingContainer.GetTransformToRoot().Transform(pointerPosition);
			SceneElement selectableInRoot = ActiveView.GetSelectableElementAtPoint(inRootPoint, false);
			if ((selectableInRoot != null
				&& !(((SceneViewModel)ActiveViewModel).ElementSelectionSet
				.Selection.Contains(selectableInRoot))))
			{
				PreviewElement = selectableInRoot as Base2DElement;
			}
			else
			{
				PreviewElement = null;
			}
			return true;
		}

		/// <summary>
		/// Counts repeated clicks by distance. From (100, 100), a press at (102, 101) has squared
		/// distance 5, which is below 9, so the count rises. A press at (104, 100) has squared
		/// distance 16 and resets the count to 0.
		/// </summary>
		protected override bool OnButtonDown(Point pointerPosition)
		{
			willMove = false;
			if ((pointerPosition.DistanceSquared(previousButtonDownPosition) < 9))
			{
				repeatedClicks++;
			}
			else
			{
				repeatedClicks = 0;
			}
			previousButtonDownPosition = pointerPosition;
			PreviewElement = null;
			SelectionHandleHitResult action = SelectionHandleHitResult.None;
			startElementToEdit = false;
			action = GetAction(pointerPosition, out pointedElement);
			// An Edit hit becomes Move on an already selected element, or Selection otherwise.
			// startElementToEdit stays set so that a click without a drag can still enter editing.
			if (action == SelectionHandleHitResult.Edit)
			{
				startElementToEdit = true;
				if (ElementSelectionSet.IsSelected(pointedElement))
				{
					action = SelectionHandleHitResult.Move;
				}
				else
				{
					action = SelectionHandleHitResult.Selection;
				}
			}
			ActiveHandle = action;
			// Clicks that hit no handle and no selected element start no task, and
			// HandleDefaultEvent records the mode for OnDrag and OnClickEnd.
			if (action == SelectionHandleHitResult.Selection || action == SelectionHandleHitResult.None)
			{
				return HandleDefaultEvent(pointerPosition);
			}
			if ((action != SelectionHandleHitResult.None))
			{
				bool hasMultipleElements = ((SceneViewModel)ActiveViewModel).ElementSelectionSet.Count> 1;
				// Handles whose enum value lies between TopLeft and RotateScale start a resize
				// task. Min and Max flags name the left or top and the right or bottom edges, so
				// TopRight gives MaxX plus MinY.
				if ((action >= SelectionHandleHitResult.TopLeft && action <= SelectionHandleHitResult.RotateScale))
				{
					TransformTask task;
					if (hasMultipleElements)
					{
						task = new ResizeElementsTask(ToolBehaviorContext);
					}
					else
					{
						task = new ResizeTask(ToolBehaviorContext);
					}
					switch (action)
					{
						case SelectionHandleHitResult.TopLeft:
						case SelectionHandleHitResult.TopLeftLine:
							task.EdgeFlags = Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MinX | Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MinY;
							break;
						case SelectionHandleHitResult.Top:
							task.EdgeFlags = Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MinY;
							break;
						case SelectionHandleHitResult.TopRight:
							task.EdgeFlags = Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MaxX | Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MinY;
							break;
						case SelectionHandleHitResult.Left:
							task.EdgeFlags = Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MinX;
							break;
						case SelectionHandleHitResult.Right:
							task.EdgeFlags = Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MaxX;
							break;
						case SelectionHandleHitResult.BottomLeft:
							task.EdgeFlags = Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MinX | Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MaxY;
							break;
						case SelectionHandleHitResult.Bottom:
							task.EdgeFlags = Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MaxY;
							break;
						case SelectionHandleHitResult.BottomRightLine:
						case SelectionHandleHitResult.BottomRight:
							task.EdgeFlags = Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MaxX | Telranix.SolneVo.DesignSurface.Tools.EdgeFlags.MaxY;
							break;
					}
					PushBehavior(task);
				}
				else if (action == SelectionHandleHitResult.Selection)
				{
					willMove = true;
					TranslateTask task;
					if (hasMultipleElements)
					{
						task = new TranslateElementsTask(ToolBehaviorContext, this);
					}
					else
					{
						task = new TranslateTask(ToolBehaviorContext, this);
					}

					task.WasButtonDown = repeatedClicks;
					PushBehavior(task);
				}
				else if (action == SelectionHandleHitResult.Move)
				{
					willMove = true;
					TranslateTask task;
					if (hasMultipleElements)
					{
						task = new Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.TranslateElementsTask(base.ToolBehaviorContext, this);
					}
					else
					{
						task = new Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks.TranslateTask(base.ToolBehaviorContext, this);
					}

					// The move task receives the repeated click count, whether the press was over
					// text, and the element under the cursor.
					task.WasButtonDown = repeatedClicks;
					task.IsTextCursorEnable = startElementToEdit;
					task.ElementUnderCursor = pointedElement;
					PushBehavior(task);
				}
				else if ((action == SelectionHandleHitResult.RotationRight || action == SelectionHandleHitResult.Rotate))
				{
					RotateBehavior task;
					if (hasMultipleElements)
					{
						task = new RotateElementsBehavior(ToolBehaviorContext);
					}
					else
					{
						task = new RotateBehavior(ToolBehaviorContext);
					}
					PushBehavior(task);
				}
			}
			return true;
		}

		/// <summary>
		/// Resets the start flags and looks up the selectable element again, independently of
		/// GetAction. Control (with an ISelectionTool) and Shift are checked separately, so both
		/// can be set, and then SelectElement toggles. Alt without Shift chooses hidden-element
		/// picking. Empty space starts a rubber band.
		/// </summary>
		private bool HandleDefaultEvent(Point pointerPosition)
		{
			startElementToEdit = false;
			startElementSelection = false;
			startElementAdd = false;
			startRubberBandToggle = false;
			Base2DElement oldElemAtCursor = pointedElement;
			// This lookup maps the pointer position to root coordinates, as done elsewhere.
			Point inRootPoint = ActiveViewModel.ActiveEditingContainer.GetTransformToRoot().Transform(pointerPosition);
			pointedElement = ActiveView.GetSelectableElementAtPoint(inRootPoint, false) as Base2DElement;
			if ((pointedElement != null))
			{
				activatePointedElementInMove = (((SceneViewModel)ActiveViewModel).ElementSelectionSet.IsSelected(pointedElement));
				TryToTriggerTextEditing(oldElemAtCursor, pointedElement);
				if ((base.IsControlDown && IsSelectionToolEnabled))
				{
					startElementSelection = true;
				}
				if ((base.IsShiftDown))
				{
					startElementAdd = true;
				}
				else if (CheckAltWithoutShifts)
				{
					startRubberBandToggle = true;
				}
			}
			else
			{
				startRubberBand = true;
				activatePointedElementInMove = false;
			}
			lastInitialPosition = pointerPosition;
			lastRightClickTime = System.DateTime.Now;
			return true;
		}

		/// <summary>
		/// Arms text editing only when the same editable rich text element is under the pointer on
		/// consecutive presses and it is the single, primary selection. This is a second click on
		/// already selected text.
		/// </summary>
		private void TryToTriggerTextEditing(SceneElement oldElemAtCursor, SceneElement newElemAtCursor)
		{
			RichTextElement richText;
			richText = newElemAtCursor as RichTextElement;
			if ((richText != null && newElemAtCursor == oldElemAtCursor
				&& ElementSelectionSet.Count == 1
				&& newElemAtCursor == ElementSelectionSet.PrimarySelection
				&& richText.IsEditable))
			{
				this.startElementToEdit = true;
			}
		}

		/// <summary>
		/// Clears the handle so that the cursor is no longer driven by an action that has ended.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
			if (willMove)
			{
				willMove = false;
			}
			ActiveHandle = SelectionHandleHitResult.None;
		}

		/// <summary>
		/// On the first drag event only, chooses between a rubber band and moving. Control, or a
		/// drag that starts on a root, gives a rubber band. If nothing selected is under the drag
		/// start, the pointed element is selected now so the drag moves it. Otherwise the selected
		/// element there becomes pointedElement. Later events either redraw RubberBand from the
		/// drag start to the current point, or push a translate task when the pointed element is
		/// selected or pending selection.
		/// </summary>
		protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
		{
			Point? isolatedClickPositionInCanvas = null;
			if (!base.HasMouseMovedAfterDown)
			{
				initNudge = base.IsAltDown;
				if ((base.IsControlDown || (pointedElement != null && (pointedElement.IsDesignRoot || pointedElement.IsRoot)))
					&& IsSelectionToolEnabled && CanUseRubberBanding)
				{
					startRubberBand = true;
					startElementSelection = false;
				}
				else
				{
					SceneElement newTarget = ActiveView.GetSelectableElementAtPoint(ActiveViewModel.ActiveEditingContainer.GetTransformToRoot().Transform(dragStartPosition), true);
					if (newTarget == null || 
						!((SceneViewModel)ActiveViewModel).ElementSelectionSet.IsSelected(newTarget))
					{
						SelectElement(pointedElement);
					}
					else
					{
						pointedElement = (Base2DElement)newTarget;
						isolatedClickPositionInCanvas = dragStartPosition;
					}
				}
			}
			PreviewElement = null;
			if (startRubberBand && CanUseRubberBanding)
			{
				RubberBand = new Rect(dragStartPosition, dragCurrentPosition);
			}
			else if (((pointedElement != null
				&& (((SceneViewModel)ActiveViewModel).ElementSelectionSet.IsSelected(pointedElement)
					|| startElementSelection || startElementAdd))
				|| CanUseRubberBanding == false))
			{
				if (!base.HasMouseMovedAfterDown)
				{
					// Applies a pending Control or Shift selection before moving, so that the new
					// element moves with the rest.
					if ((startElementSelection || startElementAdd))
					{
						if (!((SceneViewModel)ActiveViewModel).ElementSelectionSet.IsSelected(pointedElement))
						{
							SelectElement(pointedElement, isolatedClickPositionInCanvas);
						}
					}
				}
				bool hasMultipleElements = ((SceneViewModel)ActiveViewModel).ElementSelectionSet.Selection.Count> 1;
				willMove = true;
				TranslateTask task;
				if (hasMultipleElements)
				{
					task = new TranslateElementsTask(ToolBehaviorContext, this);
				}
				else
				{
					task = new TranslateTask(ToolBehaviorContext, this);
				}

				PushBehavior(task);
			}
			return true;
		}

		private void UpdateRubberBand(Point inCanvasPoint, bool toggle)
		{
			RubberBand = new Rect(lastInitialPosition, inCanvasPoint);
		}

		protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			if ((startRubberBand))
			{
				CompleteRubberBanding(dragEndPosition);
			}
			ActiveHandle = SelectionHandleHitResult.None;
			return true;
		}

		/// <summary>
		/// Rect built from two corners covers any drag direction: (50, 80) to (10, 20) gives x 10,
		/// y 20, width 40 and height 60.
		/// </summary>
		private IList<SceneElement> GetElementsInRubberBand(Point startPoint, Point endPoint)
		{
			Rect rect = new Rect(startPoint, endPoint);
			return ActiveView.GetSelectableElementsInRectangle(rect, false, true);
		}

		/// <summary>
		/// Keeps only visually selectable elements. With Alt down the selection is left unchanged.
		/// Shift extends, Control toggles, an empty band clears, and otherwise the band replaces
		/// the selection. The band state and the preview are cleared in every case.
		/// </summary>
		private void CompleteRubberBanding(Point inCanvasPoint)
		{
			var inRubberBand = GetElementsInRubberBand(lastInitialPosition, inCanvasPoint).Where(e => e.IsVisuallySelectable).ToList();
			bool isShiftDown = IsShiftDown;
			bool isControlDown = IsControlDown;
			if (!base.IsAltDown)
			{
				if ((isShiftDown))
				{
					((SceneViewModel)ActiveViewModel).ElementSelectionSet
						.ExtendSelection(inRubberBand);
				}
				else if ((isControlDown))
				{
					((SceneViewModel)ActiveViewModel).ElementSelectionSet
						.ToggleSelection(inRubberBand);
				}
				else if ((inRubberBand.Count == 0))
				{
					ClearSelection();
				}
				else
				{
					((SceneViewModel)ActiveViewModel).ElementSelectionSet
						.SetSelection(inRubberBand, null);
				}
			}
			startRubberBand = false;
			RubberBand = null;
			PreviewElement = null;
		}

		/// <summary>
		/// Looks for a selectable element first with the flag true, then with false. It selects
		/// without toggle or add, so right-clicking inside an existing multi-selection keeps it
		/// whole.
		/// </summary>
		protected override bool OnRightButtonDown(Point pointerPosition)
		{
			lastRightClickTime = System.DateTime.Now;
			Point inRootPoint = ActiveViewModel.ActiveEditingContainer.GetTransformToRoot().Transform(pointerPosition);
			pointedElement = (Base2DElement)ActiveView.GetSelectableElementAtPoint(inRootPoint, true);
			if ((pointedElement == null))
			{
				pointedElement = (Base2DElement)ActiveView.GetSelectableElementAtPoint(inRootPoint, false);
			}
			Point? screenPointerPosition = pointerPosition;
			if ((pointedElement != null))
			{
				SelectElement(pointedElement, false, false, screenPointerPosition);
			}
			return true;
		}

		/// <summary>
		/// A double click without modifiers on a selectable element goes to ProcessDoubleClick
		/// first. If that does not handle it, a plain click on empty space clears the selection,
		/// Alt picks the hidden element, and an armed or double-clicked editable text enters
		/// editing. Any other click selects the pointed element. Every path then resets the flags
		/// and refreshes the cursor.
		/// </summary>
		protected override bool OnClickEnd(Point pointerPosition, int clickCount)
		{
			bool doubleHandled = false;
			if ((clickCount > 1 && !base.IsControlDown && !IsShiftDown && !IsAltDown && !doubleHandled))
			{
				bool setDefaultHandler = true;
				SceneElement clickedElement = ActiveView.GetSelectableElementAtPoint(ActiveViewModel.ActiveEditingContainer.GetTransformToRoot().Transform(pointerPosition), true);
				if ((clickedElement != null))
				{
					doubleHandled = ProcessDoubleClick(setDefaultHandler, clickedElement);
				}
			}
			if ((!doubleHandled))
			{
				if ((startRubberBand && !startElementAdd))
				{
					ClearSelection();
				}
				else if ((startRubberBandToggle == true))
				{
					startRubberBandToggle = false;
					SceneElement clickedElement = GetHiddenElementAt(pointerPosition);
					if ((clickedElement == null))
					{
						clickedElement = pointedElement;
					}
					SelectElement(clickedElement, pointerPosition);
				}
				else if ((startElementToEdit || (clickCount > 1 && pointedElement != null && pointedElement is RichTextElement && ((RichTextElement)pointedElement).IsEditable && !IsControlDown && !IsShiftDown && !IsAltDown)))
				{
					startElementToEdit = true;
					EditText(pointerPosition);
				}
				else
				{
					SelectElement(pointedElement, pointerPosition);
				}
			}
			startRubberBand = false;
			startElementSelection = false;
			startElementAdd = false;
			ActiveHandle = SelectionHandleHitResult.None;
			UpdateCursor();
			return true;
		}

		/// <summary>
		/// Returns false here, so double clicks fall through to single-click handling. A true
		/// result skips it.
		/// </summary>
		protected virtual bool ProcessDoubleClick(bool setDefaultHandler, SceneElement clickedElement)
		{
			return false;
		}

		/// <summary>
		/// Does nothing when already editing. Otherwise it selects the element and records the
		/// IsInEditMode change from false to true as a committed undo unit, then begins editing at
		/// the pointer and hands the element's edit proxy to the text selection set.
		/// </summary>
		public void Edit(RichTextElement element, Point pointerPosition)
		{
			if (element.IsInEditMode == false)
			{
				ElementSelectionSet.SetSelection(element);

				// Start undo transaction
				EnsureEditTransaction("EnterEditMode", true);
				EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(
					ActiveViewModel, element.DocumentNode, "IsInEditMode", element.IsInEditMode, true));
				CommitEditTransaction();
				// Set edit mode
				element.BeginEdit(pointerPosition);
				ActiveViewModel.TextSelectionSet.TextEditProxy = (ITextEditProxy)element.TextEditProxy;
			}
		}

		/// <summary>
		/// Casts pointedElement to RichTextElement. Callers arm startElementToEdit only for rich
		/// text, and the flag is cleared after use.
		/// </summary>
		private void EditText(Point pointerPosition)
		{
			if (startElementToEdit)
			{
				Edit((RichTextElement)pointedElement, pointerPosition);
				startElementToEdit = false;
			}
		}

		/// <summary>
		/// Returns the element just after the first selected element in the hit list, so repeated
		/// Alt-clicks step through stacked elements. For hits [A, B, C] with B selected the result
		/// is C. With C selected, or nothing selected, it is A, the first hit.
		/// </summary>
		private SceneElement GetHiddenElementAt(Point pointerPosition)
		{
			Matrix topContainerMatrix = ActiveViewModel.ActiveEditingContainer.GetTransformToRoot();
			Point inRootPoint = topContainerMatrix.Transform(pointerPosition);
			var selectedElements = ((SceneViewModel)ActiveView.ViewModel).ElementSelectionSet.Selection;
			var hitElements = ActiveView.GetElementsAtPoint(inRootPoint, (SceneElement sel) =>
				{
					if (!sel.IsSelectable)
					{
						return null;
					}
					return sel;
				}).Where(e => e.IsVisuallySelectable).ToList();
			var hiTopElement = hitElements.Intersect(selectedElements).FirstOrDefault();
			if (hiTopElement == null)
			{
				return hitElements.FirstOrDefault();
			}
			SceneElement hiddenElement = hitElements.SkipWhile(e => e != hiTopElement).SkipWhile(e => e == hiTopElement).FirstOrDefault();
			if (hiddenElement == null)
			{
				return hitElements.FirstOrDefault();
			}
			return hiddenElement;
		}

		private void ClearSelection()
		{
			((SceneViewModel)ActiveViewModel).ElementSelectionSet.Clear(true);
		}

		/// <summary>
		/// Arrow keys are ignored while a rubber band is active. A key press nudges unless Control
		/// is down and consumes the key, while a key release ends the nudge and then reaches the
		/// base class.
		/// </summary>
		protected override bool OnKey(System.Windows.Input.Key key, bool isDown)
		{
			if ((key == System.Windows.Input.Key.Down || key == System.Windows.Input.Key.Right || key == System.Windows.Input.Key.Up || key == System.Windows.Input.Key.Left))
			{
				if (!startRubberBand)
				{
					if ((isDown))
					{
						if (!base.IsControlDown)
						{
							PerformNudge(key, 0);
						}
						return true;
					}
					else
					{
						EndNudge();
					}
				}
			}
			return base.OnKey(key, isDown);
		}

		protected virtual void EndNudge()
		{
		}

		/// <summary>
		/// One unit, or ten with Shift, divided by the zoom factor, rounded and kept at least 1. At
		/// zoom 0.25 with Shift the step is 40, and at zoom 4 without Shift it is 0.25, which
		/// rounds to 0 and becomes 1. Math.Round rounds halves to even, so 2.5 at zoom 4 with Shift
		/// gives 2.
		/// </summary>
		protected virtual double NudgeAmount
		{
			get
			{
				var space = (base.IsShiftDown ? 10 : 1) / base.ActiveView.ZoomFactor;
				space = Math.Max(1, Math.Round(space));
				return space;
			}
		}

		/// <summary>
		/// Refuses an empty selection or one that contains any locked element. The offset is not
		/// checked here.
		/// </summary>
		protected virtual bool CanNudge(Vector offset)
		{
			if ((!ElementSelectionSet.IsEmpty))
			{
				return !((SceneViewModel)ActiveViewModel).ElementSelectionSet.Selection.Any(e => e.IsLocked);
			}
			return false;
		}

		/// <summary>
		/// A step of 0 means use NudgeAmount. Up is negative Y because screen Y grows downward.
		/// </summary>
		private void PerformNudge(System.Windows.Input.Key key, double step = 0)
		{
			double space = NudgeAmount;
			if (step != 0)
				space = step;
			Vector offset;
			switch (key)
			{
				case System.Windows.Input.Key.Left:
					offset = new Vector(-space, 0);
					break;
				case System.Windows.Input.Key.Right:
					offset = new Vector(space, 0);
					break;
				case System.Windows.Input.Key.Up:
					offset = new Vector(0, -space);
					break;
				case System.Windows.Input.Key.Down:
					offset = new Vector(0, space);
					break;
				default:
					throw new ArgumentOutOfRangeException("e.Key");
			}
			if (CanNudge(offset))
			{
				PerformNudge(offset);
			}
		}

		/// <summary>
		/// Gives each selected element a multiplier of (1, 1), indexed in the same order as the
		/// second loop, so all elements move by the same offset. The moves are grouped in one Nudge
		/// transaction, and the tracker is then refreshed so that the adorner follows.
		/// </summary>
		protected virtual void PerformNudge(Vector flowAmount)
		{
			List<Vector> axisFlips = new List<Vector>();
			bool isLocked = false;
			Vector axisStay = new Vector(1, 1);
			foreach (var element in ((SceneViewModel)ActiveViewModel).ElementSelectionSet.Selection)
			{
				if (!isLocked)
				{
					axisFlips.Add(axisStay);
				}
			}
			EnsureEditTransaction(Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties.StringTable.UndoUnit_Nudge);
			int i = 0;
			foreach (var element in ((SceneViewModel)ActiveViewModel).ElementSelectionSet.Selection)
			{
				TranslateElement((Base2DElement)element, new Vector(flowAmount.X * axisFlips[i].X, flowAmount.Y * axisFlips[i].Y));
				i++;
			}
			CommitEditTransaction();
			ActiveViewModel.SelectionTracker?.Invalidate();
			ActiveViewModel.SelectionTracker?.Update();
		}

		/// <summary>
		/// Needs an open EditTransaction. It records the rounded new TranslationX and TranslationY
		/// as undo units holding the old and new values.
		/// </summary>
		protected void TranslateElement(Base2DElement element, Vector offset)
		{
			double translationX = RoundingHelper.RoundLength(element.TranslationX + offset.X);
			double translationY = RoundingHelper.RoundLength(element.TranslationY + offset.Y);
			EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(
				ActiveViewModel, element.DocumentNode, "TranslationX", element.TranslationX, translationX));
			EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(
				ActiveViewModel, element.DocumentNode, "TranslationY", element.TranslationY, translationY));
		}

		/// <summary>
		/// Exposes the base view and view model publicly under this class's types.
		/// </summary>
		public PhotomontageView ActiveView
		{
			get { return base.ActiveView; }
		}

		public PhotomontageViewModel ActiveViewModel
		{
			get { return base.ActiveViewModel; }
		}

		public SceneElementSelectionSet ElementSelectionSet
		{
			get { return (((SceneViewModel)ActiveViewModel).ElementSelectionSet); }
		}
	}
}

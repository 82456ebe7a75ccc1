using Telranix.Core;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks
{
    /// <summary>
    /// Describes a task which transforms Photomontage elements.
    /// </summary>
    public class TranslateTask : TransformTask
    {
        /// <summary>
        /// Drag start position.
        /// </summary>
        Point dragStart;

        /// <summary>
        /// Drag current position.
        /// </summary>
        Point dragCurrent;

        /// <summary>
        /// Indicates whether the constraint keys are down.
        /// </summary>
        bool constraint;

        /// <summary>
        /// Translation of the selection tracker, or of the element, at the start of translation.
        /// </summary>
        Vector startSelectionTranslation;

        /// <summary>
        /// Last translation delta. This value used to prevent a translation when the delta is not changed.
        /// It avoids the drawing be invalidated if it is not necessary.
        /// </summary>
        Vector lastDelta;

        /// <summary>
        /// Bounds in parent at the start of translation.
        /// This value is used to find the closest snapping edge to snap with.
        /// </summary>
        Rect startBoundsInParent;

        /// <summary>
        /// Translation of the edited element at the start of translation.
        /// </summary>
        Vector startTranslation;

        /// <summary>
        /// These fields are set by the selection behavior through WasButtonDown,
        /// IsTextCursorEnable and ElementUnderCursor; a click repeat counts only when
        /// RunningClickRepeat is true and savedElement holds a RichTextElement.
        /// </summary>
        internal int countClick = 0;
        internal bool RunningClickRepeat = false;
        internal Base2DElement savedElement = null;

        /// <summary>
        /// Number of quick repeated presses before this one.
        /// </summary>
        public int WasButtonDown
        {
            get { return countClick; }
            set { countClick = value; }
        }

        /// <summary>
        /// True when releasing without moving should enter text editing.
        /// </summary>
        public bool IsTextCursorEnable
        {
            get { return RunningClickRepeat; }
            set { RunningClickRepeat = value; }
        }

        /// <summary>
        /// The element under the pointer when the button went down.
        /// </summary>
        public Base2DElement ElementUnderCursor
        {
            get { return savedElement; }
            set { savedElement = value; }
        }

        protected SelectionBehavior _selectionBehavior;

        /// <summary>
        /// Initializes a new instance of the <see cref="TranslateTask"/> class.
        /// </summary>
        /// <param name="ctx">The context.</param>
        public TranslateTask(DesignSurface.Tools.ToolBehaviorContext ctx, SelectionBehavior selectionBehavior) : base(ctx)
        {
            _selectionBehavior = selectionBehavior;
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        virtual protected void Initialize()
        {
        }

        #region Mouse interactions

        /// <summary>
        /// Called when button is pressed
        /// </summary>
        /// <param name="pointerPosition">Pointer position.</param>
        /// <returns>True if the button is down, false otherwise</returns>
        protected override bool OnButtonDown(Point pointerPosition)
        {
            // Start values are captured here, before any drag, so every later delta is measured
            // from the press position.
            dragStart = pointerPosition;
            lastDelta = new Vector(0.0, 0.0);
            // Reading EditingElement assumes there is a primary selection; with none this throws.
            startTranslation = new Vector(EditingElement.TranslationX, EditingElement.TranslationY);
            if (EditingElementSet != null)
            {
                startSelectionTranslation = new Vector(EditingElementSet.RenderTransform.TranslationX, EditingElementSet.RenderTransform.TranslationY);
                startBoundsInParent = EditingElementSet.BoundsInParent;
            }
            else
            {
                startSelectionTranslation = new Vector(EditingElement.TranslationX, EditingElement.TranslationY);
                startBoundsInParent = EditingElement.GetBoundsInParent();
            }
            // Initialize is called last so subclasses see the start state already recorded.
            Initialize();
            return true;
        }

        /// <summary>
        /// Called when drag gesture occurs
        /// </summary>
        /// <param name="dragStartPosition">Drag start position.</param>
        /// <param name="dragCurrentPosition">Drag current position.</param>
        protected override void _OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            dragCurrent = dragCurrentPosition;
            // Shift is re-read on every move, so the constraint can be switched on or off
            // mid-drag.
            constraint = IsShiftDown;
            // Compute the raw new drag delta.
            UpdateDrag();
        }

        /// <summary>
        /// Constrains vector to horizontal or vertical translation.
        /// </summary>
        /// <param name="vector">Vector which represents translation of object.</param>
        /// <returns>Constrained vector.</returns>
        private Vector ConstrainPosition(Vector vector)
        {
            Vector constrained = vector;

            // The larger component wins. Example: (30, 10) becomes (30, 0), while a tie such as
            // (10, 10) keeps Y and becomes (0, 10).
            if (System.Math.Abs(vector.X) > System.Math.Abs(vector.Y))
            {
                constrained.Y = 0.0;
                return constrained;
            }

            constrained.X = 0.0;
            return constrained;
        }

        /// <summary>
        /// Update drag
        /// </summary>
        private void UpdateDrag()
        {
            // Find the closest element and snap.
            Vector newDelta = (dragCurrent - dragStart);

            // The engine starts lazily on the first drag step. The selected elements are excluded
            // from snap targets so the selection never snaps to itself.
            if (!SnappingEngine.IsStarted)
            {
                List<Base2DElement> removedElements = new List<Base2DElement>();

                if (EditingElementSet != null)
                {
                    removedElements.AddRange(EditingElementSet.Selection);
                }

                SnappingEngine.Start(Behavior, EditingElement, removedElements);
            }

            // Snapping uses the start bounds plus the raw delta and returns a correction that is
            // added on. Example: raw delta (12, 0) with a correction (-2, 0) gives (10, 0).
            Vector snappedDelta = SnappingEngine.SnapRect(startBoundsInParent, newDelta,
                (EdgeFlags.Left | EdgeFlags.Top | EdgeFlags.Right | EdgeFlags.Bottom));
            newDelta += snappedDelta;

            // Apply constraint if needed
            if (constraint)
            {
                // The constraint is applied after snapping, so it can cancel the snapped
                // correction on the zeroed axis.
                newDelta = ConstrainPosition(newDelta);
            }

            // Unchanged deltas add no undo units and cause no redraw. While Alt is held nothing is
            // applied, and lastDelta keeps its earlier value.
            if (newDelta != lastDelta && !IsAltDown)
            {
                ApplyTranslation(newDelta);

                // Remember the last translation in order to determine whether we need to redraw or not.
                lastDelta = newDelta;
            }
        }

        /// <summary>
        /// Applies a translation transformation to the element or element set.
        /// </summary>
        /// <param name="delta">The translation vector.</param>
        virtual protected void ApplyTranslation(Vector delta)
        {
            CanonicalTransform transform = new CanonicalTransform();

            // Only the primary element is moved here; TranslateElementsTask overrides this to move
            // every selected element.
            transform.TranslationX = startTranslation.X + delta.X;
            transform.TranslationY = startTranslation.Y + delta.Y;

            UpdateElementTransform(EditingElement, transform, TransformFlags.Translation, Size.Empty, LayoutFlags.None);
        }

        /// <summary>
        /// Gets the undo unit string.
        /// </summary>
        /// <value>The undo unit string.</value>
        public override string UndoUnitString
        {
            get
            {
                // undo unit string is different when we are moving every nodes and just one
                if (EditingElementSet != null && EditingElementSet.Selection.Count > 1)
                {
                    // The format string receives the selection count, for example 3 for three
                    // moved elements.
                    return string.Format(CultureInfo.CurrentCulture, StringTable.UndoUnit_TranslateMultiple, EditingElementSet.Selection.Count);
                }
                else if (EditingElementSet != null && EditingElement != null)
                {
                    // The element's runtime type name serves as the label in the single-element
                    // message.
                    string label = EditingElement.GetType().Name;
                    return string.Format(CultureInfo.CurrentCulture, StringTable.UndoUnit_TranslateOne, label);
                }
                else
                {
                    return StringTable.UndoUnit_Translate;
                }
            }
        }

        /// <summary>
        /// Called when click gesture ends
        /// </summary>
        /// <param name="pointerPosition">Pointer position.</param>
        /// <param name="clickCount">Click count.</param>
        /// <returns>Always true</returns>
        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            // A double-click on a primary text element starts text editing at the pointer position
            // before the task ends.
            if (clickCount == 2 && this.EditingElementSet != null && this.EditingElementSet.PrimarySelection != null && this.EditingElementSet.PrimarySelection is RichTextElement)
            {
                _selectionBehavior.Edit(this.EditingElementSet.PrimarySelection as RichTextElement, pointerPosition);
            }
            else
            {
                if (RunningClickRepeat && savedElement != null && savedElement is RichTextElement)
                {
                    _selectionBehavior.Edit(savedElement as RichTextElement, pointerPosition);
                }
            }

            // The base call must still run so the transaction is committed and the task is popped
            // even after editing has started.
            return base.OnClickEnd(pointerPosition, clickCount);
        }
        #endregion
    }
}

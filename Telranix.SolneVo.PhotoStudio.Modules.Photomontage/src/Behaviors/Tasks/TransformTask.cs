using Telranix.Core;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors.Tasks;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks
{
    /// <summary>
    /// Describes a task which transforms Photomontage elements.
    /// </summary>
    public class TransformTask : PhotoStudioToolBehavior
    {
        /// <summary>
        /// The edge flags.
        /// </summary>
        private EdgeFlags edgeFlags;

        /// <summary>
        /// Tool behavior context.
        /// </summary>
        public ToolBehaviorContext Behavior
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the element being edited.
        /// </summary>
        /// <value>The element being edited.</value>
        public Base2DElement EditingElement
        {
            // The primary selection of the selection tracker is the element that single-element
            // operations such as the per-element translation act on.
            get { return EditingElementSet.PrimarySelection; }
        }

        /// <summary>
        /// Gets whether the given flags, or a combination thereof, are set.
        /// </summary>
        /// <param name="flagsToTest">The flags to test. The result indicates whether one of the bits in the flags to test are set.</param>
        /// <returns><c>true</c> if one or more flag are set, <c>false</c> otherwise.</returns>
        public bool TestFlags(EdgeFlags flagsToTest)
        {
            // Any overlap counts, so testing a combination such as Left | Top returns true when
            // either bit is set, not only when both are.
            return ((edgeFlags & flagsToTest) != 0);
        }

        /// <summary>
        /// Gets the snapping engine the behavior is attached to.
        /// </summary>
        /// <value>The snapping engine the behavior is attached to.</value>
        public SnappingEngine SnappingEngine
        {
            // The cast assumes the context always supplies this engine type; another type throws
            // InvalidCastException here.
            get { return (SnappingEngine)Behavior.SnappingEngine; }
        }

        /// <summary>
        /// Gets the edit scene node set.
        /// </summary>
        /// <value>The edit scene node set.</value>
        public AdornerSceneNodeSet EditingElementSet
        {
            get
            {
                // a base2d element is always in a scene node set
                PhotomontageViewModel viewModel = Behavior.View.ViewModel as PhotomontageViewModel;
                // The tracker is read from the view model on every access rather than cached, so
                // it follows whichever view model is current.
                return viewModel.SelectionTracker;
            }
        }

        #region Implementation detail

        /// <summary>
        /// Gets or sets the edge flags.
        /// </summary>
        /// <value>The edge flags.</value>
        public EdgeFlags EdgeFlags
        {
            get { return edgeFlags; }
            set { edgeFlags = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransformTask"/> class.
        /// </summary>
        /// <param name="ctx">The context.</param>
        public TransformTask(ToolBehaviorContext ctx) : base(ctx)
        {
            Behavior = ctx;
        }

        /// <summary>
        /// Gets a point on element bounds by edge rule.
        /// </summary>
        /// <param name="edgeFlags">Rule which determines on which edge to place the anchor.</param>
        /// <param name="matrix">The matrix used to transform the anchor.</param>
        /// <returns>The anchor point.</returns>
        protected Point GetAnchorPoint(EdgeFlags edgeFlags, Matrix matrix = default(Matrix))
        {
            // Get a rectangle in the selection's coordinate system
            Rect rect;
            // With a selection tracker the anchor is taken from the union of all selected bounds,
            // so snapping treats the selection as one rectangle.
            if (EditingElementSet != null)
                rect = EditingElementSet.Bounds; // snap with union of each element bounds
            else
                rect = EditingElement.GetBounds();

            // Compute the middle point
            Point anchor = new Point(
                (rect.Left + rect.Right) / 2d,
                (rect.Top + rect.Bottom) / 2d);

            // For each flag set. set the left or right coordinate
            if ((edgeFlags & EdgeFlags.Left) != 0)
            {
                // Left wins over Right when both are set, so a flag combination never yields a
                // point outside the rectangle's horizontal extent.
                anchor.X = rect.Left;
            }
            else if ((edgeFlags & EdgeFlags.Right) != 0)
            {
                anchor.X = rect.Right;
            }

            // For each flag set. set the top or bottom coordinate
            if ((edgeFlags & EdgeFlags.Top) != 0)
            {
                // Top wins over Bottom in the same way; with neither set the anchor stays at the
                // vertical middle.
                anchor.Y = rect.Top;
            }
            else if ((edgeFlags & EdgeFlags.Bottom) != 0)
            {
                anchor.Y = rect.Bottom;
            }

            // translate anchor to Document by applying specified matrix
            if (matrix != default(Matrix))
            {
                // A default Matrix is all zeros, not the identity, so it marks "no transform". A
                // caller passing Matrix.Identity still gets the multiplication, which leaves the
                // point unchanged.
                anchor = anchor * matrix;
            }

            return anchor;
        }

        #region Mouse interactions

        /// <summary>
        /// Called when drag gesture occurs
        /// </summary>
        /// <param name="dragStartPosition">Drag start position.</param>
        /// <param name="dragCurrentPosition">Drag current position.</param>
        /// <returns>True</returns>
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            // The transaction is opened only once per gesture, so every drag step adds its undo
            // units to the same transaction and the whole drag undoes as one step.
            if (!IsEditTransactionOpen)
            {
                // Open an edit transaction the first time OnDrag is called
                EnsureEditTransaction(UndoUnitString);
            }

            // Subclasses do the actual work here; the transaction is guaranteed open before they
            // run.
            _OnDrag(dragStartPosition, dragCurrentPosition);
            return true;
        }

        /// <summary>
        /// Called when drag gesture occurs
        /// </summary>
        /// <param name="dragStartPosition">Drag start position.</param>
        /// <param name="dragCurrentPosition">Drag current position.</param>
        virtual protected void _OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
        }

        /// <summary>
        /// Gets the undo unit string.
        /// </summary>
        /// <value>The undo unit string.</value>
        public virtual string UndoUnitString
        {
            // The base task names its undo unit with an empty string; subclasses override this to
            // give a readable label.
            get { return string.Empty; }
        }
        #endregion

        /// <summary>
        /// Called when drag gesture ends
        /// </summary>
        /// <param name="dragStartPosition">Drag start position.</param>
        /// <param name="dragEndPosition">Drag end position.</param>
        /// <returns>Always true</returns>
        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            // Cleanup and commit must happen before the task removes itself, because AllDone still
            // uses the active view and the snapping engine.
            AllDone();
            PopSelf();
            return true;
        }

        /// <summary>
        /// Called when click gesture ends
        /// </summary>
        /// <param name="pointerPosition">Pointer position.</param>
        /// <param name="clickCount">Click count.</param>
        /// <returns>Always true</returns>
        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            // A click without drag ends the task the same way, committing whatever transaction
            // exists and popping the task.
            AllDone();
            PopSelf();
            return true;
        }

        /// <summary>
        /// Records undoable changes of the element transform and layout as selected by the flags.
        /// </summary>
        /// <param name="element"><see cref="Base2DElement"/></param>
        /// <param name="transform">Computed transform</param>
        /// <param name="flags">Transform values to update</param>
        /// <param name="size">New size</param>
        /// <param name="layoutFlags">Layout values to update</param>
        protected void UpdateElementTransform(Base2DElement element, CanonicalTransform transform, TransformFlags flags, Size size = default(Size), LayoutFlags layoutFlags = LayoutFlags.None)
        {
            // Values are rounded before being recorded, so stored properties never carry
            // floating-point noise from the drag arithmetic.
            double scaleX = RoundingHelper.RoundScale(transform.ScaleX);
            double scaleY = RoundingHelper.RoundScale(transform.ScaleY);
            double translationX = RoundingHelper.RoundLength(transform.TranslationX);
            double translationY = RoundingHelper.RoundLength(transform.TranslationY);
            double skewX = RoundingHelper.RoundLength(transform.SkewX);
            double skewY = RoundingHelper.RoundLength(transform.SkewY);
            double angle = RoundingHelper.RoundAngle(transform.RotationAngle);

            // Only properties whose flag is set get an undo unit; the others keep their current
            // values untouched.
            if ((flags & TransformFlags.ScaleX) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "ScaleX", element.ScaleX, scaleX));
            if ((flags & TransformFlags.ScaleY) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "ScaleY", element.ScaleY, scaleY));
            if ((flags & TransformFlags.TranslationX) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "TranslationX", element.TranslationX, translationX));
            if ((flags & TransformFlags.TranslationY) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "TranslationY", element.TranslationY, translationY));
            if ((flags & TransformFlags.SkewX) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "SkewX", element.SkewX, skewX));
            if ((flags & TransformFlags.SkewY) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "SkewY", element.SkewY, skewY));
            if ((flags & TransformFlags.Rotation) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "Rotation", element.Rotation, angle));

            // Size is rounded even when no layout flag is set, which is harmless for the default
            // or an empty size since nothing is recorded then.
            double width = RoundingHelper.RoundLength(size.Width);
            double height = RoundingHelper.RoundLength(size.Height);

            if ((layoutFlags & LayoutFlags.Width) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "Width", element.Width, width));
            if ((layoutFlags & LayoutFlags.Height) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "Height", element.Height, height));
        }

        /// <summary>
        /// This overload matches the CanonicalTransform one, except that width and height changes
        /// within IsClose tolerance of the current value are skipped, avoiding undo units that
        /// change nothing.
        /// </summary>
        protected void UpdateElementTransform(Base2DElement element, CanonicalDecomposition transform, TransformFlags flags, Size size = default(Size), LayoutFlags layoutFlags = LayoutFlags.None)
        {
            double scaleX = RoundingHelper.RoundScale(transform.ScaleX);
            double scaleY = RoundingHelper.RoundScale(transform.ScaleY);
            double translationX = RoundingHelper.RoundLength(transform.TranslationX);
            double translationY = RoundingHelper.RoundLength(transform.TranslationY);
            double skewX = RoundingHelper.RoundLength(transform.SkewX);
            double skewY = RoundingHelper.RoundLength(transform.SkewY);
            double angle = RoundingHelper.RoundAngle(transform.RotationAngle);

            if ((flags & TransformFlags.ScaleX) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "ScaleX", element.ScaleX, scaleX));
            if ((flags & TransformFlags.ScaleY) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "ScaleY", element.ScaleY, scaleY));
            if ((flags & TransformFlags.TranslationX) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "TranslationX", element.TranslationX, translationX));
            if ((flags & TransformFlags.TranslationY) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "TranslationY", element.TranslationY, translationY));
            if ((flags & TransformFlags.SkewX) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "SkewX", element.SkewX, skewX));
            if ((flags & TransformFlags.SkewY) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "SkewY", element.SkewY, skewY));
            if ((flags & TransformFlags.Rotation) != 0)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "Rotation", element.Rotation, angle));

            double width = RoundingHelper.RoundLength(size.Width);
            double height = RoundingHelper.RoundLength(size.Height);

            if ((layoutFlags & LayoutFlags.Width) != 0
                && !width.IsClose(element.Width))
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "Width", element.Width, width));
            if ((layoutFlags & LayoutFlags.Height) != 0
                && !height.IsClose(element.Height))
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveViewModel, element.DocumentNode, "Height", element.Height, height));
        }

        /// <summary>
        /// Gets the bounds of the specified element in its parent's coordinate system.
        /// </summary>
        /// <param name="element">Element for which to get the bounds.</param>
        /// <returns>The bounds of the element in its parent.</returns>
        protected Rect GetChildRect(Base2DElement element)
        {
            // Bounds are in the parent's coordinate system, the same space the snapping rectangles
            // use.
            return element.GetBoundsInParent();
        }

        /// <summary>
        /// Performs task specific cleanup before the edit transaction is committed.
        /// </summary>
        virtual protected void Finish()
        {
        }

        /// <summary>
        /// Indicates that the current task is done and cleanup should occur.
        /// </summary>
        virtual protected void AllDone()
        {
            // Stopping only a started engine keeps this safe for clicks that never dragged;
            // clearing snap lines with Rect.Empty removes the guides left from the drag.
            if (SnappingEngine.IsStarted)
            {
                SnappingEngine.Stop();
                PhotomontageView view = ActiveView as PhotomontageView;
                if (view != null)
                    view.SelectionTrackerAdorner?.UpdateSnapLines(Rect.Empty, null);
            }

            // Finish runs before the commit so any task-specific changes end up in the same undo
            // transaction.
            Finish();
            CommitEditTransaction();
        }
        #endregion
    }
}

namespace Telranix.SolneVo.DesignSurface.Tools 
{
    using System;
    using Telranix.SolneVo.Controls;
    using System.Windows;

    /// <summary>
    ///     Manages a behavior for the pan tool.
    /// </summary>
    public class PanToolBehavior : ToolBehaviorBase
    {
        #region Constructors
        /// <summary>
        ///     Initializes a new instance of the <see cref="PanToolBehavior"/> class.
        /// </summary>
        /// <param name="toolContext">
        ///     The tool context.
        /// </param>
        public PanToolBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        ///     Gets the mouse move interval in milliseconds.
        /// </summary>
        public override double MouseMoveInterval
        {
            get
            {
                // Zero sets no minimum spacing between mouse moves, so the view follows the
                // pointer on every move.
                return 0;
            }
        }

        /// <summary>
        ///     Indicates whether the active view should scroll automatically when the mouse pointer is motionless.
        /// </summary>
        /// <param name="mousePoint">
        ///     The mouse point.
        /// </param>
        /// <param name="artboardBoundary">
        ///     The boundary of the artboard.
        /// </param>
        /// <returns>
        ///     <c>true</c> to enable motionless auto scroll; otherwise, <c>false</c>.
        /// </returns>
        public override bool ShouldMotionlessAutoScroll(Point mousePoint, Rect artboardBoundary)
        {
            // Panning scrolls only by dragging, so the view never scrolls by itself while the
            // pointer rests.
            return false;
        }
        #endregion

        #region Mouse
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            var scrollView = this.ActiveView.Artboard;

            // Prevents double scrolling. 
            scrollView.IsInScroll = true;

            // Converts start and end points to the coordinate space of the artboard.
            var matrix = this.TransformToArtboard();
            // Both points use the same matrix, so their difference is measured in artboard units.
            dragStartPosition *= matrix;
            dragCurrentPosition *= matrix;

            // Adjusts viewing position.
            var delta = dragStartPosition - dragCurrentPosition;
            // Offsets move opposite to the pointer. With offset 200 and a drag from X 50 to X 80,
            // delta is -30 and the offset becomes 170, so the content follows the hand.
            scrollView.ChangeView(scrollView.HorizontalOffset + delta.X, scrollView.VerticalOffset + delta.Y, null);

            return true;
        }

        protected override bool OnButtonDown(Point pointerPosition)
        {
            this.Cursor = ToolCursors.Grabbing;

            return true;
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            // Clears the flag set in OnDrag, so other scrolling works again once the drag ends.
            this.ActiveView.Artboard.IsInScroll = false;

            return this.DoSomethingWhenMouseUp();
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            var scrollView = this.ActiveView.Artboard;
            // A click fits the whole image when that is possible; otherwise it zooms to 100%.
            if (scrollView.CanZoomToFit())
            {
                scrollView.ZoomToFit();
            }
            else
            {
                // Clamps the point into the content. With an extent of 2000 at zoom 2, the limit
                // is 1000, so X 1200 becomes 1000 and X -5 becomes 0.
                var viewport = new Point()
                {
                    X = Math.Max(0, Math.Min(pointerPosition.X, scrollView.ZoomedExtentWidth / scrollView.ZoomFactor)),
                    Y = Math.Max(0, Math.Min(pointerPosition.Y, scrollView.ZoomedExtentHeight / scrollView.ZoomFactor))
                };

                // SetValue sets the zoom to exactly 1 instead of scaling the current zoom.
                scrollView.ZoomAroundFixedPoint(1, ZoomValueAction.SetValue, viewport, CoordinateSpace.RelativeToViewport);
            }

            return DoSomethingWhenMouseUp();
        }

        /// <summary>
        /// Restores the open hand after the grabbing cursor shown on button down.
        /// </summary>
        private bool DoSomethingWhenMouseUp()
        {
            this.Cursor = ToolCursors.Grab;

            return true;
        }

        protected override void OnResume()
        {
            base.OnResume();

            this.Cursor = ToolCursors.Grab;
        }
        #endregion
    }
}

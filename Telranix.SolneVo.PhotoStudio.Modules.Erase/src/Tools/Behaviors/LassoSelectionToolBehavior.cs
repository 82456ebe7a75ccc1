/*
 * Lets the user draw a freehand selection, called Lasso, by recording pointer positions while
 * dragging. A button press starts a new point list, each drag step that moves far enough adds a
 * point and rebuilds an open polyline shown through MarqueeTrackerGeometry, and releasing the drag
 * hands the points and the current CombineMode to Selection.DrawGeometry. Pressing Escape drops
 * the points and the tracker, so the rest of that drag does no lasso tracking and draws nothing.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Selection;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors
{
    /// <summary>
    ///     Selection tool behavior with selection drawing implemented by a lasso.
    /// </summary>
    public class LassoSelectionToolBehavior : SelectionToolBehavior
    {
        #region Fields

        /// <summary>
        /// Points of the lasso in progress; null outside a drag or after Escape, and the drag
        /// handlers then only defer to the base class.
        /// </summary>
        private PointCollection _currentPoints;
        /// <summary>
        /// Backing field of MarqueeTrackerGeometry, replaced by a new geometry on each update and
        /// not edited in place.
        /// </summary>
        private StreamGeometry _lassoTrackerGeometry;

        #endregion

        #region Tool name

        /// <summary>
        ///     Name of the tool, used by the feather parameters.
        /// </summary>
        public override string ToolName => "Lasso";

        #endregion

        #region Mouse-Dependent Tool

        public StreamGeometry MarqueeTrackerGeometry
        {
            get { return _lassoTrackerGeometry; }
            set { SetAndRaisePropertyChanged(ref _lassoTrackerGeometry, value, "MarqueeTrackerGeometry"); }
        }

        #endregion

        #region Constructors

        /// <summary>
        ///     Constructor.
        /// </summary>
        public LassoSelectionToolBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }

        #endregion

        #region Events Handler

        protected override bool OnButtonDown(Point position)
        {
            // A fresh list for each press, so points from an earlier lasso never join the new one.
            _currentPoints = new PointCollection();
            _currentPoints.Add(position);

            return base.OnButtonDown(position);
        }

        /// <summary>
        ///     Called when the user drags the selection rectangle.
        /// </summary>
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            // Compatibility reasons
            if (_currentPoints == null)
                return base.OnDrag(dragStartPosition, dragCurrentPosition, scrollNow);

            // The minimum step shrinks as zoom grows, so fine strokes keep detail: at ZoomFactor 2
            // a point is added past 0.6, at ZoomFactor 0.5 only past 2.4.
            if (_currentPoints.Count > 0 && _currentPoints[_currentPoints.Count - 1].Distance(dragCurrentPosition) > 1.2 / ZoomFactor)
            {
                _currentPoints.Add(dragCurrentPosition);
                UpdateGeometry();
            }

            return base.OnDrag(dragStartPosition, dragCurrentPosition, scrollNow);
        }

        private void UpdateGeometry()
        {
            var geometry = new StreamGeometry();

            using (var geometryContext = geometry.Open())
            {
                // The figure is neither filled nor closed, so the tracker shows only the drawn
                // path while dragging.
                geometryContext.BeginFigure(_currentPoints[0], false, false);
                for (var indexPoint = 1; indexPoint < _currentPoints.Count; indexPoint++)
                {
                    geometryContext.LineTo(_currentPoints[indexPoint], true, true);
                }
            }

            MarqueeTrackerGeometry = geometry;
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            // Clears the tracker before the selection is drawn, so the temporary path does not
            // stay on screen.
            MarqueeTrackerGeometry = null;

            // Compatibility reasons
            if (_currentPoints != null)
            {
                if (_currentPoints.Count > 0)
                    _hasChangedAfterDown |= Selection.DrawGeometry(_currentPoints, CombineMode);
            }

            // Resets the list so later drags without a new press skip lasso tracking.
            _currentPoints = null;

            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        protected override bool OnClickEnd(Point position, int clickCount)
        {
            return base.OnClickEnd(position, clickCount);
        }

        protected override bool OnHover(Point position)
        {
            return base.OnHover(position);
        }

        #endregion

        #region Cursor

        protected override Cursor OnQueryCursor(Point position)
        {
            // With no selection the combine mode has no visible effect, so the plain freehand
            // cursor is used.
            if (!HasSelection || CombineMode == SelectionCombineMode.Replace)
                return ToolCursors.Freehand;

            if (CombineMode == SelectionCombineMode.Union)
                return ToolCursors.FreehandUnion;

            if (CombineMode == SelectionCombineMode.Intersect)
                return ToolCursors.FreehandIntersect;

            // Any mode other than Replace, Union and Intersect reaches this exclude cursor.
            return ToolCursors.FreehandExclude;
        }

        #endregion

        #region Keyboard

        /// <summary>
        ///     Called when the user presses a key.
        /// </summary>
        /// <param name="key">The key pressed or released.</param>
        /// <param name="isDown">Indicates whether the key is pressed or released.</param>
        /// <returns>A value indicating whether the message was treated.</returns>
        protected override bool OnKey(Key key, bool isDown)
        {
            if (key == Key.Escape && isDown)
            {
                // Clearing both lets Escape cancel the lasso mid-drag; the key is still passed on
                // to the base class.
                _currentPoints = null;
                MarqueeTrackerGeometry = null;
            }

            return base.OnKey(key, isDown);
        }

        #endregion
    }
}

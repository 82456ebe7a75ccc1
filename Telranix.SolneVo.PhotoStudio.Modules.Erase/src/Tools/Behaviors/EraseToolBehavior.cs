using System;
using System.Windows;
using System.Windows.Input;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors
{
    /// <summary>
    /// Base for erase tools: caches zoom times screen DPI scale per axis so image-space sizes and
    /// distances can be converted to and from screen units.
    /// </summary>
    public class EraseToolBehavior : PhotoStudioToolBehavior
    {
        private double _dpiXZoom;
        private double _dpiYZoom;
        private double _zoomFactor;

        public EraseToolBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
            // Neutral scale until attached, so ScaleLength and Distance work before the artboard
            // is known instead of dividing by zero.
            _dpiXZoom = 1.0;
            _dpiYZoom = 1.0;
        }

        internal EraserSettings GetEraserSettings() => EraserSettings.Default;

        /// <summary>
        ///     The minimal time interval needed by the tool. A tool than needs to be updated when it moves, no matter how small
        ///     the amount must use a 0 interval. Such a tool will be 'called' more often.
        /// </summary>
        public override double MouseMoveInterval => 0.0;

        protected virtual bool UseQueryCursor => true;

        protected override void OnAttach()
        {
            // Computed before base.OnAttach so any setup it triggers already sees the current
            // scale.
            _dpiXZoom = Artboard.ZoomFactor * Artboard.DpiScaleX;
            _dpiYZoom = Artboard.ZoomFactor * Artboard.DpiScaleY;
            base.OnAttach();
            ZoomFactor = Artboard.ZoomFactor;

            // Every handler added here must be removed in OnDetach under the same UseQueryCursor
            // test, or the artboard keeps this behavior alive.
            Artboard.ZoomFactorChanged += Artboard_ZoomFactorChanged;
            if (UseQueryCursor)
            {
                Artboard.QueryCursor += OnQueryCursor;
            }
        }

        protected override void OnDetach()
        {
            Artboard.ZoomFactorChanged -= Artboard_ZoomFactorChanged;
            if (UseQueryCursor)
            {
                Artboard.QueryCursor -= OnQueryCursor;
            }
            // Eraser settings are saved before base detach, while the tool is still active.
            GetEraserSettings().Save();
            base.OnDetach();
        }

        #region Helpers

        /// <summary>
        /// Null when the active view is not a SceneView; callers in attach and detach assume it is
        /// set.
        /// </summary>
        public ScrollView Artboard => (ActiveView as SceneView)?.Artboard;


        public new EraseDocument ActiveDocument => base.ActiveDocument as EraseDocument;

        public new EraseView ActiveView => base.ActiveView as EraseView;


        public new EraseViewModel ActiveViewModel => base.ActiveViewModel as EraseViewModel;

        #endregion

        #region Cursor

        private void OnQueryCursor(object sender, QueryCursorEventArgs e)
        {
            var artboard = (ScrollView)sender;
            // While the artboard owns mouse scrolling, the grab cursors take precedence over any
            // tool-specific cursor.
            if (artboard.HandlesMouseScrolling)
            {
                // "Ref" hand cursor for Mouse scrolling
                e.Cursor = artboard.IsPanning ? ToolCursors.Grabbing : ToolCursors.Grab;
            }
            else
            {
                e.Cursor = OnQueryCursorCore(artboard, e);
            }
        }

        protected virtual Cursor OnQueryCursorCore(ScrollView artboard, QueryCursorEventArgs e)
        {
            var contentElement = artboard.Content as IInputElement;
            // The position is taken relative to the artboard content, so subclasses receive image
            // coordinates rather than viewport ones.
            var position = InputManager.Current.PrimaryMouseDevice.GetPosition(contentElement);
            return OnQueryCursor(position);
        }

        /// <summary>
        ///     Should be overidden by subclasses to return a custom cursor.
        /// </summary>
        /// <param name="position">The position pointed by the mouse in the image.</param>
        protected virtual Cursor OnQueryCursor(Point position)
        {
            return Cursors.Arrow;
        }

        #endregion

        #region Zoom Change

        private void Artboard_ZoomFactorChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var artboard = (ScrollView)sender;
            ZoomFactor = artboard.ZoomFactor;
            _dpiXZoom = artboard.ZoomFactor * artboard.DpiScaleX;
            _dpiYZoom = artboard.ZoomFactor * artboard.DpiScaleY;

            // Update cached position accordingly to zoomFactor
            var contentElement = (artboard.Content as IInputElement);
            // The cached pointer position is refreshed only when the mouse is directly over the
            // content; otherwise the old value stays.
            if (InputManager.Current.PrimaryMouseDevice.DirectlyOver == contentElement)
            {
                PointerPosition = InputManager.Current.PrimaryMouseDevice.GetPosition(contentElement);
            }

            OnZoomChanged();
        }

        protected virtual void OnZoomChanged()
        {
        }

        #endregion

        #region Zoom factor

        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set { SetAndRaisePropertyChanged(ref _zoomFactor, value, "ZoomFactor"); }
        }

        /// <summary>
        /// Scales the same way a cliping tool with a diameter of "length" pixels located on the images would be scaled by the zoom factor.
        /// </summary>
        public Vector ScaleLength(double length)
        {
            // Example: length 10 at zoom 2 and DPI scale 1.5 gives a vector of (30, 30).
            return new Vector(length * _dpiXZoom, length * _dpiYZoom);
        }

        /// <summary>
        /// Computes the distance between two Y and X points in the source bitmap.
        /// </summary>
        public double Distance(Point p1, Point p2)
        {
            // Divides by the scale to convert screen deltas back to bitmap pixels; at zoom 2, a
            // 20-unit screen gap is 10 pixels.
            var deltaX = (p1.X - p2.X) / _dpiXZoom;
            var deltaY = (p1.Y - p2.Y) / _dpiYZoom;
            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        }

        /// <summary>
        /// Computes the squared distance between two Y and X points in the source bitmap.
        /// </summary>
        public double SquaredDistance(Point p1, Point p2)
        {
            var deltaX = (p1.X - p2.X) / _dpiXZoom;
            var deltaY = (p1.Y - p2.Y) / _dpiYZoom;
            // Skips the square root, for cheap threshold comparisons against a squared radius.
            return deltaX * deltaX + deltaY * deltaY;
        }
        #endregion

    }
}

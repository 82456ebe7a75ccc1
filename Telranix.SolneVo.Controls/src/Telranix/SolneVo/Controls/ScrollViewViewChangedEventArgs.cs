/*
 * Carries a snapshot of a scroll view's state after a view change: the offset, the zoom factor,
 * the zoomed extent and the viewport, each paired with how much it changed. The constructor is
 * internal, so only code in this assembly creates instances. Every value is fixed once it is
 * constructed. Each Vector or Size field is exposed as separate horizontal and vertical
 * properties, or as width and height properties.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class ScrollViewViewChangedEventArgs : RoutedEventArgs
    {
        private readonly Vector _offset;
        private readonly Vector _offsetChange;
        private readonly double _zoom;
        private readonly double _zoomChange;
        private readonly Size _zoomedExtent;
        /// <summary>
        /// The change values are stored as Vector: X holds the horizontal or width change and Y
        /// holds the vertical or height change, as the properties below read them.
        /// </summary>
        private readonly Vector _zoomedExtentChange;
        private readonly Size _viewport;
        private readonly Vector _viewportChange;

        internal ScrollViewViewChangedEventArgs(Vector offset, Vector offsetChange, double zoom, double zoomChange,
                                                Size zoomedExtent, Vector zoomedExtentChange, Size viewport, Vector viewportChange)
        {
            _offset = offset;
            _offsetChange = offsetChange;
            _zoom = zoom;
            _zoomChange = zoomChange;
            _zoomedExtent = zoomedExtent;
            _zoomedExtentChange = zoomedExtentChange;
            _viewport = viewport;
            _viewportChange = viewportChange;
        }

        public double HorizontalOffset
        {
            get { return _offset.X; }
        }

        public double VerticalOffset
        {
            get { return _offset.Y; }
        }

        public double Zoom
        {
            get { return _zoom; }
        }

        public double HorizontalChange
        {
            get { return _offsetChange.X; }
        }

        public double VerticalChange
        {
            get { return _offsetChange.Y; }
        }

        public double ZoomChange
        {
            get { return _zoomChange; }
        }

        public double ViewportWidth
        {
            get { return _viewport.Width; }
        }


        public double ViewportHeight
        {
            get { return _viewport.Height; }
        }

        public double ViewportWidthChange
        {
            get { return _viewportChange.X; }
        }

        public double ViewportHeightChange
        {
            get { return _viewportChange.Y; }
        }

        public double ZoomedExtentWidth
        {
            get { return _zoomedExtent.Width; }
        }

        public double ZoomedExtentHeight
        {
            get { return _zoomedExtent.Height; }
        }


        public double ZoomedExtentWidthChange
        {
            get { return _zoomedExtentChange.X; }
        }

        public double ZoomedExtentHeightChange
        {
            get { return _zoomedExtentChange.Y; }
        }

        /// <summary>
        /// Overriding this lets the routed event system call the handler through its typed delegate
        /// rather than a late-bound invoke. A handler of any other delegate type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            var handler = (ScrollViewViewChangedEventHandler)genericHandler;
            handler(genericTarget, this);
        }
    }
}

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Provides support for scrolling and zooming in a <see cref="ScrollView"/>.
    /// </summary>
    public sealed class ScrollPresenter : ContentPresenter, IScrollAndZoomInfo
    {
        /// <specialized>
        /// Identifies the <see cref="CanContentScroll"/> dependency property.
        /// </specialized>
        public static readonly DependencyProperty CanContentScrollProperty;

        /// <specialized>
        /// The <see cref="IScrollAndZoomInfo"/> element that is hosted by the <see cref="ScrollPresenter"/>.
        /// </specialized>
        private IScrollAndZoomInfo
            containingElement;

        /// <specialized>
        /// Encapsulates the scroll and zooming state of the <see cref="ScrollPresenter"/>.
        /// </specialized>
        private ScrollState
            scrollInfoState;

        /// <specialized>
        /// Enables the display of adorners at the presenter level.
        /// </specialized>
        private readonly AdornerLayer adornerLayer;

        /// <summary>
        /// Transforms the point in a <see cref="ScrollPresenter"/>'s coordinate system to the result's point in its <see cref="ScrollPresenter.Content"/>'s coordinate system.
        /// </summary>
        /// <param name="point">The point in the <see cref="ScrollPresenter"/>'s coordinate system.</param>
        /// <returns>The point in the the result's <see cref="ScrollPresenter.Content"/>'s coordinate system.</returns>
        /// <exception cref="T:System.ArgumentNullException">The result's <see cref="ScrollPresenter.Content"/> is <code>null</code>.</exception>
        internal Point ViewportPointToContent(Point point)
        {
            if (Content is not FrameworkElement content)
                throw new ArgumentNullException("content");
            return TransformToVisual(content).Transform(point);
        }

        /// <summary>
        /// Transforms the point in a <see cref="ScrollPresenter.Content"/>'s coordinate system to the result's point in its <see cref="ScrollPresenter"/>'s coordinate system.
        /// </summary>
        /// <param name="point">The point in the <see cref="ScrollPresenter.Content"/>'s coordinate system.</param>
        /// <returns>The point in the result's <see cref="ScrollPresenter"/>'s coordinate system.</returns>
        /// <exception cref="T:System.ArgumentNullException">The result's <see cref="ScrollPresenter.Content"/> is <code>null</code>.</exception>
        internal Point ContentPointToViewport(Point point)
        {
            if (Content is not FrameworkElement content)
                throw new ArgumentNullException("content");
            return content.TransformToVisual(this).Transform(point);
        }

        /// <summary>
        /// Calculates the zoom factor that would make a content of the specified size fit the viewport.
        /// </summary>
        /// <param name="documentSize">The size of the content to fit into the viewport.</param>
        /// <returns>The zoom factor that when applied to the content of the specified size will fit the viewport.</returns>
        public double CalculateZoomToFit(Size documentSize)
        {
            // Calculate zoom so that document fits in viewport.
            if (ViewportWidth > 0.0 && ViewportHeight > 0.0 && ZoomedExtentWidth > 0.0 && ZoomedExtentHeight > 0.0)
            {
                // Offset padding
                var padding = ViewportMargin;
                var x = Math.Max(ScrollView.RectangleTolerance, ViewportWidth - padding.Left - padding.Right)
                        / documentSize.Width;
                var y = Math.Max(ScrollView.RectangleTolerance, ViewportHeight - padding.Top - padding.Bottom)
                        / documentSize.Height;
                return Math.Min(x, y);
            }

            return 1.0;
        }

        /// <summary>
        /// Calculates the zoom factor that would make a content of the specified size fill the viewport.
        /// </summary>
        /// <param name="documentSize">The size of the content to fill the viewport.</param>
        /// <returns>The zoom factor that when applied to the content of the specified size will fill the viewport.</returns>
        public double CalculateZoomToFill(Size documentSize)
        {
            // Calculate zoom so that document fills the viewport
            if (ViewportWidth > 0.0 && ViewportHeight > 0.0 && ZoomedExtentWidth > 0.0 && ZoomedExtentHeight > 0.0)
            {
                // Unlike Fit, padding is ignored and the larger ratio is taken, so one axis
                // overflows. For example, a 1000×600 viewport and a 2000×600 document give
                // max(0.5, 1) = 1.
                var zoomX = ViewportWidth / documentSize.Width;
                var zoomY = ViewportHeight / documentSize.Height;
                return Math.Max(zoomX, zoomY);
            }

            return 1.0;
        }

        /// <summary>
        /// Changes the zoom level of the content to make the content fit the viewport.
        /// </summary>
        public void ZoomToFit()
        {
            var carryOutAdjust = false;

            if (ViewportWidth > 0.0 && ViewportHeight > 0.0)
            {
                // Calculate correct zoom scale
                var extentZoomFactor = scrollInfoState.RequestedZoomFactor;
                var documentSize =
                    new Size(ZoomedExtentWidth / extentZoomFactor, ZoomedExtentHeight / extentZoomFactor);
                var fitZoom = CalculateZoomToFit(documentSize);

                // Clamp zoom value to min/max values
                fitZoom = Math.Max(scrollInfoState.FitMinZoom,
                    Math.Min(scrollInfoState.FitMaxZoom, fitZoom));

                // The content centre is passed in zoomed units, but ZoomAroundFixedPoint
                // multiplies the point by the new zoom.
                carryOutAdjust = ZoomAroundFixedPoint(fitZoom, ZoomValueAction.SetValue,
                    new Point(ZoomedExtentWidth * 0.5, ZoomedExtentHeight * 0.5),
                    CoordinateSpace.RelativeToContent);
            }

            // The state is set after the zoom has been applied, because ZoomAroundFixedPoint's
            // ApplyView resets it to Normal.
            if (IsScrollOwner)
            {
                // Setting Fit keeps the layout re-fitting on every arrange.
                scrollInfoState.State = ZoomState.Fit;
            }

            if (carryOutAdjust) InvalidateArrange();
        }

        /// <summary>
        /// Changes the zoom level of the content to make the content fill the viewport. The viewport is panned to keep the middle of the content in the middle of the viewport.
        /// </summary>
        public void ZoomToFill()
        {
            var carryOutAdjust = false;
            if (ViewportWidth > 0.0 && ViewportHeight > 0.0)
            {
                var extentZoomFactor = scrollInfoState.RequestedZoomFactor;
                var zoomedExtentSize =
                    new Size(ZoomedExtentWidth / extentZoomFactor, ZoomedExtentHeight / extentZoomFactor);
                var zoom = CalculateZoomToFill(zoomedExtentSize);
                zoom = Math.Max(scrollInfoState.FitMinZoom,
                    Math.Min(scrollInfoState.FitMaxZoom, zoom));
                var midPoint = new Point(zoomedExtentSize.Width * 0.5, zoomedExtentSize.Height * 0.5);
                // The offset places the document's midpoint at the viewport centre. For example,
                // an unzoomed document of 800×600 at zoom 2 in a 1000×500 viewport gives an offset
                // of (300, 350).
                var centerOffset = new Vector(
                    midPoint.X * zoom - ViewportWidth * 0.5,
                    midPoint.Y * zoom - ViewportHeight * 0.5);
                carryOutAdjust = ApplyView(centerOffset.X, centerOffset.Y, zoom) != 0;
            }

            if (IsScrollOwner)
            {
                // Set after ApplyView for the same reason as ZoomToFit: ApplyView resets the state
                // to Normal.
                scrollInfoState.State = ZoomState.Fill;
            }

            if (carryOutAdjust)
            {
                InvalidateArrange();
            }
        }

        /// <summary>
        /// Changes the zoom level of the content to make the rectangle fit the viewport.
        /// </summary>
        /// <param name="rectangle">The rectangle to zoom in.</param>
        public void ZoomToFitRectangle(Rect rectangle)
        {
            // Each side is floored at the tolerance, so an empty or zero-size rectangle still
            // divides to a finite zoom.
            var documentSize = new Size(Math.Max(ScrollView.RectangleTolerance, rectangle.Width),
                Math.Max(ScrollView.RectangleTolerance, rectangle.Height));
            var changed = false;
            if (ViewportWidth > 0.0 && ViewportHeight > 0.0)
            {
                var fitZoom = CalculateZoomToFit(documentSize);
                // A rectangle zoom uses the general Min/Max limits and not the fit limits, and it
                // leaves the view in Normal state.
                fitZoom = Math.Max(scrollInfoState.MinZoom,
                    Math.Min(scrollInfoState.MaxZoom, fitZoom));
                var point = new Point(rectangle.X + rectangle.Width * 0.5, rectangle.Y + rectangle.Height * 0.5);
                changed = ZoomAroundFixedPoint(fitZoom, ZoomValueAction.SetValue, point,
                    CoordinateSpace.RelativeToContent);
            }

            if (IsScrollOwner)
            {
                scrollInfoState.State = ZoomState.Normal;
            }

            if (changed)
            {
                InvalidateArrange();
            }
        }

        public ScrollPresenter()
        {
            try
            {
                // The result of the constructor lookup is discarded and the layer stays null on
                // both paths, so no adorner layer is ever attached; every adorner branch below is
                // inactive.
                _ = typeof(AdornerLayer).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
                adornerLayer = null;
            }
            catch (Exception)
            {
                adornerLayer = null;
            }
        }

        /// <summary>
        /// Moves the viewport slightly up.
        /// </summary>
        public void LineUp()
        {
            if (IsScrollOwner)
            {
                // Line steps are 16 units and wheel steps are 48, both in zoomed extent
                // coordinates, so they cover less content as the zoom grows.
                SetVerticalOffset(VerticalOffset - 16.0);
            }
        }

        /// <summary>
        /// Moves the viewport slightly down.
        /// </summary>
        public void LineDown()
        {
            if (IsScrollOwner)
            {
                SetVerticalOffset(VerticalOffset + 16.0);
            }
        }

        /// <summary>
        /// Moves the viewport slightly left.
        /// </summary>
        public void LineLeft()
        {
            if (IsScrollOwner)
            {
                SetHorizontalOffset(HorizontalOffset - 16.0);
            }
        }

        /// <summary>
        /// Moves the viewport slightly right.
        /// </summary>
        public void LineRight()
        {
            if (IsScrollOwner)
            {
                SetHorizontalOffset(HorizontalOffset + 16.0);
            }
        }

        /// <summary>
        /// Moves the viewport up by one page size.
        /// </summary>
        public void PageUp()
        {
            if (IsScrollOwner)
            {
                SetVerticalOffset(VerticalOffset - ViewportHeight);
            }
        }

        /// <summary>
        /// Moves the viewport down by one page size.
        /// </summary>
        public void PageDown()
        {
            if (IsScrollOwner)
            {
                SetVerticalOffset(VerticalOffset + ViewportHeight);
            }
        }

        /// <summary>
        /// Moves the viewport left by one page size.
        /// </summary>
        public void PageLeft()
        {
            if (IsScrollOwner)
            {
                SetHorizontalOffset(HorizontalOffset - ViewportWidth);
            }
        }

        /// <summary>
        /// Moves the viewport right by one page size.
        /// </summary>
        public void PageRight()
        {
            if (IsScrollOwner)
            {
                SetHorizontalOffset(HorizontalOffset + ViewportWidth);
            }
        }

        /// <summary>
        /// Reacts to a mouse wheel up event and moves the viewport up.
        /// </summary>
        public void MouseWheelUp()
        {
            if (IsScrollOwner)
            {
                SetVerticalOffset(VerticalOffset - 48.0);
            }
        }

        /// <summary>
        /// Reacts to a mouse wheel down event and moves the viewport down.
        /// </summary>
        public void MouseWheelDown()
        {
            if (IsScrollOwner)
            {
                SetVerticalOffset(VerticalOffset + 48.0);
            }
        }

        /// <summary>
        /// Reacts to a mouse wheel left event and moves the viewport left.
        /// </summary>
        public void MouseWheelLeft()
        {
            if (IsScrollOwner)
            {
                SetHorizontalOffset(HorizontalOffset - 48.0);
            }
        }

        /// <summary>
        /// Reacts to a mouse wheel right event and moves the viewport right.
        /// </summary>
        public void MouseWheelRight()
        {
            if (IsScrollOwner)
            {
                SetHorizontalOffset(HorizontalOffset + 48.0);
            }
        }

        /// <summary>
        /// Moves the viewport horizontally to the specified offset position.
        /// </summary>
        /// <param name="offset">The position to scroll to.</param>
        public void SetHorizontalOffset(double offset)
        {
            if (IsScrollOwner)
            {
                // When scrolling outside the bounds is allowed, the offset is taken as given,
                // including negative values; only CoerceOffsets limits it later.
                var horizontalOffset = CanScrollOutsideBounds
                    ? offset
                    : ValidateOffset(offset, "HorizontalOffset");
                // Tiny differences are ignored, so repeated identical scrolls neither queue layout
                // nor leave Fit or Fill.
                if (!DoubleUtil.AreClose(scrollInfoState.RequestedOffset.X, horizontalOffset))
                {
                    scrollInfoState.RequestedOffset.X = horizontalOffset;
                    scrollInfoState.State = ZoomState.Normal;
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Moves the viewport vertically to the specified offset position.
        /// </summary>
        /// <param name="offset">The position to scroll to.</param>
        public void SetVerticalOffset(double offset)
        {
            if (IsScrollOwner)
            {
                var verticalOffset =
                    CanScrollOutsideBounds ? offset : ValidateOffset(offset, "VerticalOffset");
                if (!DoubleUtil.AreClose(scrollInfoState.RequestedOffset.Y, verticalOffset))
                {
                    scrollInfoState.RequestedOffset.Y = verticalOffset;
                    scrollInfoState.State = ZoomState.Normal;
                    InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Changes the zoom level of the contents to a specific factor without considering the mouse cursor or the center of the viewport the zoom center point.
        /// An alternative way to change the zoom is to call the <see cref="MouseWheelZoom"/>
        /// method or to directly set the <see cref="ScrollPresenter.ZoomFactor"/> property which both cause the
        /// zoom to be relative to a certain point.
        /// </summary>
        /// <param name="zoom">The new new zoom factor to be set.</param>
        public void ZoomToFactor(double zoom)
        {
            if (IsScrollOwner)
            {
                // Only the requested factor and the state change. The offsets are kept as they are, so the view
                // zooms around the content origin rather than a fixed point.
                var newZoom = ValidateZoomFactor(zoom, "ZoomFactor");
                if (!DoubleUtil.AreClose(scrollInfoState.RequestedZoomFactor, newZoom))
                {
                    scrollInfoState.RequestedZoomFactor = newZoom;
                    scrollInfoState.State = ZoomState.Normal;
                    // Measure rather than arrange, because the extent is recomputed from the zoom
                    // during measure.
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Returns 0 when nothing changed or the presenter is not the owner, 1 when the zoom
        /// changed (a measure is queued, because the extent depends on zoom), and 2 when only the
        /// offsets changed (an arrange is queued). Any change resets the state to Normal, so
        /// callers that want Fit or Fill set the state again afterwards.
        /// </summary>
        private int ApplyView(double offsetX, double offsetY, double zoomFactor)
        {
            if (IsScrollOwner)
            {
                // Here the raw field is read instead of the property. The two are equivalent,
                // because this runs only for the owner.
                var useScrollOutside = scrollInfoState.CanScrollOutsideBounds2;
                var horizontalOffset =
                    useScrollOutside ? offsetX : ValidateOffset(offsetX, "HorizontalOffset");
                var verticalOffset =
                    useScrollOutside ? offsetY : ValidateOffset(offsetY, "VerticalOffset");
                // The zoom is only checked for NaN and floored at zero here. The Min/Max limits
                // are applied later in CoerceZoomFactor during measure.
                var zoom = ValidateZoomFactor(zoomFactor, "ZoomFactor");
                var changedZoom = !DoubleUtil.AreClose(scrollInfoState.RequestedZoomFactor, zoom);
                if (changedZoom ||
                    !DoubleUtil.AreClose(scrollInfoState.RequestedOffset.X, horizontalOffset) ||
                    !DoubleUtil.AreClose(scrollInfoState.RequestedOffset.Y, verticalOffset))
                {
                    scrollInfoState.State = ZoomState.Normal;
                    scrollInfoState.RequestedOffset.X = horizontalOffset;
                    scrollInfoState.RequestedOffset.Y = verticalOffset;
                    scrollInfoState.RequestedZoomFactor = zoom;
                    if (changedZoom)
                        InvalidateMeasure();
                    else
                        InvalidateArrange();
                    if (!changedZoom)
                        return 2;
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sets the mouse wheel zoom functionality of the <see cref="ScrollPresenter"/>.
        /// </summary>
        /// <param name="zoomChange">The amount to zoom with.</param>
        /// <param name="mousePoint">The point over which the content are zoomed in/out.</param>
        public void MouseWheelZoom(double zoomChange, Point mousePoint)
        {
            if (IsScrollOwner && Content is FrameworkElement)
            {
                // The applied factor is used as the base, not the requested one, so wheel steps
                // multiply from what is actually on screen.
                var zoomToAdjust = scrollInfoState.ZoomFactorValue;
                var mousePosition = mousePoint;
                // The cursor is mapped into content coordinates before the zoom changes, using the
                // current transform.
                var contentMouse = ViewportPointToContent(mousePoint);
                var newZoom = zoomToAdjust * zoomChange;
                newZoom = Math.Max(scrollInfoState.MinZoom,
                    Math.Min(scrollInfoState.MaxZoom, newZoom));
                newZoom = ValidateZoomFactor(newZoom, "newZoom");

                // Update offset for new zoom (i.e. keep the same content under the user's mouse)
                var newOffsetX = contentMouse.X * newZoom - mousePosition.X;
                var newOffsetY = contentMouse.Y * newZoom - mousePosition.Y;

                ChangeView(newOffsetX, newOffsetY, newZoom);
            }
        }

        /// <summary>
        /// Zooms around a fixed point in the view.
        /// </summary>
        /// <param name="zoomValue">The zoom factor.</param>
        /// <param name="action">The action which indicates how the zoom is applied.</param>
        /// <param name="fixedPoint">The fixed point to zoom around.</param>
        /// <param name="coordinateSpace">
        /// Specifies if the <paramref name="fixedPoint"/> value is relative 
        /// to the <see cref="ScrollPresenter"/> or to the <see cref="ScrollPresenter.Content"/>.
        /// </param>
        /// <returns>A value that indicates whether the view has been updated and/or the content was scrolled.</returns>
        public bool ZoomAroundFixedPoint(double zoomValue, ZoomValueAction action, Point fixedPoint, CoordinateSpace coordinateSpace)
        {
            if (IsScrollOwner)
            {
                var zoomFactor = scrollInfoState.ZoomFactorValue;

                // Viewport points are converted to content coordinates first. Content points are
                // used as given and multiplied by the new zoom.
                if (coordinateSpace == CoordinateSpace.RelativeToViewport)
                {
                    fixedPoint = ViewportPointToContent(fixedPoint);
                }

                double newZoom;
                switch (action)
                {
                    case ZoomValueAction.IncreaseByAbsoluteValue:
                        newZoom = zoomFactor + zoomValue;
                        break;
                    case ZoomValueAction.DecreaseByAbsoluteValue:
                        newZoom = zoomFactor - zoomValue;
                        break;
                    case ZoomValueAction.IncreaseByPercentageValue:
                        newZoom = zoomFactor * zoomValue;
                        break;
                    case ZoomValueAction.DecreaseByPercentageValue:
                        // A percentage value of 0 divides to infinity, and the clamp below then
                        // reduces it to the maximum.
                        newZoom = zoomFactor / zoomValue;
                        break;
                    default:
                        newZoom = zoomValue;
                        break;
                }

                // Fit and Fill use their own limits, so ZoomToFit and ZoomToFill can go beyond the
                // limits used for manual zoom.
                if (scrollInfoState.State == ZoomState.Fit || scrollInfoState.State == ZoomState.Fill)
                {
                    newZoom = Math.Max(scrollInfoState.FitMinZoom, Math.Min(scrollInfoState.FitMaxZoom, newZoom));
                }
                else
                {
                    newZoom = Math.Max(scrollInfoState.MinZoom, Math.Min(scrollInfoState.MaxZoom, newZoom));
                }

                newZoom = ValidateZoomFactor(newZoom, "newZoom");

                // Move such that the given fixedPoint in the document is still at the center of the viewport - so push it out from the center as appropriate
                var viewportCenter = new Point(ViewportWidth * 0.5, ViewportHeight * 0.5);
                var offsetX = viewportCenter.X - fixedPoint.X * newZoom;
                var offsetY = viewportCenter.Y - fixedPoint.Y * newZoom;

                return ApplyView(-offsetX, -offsetY, newZoom) != 0;
            }
            return false;
        }

        /// <summary>
        /// Sets a new state that combines the values of the <see cref="ScrollPresenter.ZoomFactor"/>, <see cref="IScrollAndZoomInfo.HorizontalOffset"/> and <see cref="IScrollAndZoomInfo.VerticalOffset"/>.
        /// </summary>
        /// <param name="offsetX">The <see cref="IScrollAndZoomInfo.HorizontalOffset"/> value.</param>
        /// <param name="offsetY">The <see cref="IScrollAndZoomInfo.VerticalOffset"/> value.</param>
        /// <param name="zoomFactor">The <see cref="ScrollPresenter.ZoomFactor"/> value.</param>
        public void ChangeView(double offsetX, double offsetY, double zoomFactor)
        {
            ApplyView(offsetX, offsetY, zoomFactor);
        }

        /// <summary>
        /// Sets a new state that combines the values of the <see cref="IScrollAndZoomInfo.ZoomState"/>, <see cref="ScrollPresenter.ZoomFactor"/>, <see cref="IScrollAndZoomInfo.HorizontalOffset"/> and <see cref="IScrollAndZoomInfo.VerticalOffset"/> properties.
        /// </summary>
        /// <param name="zoomState">The <see cref="IScrollAndZoomInfo.ZoomState"/> value.</param>
        /// <param name="offsetX">The <see cref="IScrollAndZoomInfo.HorizontalOffset"/> value.</param>
        /// <param name="offsetY">The <see cref="IScrollAndZoomInfo.VerticalOffset"/> value.</param>
        /// <param name="zoomFactor">The <see cref="ScrollPresenter.ZoomFactor"/> value.</param>
        public void SyncView(ZoomState zoomState, double offsetX, double offsetY, double zoomFactor)
        {
            // ApplyView has already queued measure or arrange. The extra arrange here follows the
            // state change made after ApplyView's reset to Normal.
            var carryOutAdjust = ApplyView(offsetX, offsetY, zoomFactor) != 0;

            if (IsScrollOwner)
            {
                scrollInfoState.State = zoomState;
            }

            if (carryOutAdjust)
                InvalidateArrange();
        }

        /// <summary>
        /// Scrolls the specified <see cref="Visual"/> into view.
        /// </summary>
        /// <param name="visual">The bounding visual.</param>
        /// <param name="rectangle">The content to bring on screen (relative to <see cref="ScrollPresenter.Content"/>).</param>
        /// <returns>
        /// The exposed portion of the content after the scroll operation (relative to <see cref="ScrollPresenter.Content"/>).
        /// </returns>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return MakeVisibleCore(visual, rectangle, true);
        }

        /// <summary>
        /// Gets or sets the margin used for viewing the content of the <see cref="ScrollPresenter"/> relative to the visible viewport using physical units.
        /// </summary>
        /// <returns>
        /// The empty space that is added around the viewport as a whole.
        /// </returns>
        public Thickness ViewportMargin
        {
            get
            {
                // When this presenter is not the scroll owner, its scroll and zoom properties read
                // as defaults and writes are ignored, because the content handles scrolling.
                if (!IsScrollOwner) return default;
                return scrollInfoState.Margin;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.Margin != value)
                {
                    scrollInfoState.Margin = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current scaling and zooming mode.
        /// </summary>
        /// <returns>
        /// One of the <see cref="T:Telranix.SolneVo.Controls.ZoomState"/> values.
        /// </returns>
        public ZoomState ZoomState
        {
            get
            {
                if (!IsScrollOwner) return ZoomState.Normal;
                return scrollInfoState.State;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.State != value)
                {
                    scrollInfoState.State = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the viewport can scroll outside the content that is displayed.
        /// </summary>
        /// <returns>
        /// true if the viewport can scroll outside the content that is displayed; otherwise, false.
        /// </returns>
        public bool CanScrollOutsideBounds
        {
            get
            {
                if (!IsScrollOwner) return false;
                return scrollInfoState.CanScrollOutsideBounds2;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.CanScrollOutsideBounds2 != value)
                {
                    scrollInfoState.CanScrollOutsideBounds2 = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the content provides a custom scrolling implementation.
        /// </summary>
        /// <returns>
        /// true if the content provides a custom scrolling implementation; otherwise, false.
        /// </returns>
        public bool CanContentScroll
        {
            get
            {
                return (bool)GetValue(CanContentScrollProperty);
            }
            set
            {
                SetValue(CanContentScrollProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the <see cref="ScrollPresenter"/> can scroll horizontally.
        /// </summary>
        /// <returns>
        /// true if the <see cref="ScrollPresenter"/> can scroll horizontally; otherwise, false.
        /// </returns>
        public bool CanHorizontallyScroll
        {
            get
            {
                if (!IsScrollOwner) return false;
                return scrollInfoState.CanHorizontallyScroll2;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.CanHorizontallyScroll2 != value)
                {
                    scrollInfoState.CanHorizontallyScroll2 = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the <see cref="ScrollPresenter"/> can scroll vertically.
        /// </summary>
        /// <returns>
        /// true if the <see cref="ScrollPresenter"/> can scroll vertically; otherwise, false.
        /// </returns>
        public bool CanVerticallyScroll
        {
            get
            {
                if (!IsScrollOwner) return false;
                return scrollInfoState.CanVerticallyScroll2;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.CanVerticallyScroll2 != value)
                {
                    scrollInfoState.CanVerticallyScroll2 = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum value which controls the minimum zoom factor.
        /// </summary>
        /// <remarks>
        /// This property is designed to be used from XAML code.
        /// </remarks>
        public double MinZoomFactor
        {
            get
            {
                // These fallbacks match the defaults in ScrollState, so a presenter that is not
                // the owner reports the same limits as a fresh one.
                if (!IsScrollOwner) return 0.1;
                return scrollInfoState.MinZoom;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.MinZoom != value)
                {
                    scrollInfoState.MinZoom = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum value which controls the maximum zoom factor.
        /// </summary>
        /// <remarks>
        /// This property is designed to be used from XAML code.
        /// </remarks>
        public double MaxZoomFactor
        {
            get
            {
                if (!IsScrollOwner) return 10.0;
                return scrollInfoState.MaxZoom;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.MaxZoom != value)
                {
                    scrollInfoState.MaxZoom = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum zoom factor for the <see cref="ZoomToFit"/> and <see cref="ZoomToFill"/> methods.
        /// </summary>
        public double FitMinZoomFactor
        {
            get
            {
                if (!IsScrollOwner) return 0.1;
                return scrollInfoState.FitMinZoom;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.FitMinZoom != value)
                {
                    scrollInfoState.FitMinZoom = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum zoom factor for the <see cref="ZoomToFit"/>  and <see cref="ZoomToFill"/> methods.
        /// </summary>
        public double FitMaxZoomFactor
        {
            get
            {
                if (!IsScrollOwner) return 10.0;
                return scrollInfoState.FitMaxZoom;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.FitMaxZoom != value)
                {
                    scrollInfoState.FitMaxZoom = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the content can be zoomed.
        /// </summary>
        public ZoomMode ZoomMode
        {
            get
            {
                if (!IsScrollOwner) return ZoomMode.Disabled;
                return scrollInfoState.Mode;
            }
            set
            {
                if (IsScrollOwner && scrollInfoState.Mode != value)
                {
                    scrollInfoState.Mode = value;
                    InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets the measured width of the full document under the current zoom factor.
        /// </summary>
        /// <remarks>
        /// This property is designed to be used from XAML code.
        /// </remarks>
        public double ZoomedExtentWidth
        {
            get
            {
                if (!IsScrollOwner) return 0.0;
                return scrollInfoState.ExtentSize.Width;
            }
        }

        /// <summary>
        /// Gets or sets the measured height of the full document under the current zoom factor.
        /// </summary>
        /// <remarks>
        /// This property is designed to be used from XAML code.
        /// </remarks>
        public double ZoomedExtentHeight
        {
            get
            {
                if (!IsScrollOwner) return 0.0;
                return scrollInfoState.ExtentSize.Height;
            }
        }

        /// <summary>
        /// Gets or sets the measured width of the content under the current zoom factor that is visible through the scroll viewer.
        /// </summary>
        /// <remarks>
        /// This property is designed to be used from XAML code.
        /// </remarks>
        public double ViewportWidth
        {
            get
            {
                if (!IsScrollOwner) return 0.0;
                return scrollInfoState.ViewportSize.Width;
            }
        }

        /// <summary>
        /// Gets or sets the measured height of the content under the current zoom factor that is visible through the scroll viewer.
        /// </summary>
        /// <remarks>
        /// This property is designed to be used from XAML code.
        /// </remarks>
        public double ViewportHeight
        {
            get
            {
                if (!IsScrollOwner) return 0.0;
                return scrollInfoState.ViewportSize.Height;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal scroll offset.
        /// </summary>
        /// <remarks>
        /// This property is designed to be used from XAML code.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double HorizontalOffset
        {
            get
            {
                if (!IsScrollOwner) return 0.0;
                return scrollInfoState.ScrollOffset.X;
            }
        }

        /// <summary>
        /// Gets or sets the vertical scroll offset.
        /// </summary>
        /// <remarks>
        /// This property is designed to be used from XAML code.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double VerticalOffset
        {
            get
            {
                if (!IsScrollOwner) return 0.0;
                return scrollInfoState.ScrollOffset.Y;
            }
        }

        /// <summary>
        /// Returns the current zoom factor of the <see cref="Content"/> of the <see cref="ScrollPresenter"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ZoomFactor
        {
            get
            {
                if (!IsScrollOwner) return 1.0;
                return scrollInfoState.ZoomFactorValue;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ScrollView"/> that is an owner of the <see cref="ScrollPresenter"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ScrollView ScrollOwner
        {
            get
            {
                if (!IsScrollOwner) return null;
                return scrollInfoState.Owner;
            }
            set
            {
                if (IsScrollOwner)
                {
                    scrollInfoState.Owner = value;
                }
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // The private TemplateChild property of ContentPresenter is read through
                // reflection. When no template child exists, the presenter reports no visual
                // children at all, including the adorner layer.
                if (typeof(ContentPresenter)
                        .GetProperty("TemplateChild",
                            BindingFlags.NonPublic | BindingFlags.Instance)
                        ?.GetValue(this)
                    is Visual)
                {
                    // Index 0 is always the template child, and index 1 is the adorner layer only
                    // when one exists. This has to match GetVisualChild.
                    if (adornerLayer == null)
                    {
                        return 1;
                    }

                    return 2;
                }

                return 0;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            var templatedChild = typeof(ContentPresenter)
                .GetProperty("TemplateChild", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(this) as Visual;
            if (templatedChild == null)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            switch (index)
            {
                case 0:
                    return templatedChild;
                case 1:
                    if (adornerLayer != null)
                    {
                        return adornerLayer;
                    }

                    throw new ArgumentOutOfRangeException(nameof(index));
                default:
                    throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        internal UIElement TemplateChild
        {
            get
            {
                return typeof(ContentPresenter)
                    .GetProperty("TemplateChild", BindingFlags.NonPublic | BindingFlags.Instance)
                    ?.GetValue(this) as UIElement;
            }
            set
            {
                var currentChild = typeof(ContentPresenter)
                        .GetProperty("TemplateChild",
                            BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(this) as UIElement;
                if (value != currentChild)
                {
                    // Remove old child
                    if (currentChild != null && value == null && adornerLayer != null)
                    {
                        RemoveVisualChild(adornerLayer);
                    }

                    typeof(ContentPresenter).GetProperty("TemplateChild",
                        BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(this, value);

                    if (currentChild == null && value != null && adornerLayer != null)
                    {
                        AddVisualChild(adornerLayer);
                    }
                }
            }
        }

        /// <summary>
        /// Measures the child elements of a <see cref="T:System.Windows.Controls.Primitives.ContentPresenter"/> in anticipation of arranging them during the <see cref="M:System.Windows.FrameworkElement.ArrangeOverride(System.Windows.Size)"/> pass.
        /// </summary>
        /// <param name="constraint">An upper limit <see cref="T:System.Windows.Size"/> that should not be exceeded.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.Size"/> that represents the size that is required to arrange child content.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">The <see cref="P:System.Windows.Controls.ContentPresenter.Content"/> is a <see cref="T:System.Windows.FrameworkElement"/> and its parent is not this <see cref="T:System.Windows.Controls.ContentPresenter"/>.</exception>
        protected override Size MeasureOverride(Size constraint)
        {
            var desiredSize = new Size();

            // Measure content
            if (VisualChildrenCount > 0)
            {
                // The adorner layer is measured with the full constraint, not the unlimited
                // content constraint.
                adornerLayer?.Measure(constraint);

                if (IsScrollOwner)
                {
                    // Unlimited length on a scrollable axis lets the content report its natural
                    // size. This unzoomed size is what VerifyScrollData scales into the extent.
                    var contentConstraint = constraint;
                    if (scrollInfoState.CanHorizontallyScroll2)
                    {
                        // If the content can scroll in the X direction, it's given an unlimited width.
                        contentConstraint.Width = double.PositiveInfinity;
                    }

                    if (scrollInfoState.CanVerticallyScroll2)
                    {
                        // If the content can scroll in the Y direction, it's given an unlimited height.
                        contentConstraint.Height = double.PositiveInfinity;
                    }

                    desiredSize = base.MeasureOverride(contentConstraint);
                }
                else
                {
                    desiredSize = base.MeasureOverride(constraint);
                }
            }

            if (IsScrollOwner)
            {
                VerifyScrollData(constraint, ref desiredSize);
            }

            // The desired size never exceeds the constraint, even when the zoomed extent is
            // larger. The overflow is reached by scrolling.
            desiredSize.Width = Math.Min(constraint.Width, desiredSize.Width);
            desiredSize.Height = Math.Min(constraint.Height, desiredSize.Height);

            return desiredSize;
        }

        /// <summary>
        /// Arranges the content of a <see cref="T:System.Windows.Controls.Primitives.ContentPresenter"/> by using the specified <see cref="T:System.Windows.Size"/> and applies the supplied template (if any).
        /// </summary>
        /// <param name="arrangeSize">The overall <see cref="T:System.Windows.Size"/> that is required for the element.</param>
        /// <returns>
        /// The actual <see cref="T:System.Windows.Size"/> that is used after the element is arranged in layout.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">The <see cref="P:System.Windows.Controls.ContentPresenter.Content"/> is a <see cref="T:System.Windows.FrameworkElement"/> and its parent is not this <see cref="T:System.Windows.Controls.ContentPresenter"/>.</exception>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var visualChildrenCount = VisualChildrenCount;
            // Arrange content.
            if (IsScrollOwner)
            {
                if (visualChildrenCount > 0)
                {
                    // Fit and Fill are recomputed on every arrange, so the content follows
                    // viewport resizes while the state remains Fit or Fill.
                    if (ZoomState == ZoomState.Fit)
                    {
                        ZoomToFit();
                    }
                    else if (ZoomState == ZoomState.Fill)
                    {
                        ZoomToFill();
                    }
                }

                // Extent is passed unchanged from the last measure. Only the viewport takes the
                // arranged size, so offsets are clamped against the actual arranged size.
                UpdateArrangeScrollData(arrangeSize, scrollInfoState.ExtentSize);
            }

            // Arrange
            if (visualChildrenCount > 0)
            {
                // The adorner layer covers the whole arranged area, independent of zoom and
                // offsets.
                adornerLayer?.Arrange(new Rect(arrangeSize));
                if (GetVisualChild(0) is UIElement child)
                {
                    // EnsureScrollState makes sure a state object exists even when this presenter
                    // is not the scroll owner, so the zoom factor reads 1 before any scroll owner
                    // is set.
                    var extentZoomFactor = EnsureScrollState().ZoomFactorValue;
                    // The child is sized from its desired size multiplied by the zoom, so the
                    // centering below works in zoomed pixels. For Enabled mode the size is then
                    // divided back, because the ScaleTransform applied later already performs the
                    // zoom. For example, a desired width of 400 at zoom 2 gives 800 for centering,
                    // and 400 is arranged.
                    var childRect = new Rect(child.DesiredSize);
                    childRect.Width *= extentZoomFactor;
                    childRect.Height *= extentZoomFactor;
                    if (IsScrollOwner)
                    {
                        childRect.X = -HorizontalOffset;
                        childRect.Y = -VerticalOffset;
                    }

                    if (scrollInfoState.Mode == ZoomMode.Enabled)
                    {
                        // Content smaller than the arrange size is centered on that axis. Larger
                        // content keeps the scroll-offset position.
                        if (arrangeSize.Width > childRect.Width)
                        {
                            childRect.X += (arrangeSize.Width - childRect.Width) * 0.5;
                        }

                        if (arrangeSize.Height > childRect.Height)
                        {
                            childRect.Y += (arrangeSize.Height - childRect.Height) * 0.5;
                        }

                        childRect.Width /= extentZoomFactor;
                        childRect.Height /= extentZoomFactor;
                    }
                    else
                    {
                        // In the other zoom modes the child is stretched to at least the arrange
                        // size and no scale transform is applied.
                        childRect.Width = Math.Max(childRect.Width, arrangeSize.Width);
                        childRect.Height = Math.Max(childRect.Height, arrangeSize.Height);
                    }

                    // Rounding happens after the final rectangle has been computed, so a centered
                    // position at zoom lands on device pixels.
                    if (UseLayoutRounding)
                    {
                        var dpi = VisualExtensions.GetDpi(this);
                        childRect.X = Border.RoundLayoutValue(childRect.X, dpi.DpiScaleX);
                        childRect.Y = Border.RoundLayoutValue(childRect.Y, dpi.DpiScaleY);
                        childRect.Width = Border.RoundLayoutValue(childRect.Width, dpi.DpiScaleX);
                        childRect.Height = Border.RoundLayoutValue(childRect.Height, dpi.DpiScaleY);
                    }

                    child.Arrange(childRect);

                    // The current mode is read before any change, so the attached property is only
                    // written when it differs. This avoids needless render invalidation on every
                    // arrange.
                    var currentBitmapScalingMode = RenderOptions.GetBitmapScalingMode(child);
                    var newBitmapScalingMode = ScrollOwner?.BitmapScalingMode ?? BitmapScalingMode.Unspecified;
                    if (scrollInfoState.Mode == ZoomMode.Enabled)
                    {
                        // An owner-specified scaling mode takes precedence. Only Unspecified is
                        // replaced based on the zoom level.
                        if (newBitmapScalingMode == BitmapScalingMode.Unspecified)
                        {
                            // The bands are as follows: at 2 and above, nearest neighbour keeps
                            // magnified pixels sharp. Below 0.5, high quality is used for strong
                            // reduction. At very nearly 1, nearest neighbour is used. Everything
                            // else is linear. For example, a zoom of 1.5 is Linear and 0.4 is
                            // HighQuality.
                            if (ZoomFactor >= 2.0)
                            {
                                newBitmapScalingMode = BitmapScalingMode.NearestNeighbor;
                            }
                            else if (ZoomFactor < 0.5)
                            {
                                newBitmapScalingMode = BitmapScalingMode.HighQuality;
                            }
                            else if (DoubleUtil.AreClose(ZoomFactor, 1.0))
                            {
                                newBitmapScalingMode = BitmapScalingMode.NearestNeighbor;
                            }
                            else
                            {
                                newBitmapScalingMode = BitmapScalingMode.Linear;
                            }
                        }

                        child.RenderTransform = new ScaleTransform(extentZoomFactor, extentZoomFactor);
                    }
                    else
                    {
                        // Disabled Zoom Mode
                        child.RenderTransform = null;
                    }

                    if (currentBitmapScalingMode != newBitmapScalingMode)
                    {
                        RenderOptions.SetBitmapScalingMode(child, newBitmapScalingMode);
                    }
                }
            }

            return arrangeSize;
        }

        /// <summary>
        /// Clips to the full rendered size, so zoomed or offset content never paints outside the
        /// presenter.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return new RectangleGeometry(new Rect(RenderSize));
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UpdateScrollOwner();
        }

        internal Rect MakeVisibleCore(Visual visual, Rect rectangle, bool makeVisible)
        {
            // A visual that is outside this subtree, or is the presenter itself, gives Rect.Empty,
            // and no scrolling happens.
            if (rectangle.IsEmpty || visual == null || visual == this || !IsAncestorOf(visual))
                return Rect.Empty;
            // From here on, the rectangle is in this presenter's coordinates and no longer in the
            // coordinates of the visual.
            rectangle = visual.TransformToAncestor(this).TransformBounds(rectangle);
            if (!IsScrollOwner || !makeVisible && rectangle.IsEmpty)
                return rectangle;
            var front = new Rect(HorizontalOffset, VerticalOffset, ViewportWidth, ViewportHeight);
            rectangle.X += front.X;
            rectangle.Y += front.Y;
            // The rectangle was moved into extent coordinates by adding the current offsets, so
            // ComputeOffset returns absolute offsets. The same offsets are subtracted again below
            // to give the result in viewport-relative coordinates.
            var horizontalOffset = ComputeOffset(front.Left, front.Right, rectangle.Left, rectangle.Right);
            var verticalOffset = ComputeOffset(front.Top, front.Bottom, rectangle.Top, rectangle.Bottom);
            // SetHorizontalOffset and SetVerticalOffset validate the offsets and set the state to
            // Normal, so bringing an item into view leaves Fit or Fill mode.
            SetHorizontalOffset(horizontalOffset);
            SetVerticalOffset(verticalOffset);
            front.X = horizontalOffset;
            front.Y = verticalOffset;
            // The returned rectangle is only the part that lies inside the new viewport. If the
            // target is larger than the viewport, the result is smaller than the requested
            // rectangle.
            rectangle.Intersect(front);
            if (makeVisible)
            {
                rectangle.X -= front.X;
                rectangle.Y -= front.Y;
            }
            else if (!rectangle.IsEmpty)
            {
                rectangle.X -= front.X;
                rectangle.Y -= front.Y;
            }

            return rectangle;
        }

        internal static double ComputeOffset(double viewStart, double viewEnd, double childStart, double childEnd)
        {
            var alignStart = false;
            var alignEnd = false;
            return ComputeOffsetWithFlags(viewStart, viewEnd, childStart, childEnd, ref alignStart, ref alignEnd);
        }

        internal static double ComputeOffsetWithFlags(double viewStart, double viewEnd, double childStart, double childEnd,
            ref bool alignStart, ref bool alignEnd)
        {
            // topAlreadyAligned means the child starts before the view and also ends before the
            // view's end. bottomAlreadyAligned means the child ends after the view and also starts
            // after the view's start. A child fully inside the view sets neither flag, and
            // viewStart is returned unchanged.
            var topAlreadyAligned = DoubleUtil.LessThan(childStart, viewStart) && DoubleUtil.LessThan(childEnd, viewEnd);
            var bottomAlreadyAligned = DoubleUtil.GreaterThan(childEnd, viewEnd) && DoubleUtil.GreaterThan(childStart, viewStart);
            // When the child is larger than the view, its start edge is aligned when it overflows
            // at the bottom, and its end edge when it overflows at the top. For example, with a
            // view of 0–100 and a child of 150–400, the result is 150. With the same view and a
            // child of 150–180, the result is 180 − 100 = 80.
            var bottomAbove = childEnd - childStart > viewEnd - viewStart;
            // The alignStart and alignEnd flags are both input and output. A caller that passes
            // true forces that alignment, and the flag that was used is reported back so a later
            // axis or pass can reuse it.
            if ((topAlreadyAligned && !bottomAbove || bottomAlreadyAligned && bottomAbove) | alignStart)
            {
                alignStart = true;
                return childStart;
            }

            if (topAlreadyAligned | bottomAlreadyAligned | alignEnd)
            {
                alignEnd = true;
                return childEnd - (viewEnd - viewStart);
            }

            return viewStart;
        }

        /// <summary>
        /// NaN is rejected, and negative offsets become 0. There is no upper bound; that limit is
        /// applied against the extent in CoerceOffsets.
        /// </summary>
        internal static double ValidateOffset(double value, string argName)
        {
            if (double.IsNaN(value))
            {
                throw new ArgumentOutOfRangeException(argName, argName + " cannot be NaN");
            }

            return Math.Max(0.0, value);
        }

        /// <summary>
        /// NaN is rejected, and negative zoom becomes 0. CoerceZoomFactor later raises a zero
        /// factor to the minimum.
        /// </summary>
        internal static double ValidateZoomFactor(double value, string argName)
        {
            if (double.IsNaN(value))
            {
                throw new ArgumentOutOfRangeException(argName, argName + " cannot be NaN");
            }

            return Math.Max(0.0, value);
        }


        /// <summary>
        /// Accomodates the <see cref="scrollInfoState"/>.
        /// </summary>
        /// <returns>The initialized <see cref="scrollInfoState"/>.</returns>
        private ScrollState EnsureScrollState()
        {
            if (scrollInfoState == null)
            {
                scrollInfoState = new ScrollState();
            }

            return scrollInfoState;
        }

        internal void UpdateScrollOwner()
        {
            // This runs only for a presenter inside a ScrollView template. Outside one, any
            // earlier hookup is torn down below.
            var scrollOwner = TemplatedParent as ScrollView;
            if (scrollOwner != null)
            {
                IScrollAndZoomInfo newElement = null;

                // With CanContentScroll set, the content takes over scrolling if it implements
                // IScrollAndZoomInfo itself, or if the first visual child of an ItemsPresenter
                // does. Otherwise the presenter scrolls itself.
                if (CanContentScroll)
                {
                    newElement = Content as IScrollAndZoomInfo;

                    if (newElement == null)
                    {
                        if (Content is Visual contentVisual)
                        {
                            var itemsPresenter = contentVisual as ItemsPresenter;

                            if (itemsPresenter == null)
                            {
                                // When the content is not an ItemsPresenter, the ItemsPresenter
                                // named in the template of the ScrollView's templated parent is
                                // used, found through the non-public GetTemplateChild method.
                                if (scrollOwner.TemplatedParent is FrameworkElement scrollPanel)
                                {
                                    itemsPresenter = typeof(FrameworkElement)
                                        .GetMethod("GetTemplateChild",
                                            BindingFlags.NonPublic | BindingFlags.Instance)
                                        ?.Invoke(scrollPanel, new object[] { "ItemsPresenter" })
                                        as ItemsPresenter;
                                }
                            }

                            if (itemsPresenter != null)
                            {
                                itemsPresenter.ApplyTemplate();
                                if (VisualTreeHelper.GetChildrenCount(itemsPresenter) > 0)
                                {
                                    newElement = VisualTreeHelper.GetChild(itemsPresenter, 0)
                                        as IScrollAndZoomInfo;
                                }
                            }
                        }
                    }
                }

                if (newElement == null)
                {
                    newElement = this;
                    // A state object is created only when the presenter becomes its own scroll
                    // info, because the IsScrollOwner guards rely on it.
                    EnsureScrollState();
                }

                // This check runs after the new element is chosen. If this presenter was the
                // previous owner, its state is dropped. Note that when the presenter is chosen
                // again it is unequal only if the previous element differed, so an existing state
                // is kept on re-selection.
                if (newElement != containingElement && containingElement != null)
                {
                    if (IsScrollOwner)
                    {
                        // When the presenter was the old owner and is now replaced, its state,
                        // including offsets and zoom, is discarded.
                        scrollInfoState = null;
                    }
                    else
                    {
                        containingElement.ScrollOwner = null;
                    }
                }

                if (newElement == null) return;
                containingElement = newElement;
                newElement.ScrollOwner = scrollOwner;
                scrollOwner.ScrollInfo = newElement;
            }
            else if (containingElement != null)
            {
                if (containingElement.ScrollOwner != null)
                {
                    containingElement.ScrollOwner.ScrollInfo = null;
                }
                containingElement.ScrollOwner = null;
                containingElement = null;
                scrollInfoState = null;
            }
        }

        /// <summary>
        /// Multiplies the measured content size by the coerced zoom factor so the stored extent is
        /// always in zoomed units. An infinite viewport side is replaced by the extent on that
        /// side, so ClampOffset then sees extent equal to viewport and clamps that offset to zero.
        /// </summary>
        private void VerifyScrollData(Size viewport, ref Size extent)
        {
            var zoomUnchanged = true;
            // The zoom factor is coerced before the extent is scaled, so a change of Min/Max
            // limits or of ZoomMode during this measure pass is already reflected in the stored
            // extent.
            zoomUnchanged &= CoerceZoomFactor();
            extent.Width *= scrollInfoState.ZoomFactorValue;
            extent.Height *= scrollInfoState.ZoomFactorValue;
            if (double.IsInfinity(viewport.Width))
            {
                viewport.Width = extent.Width;
            }

            if (double.IsInfinity(viewport.Height))
            {
                viewport.Height = extent.Height;
            }

            var unchanged = zoomUnchanged && DoubleUtil.AreClose(viewport, scrollInfoState.ViewportSize) &&
                            DoubleUtil.AreClose(extent, scrollInfoState.ExtentSize);
            scrollInfoState.ViewportSize = viewport;
            scrollInfoState.ExtentSize = extent;
            // Offsets are coerced on every call, even when size and extent are unchanged, because
            // the non-short-circuit '&' always evaluates CoerceOffsets; the owner is told to
            // refresh its scroll bars when either the sizes or the clamped offsets moved.
            if (!(unchanged & CoerceOffsets()))
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        private void UpdateArrangeScrollData(Size size, Size extent)
        {
            if (double.IsInfinity(size.Width))
            {
                size.Width = extent.Width;
            }

            if (double.IsInfinity(size.Height))
            {
                size.Height = extent.Height;
            }

            var unchanged =
                DoubleUtil.AreClose(size, scrollInfoState.ViewportSize) && DoubleUtil.AreClose(extent, scrollInfoState.ExtentSize);
            scrollInfoState.ViewportSize = size;
            scrollInfoState.ExtentSize = extent;
            if (!(unchanged & CoerceOffsets()))
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// When scrolling outside the bounds is allowed, any offset is kept unless the content fits
        /// in the viewport, and then the offset is zero. Otherwise the offset is held to 0 through
        /// extent minus viewport. For example, an extent of 1000 and a viewport of 400 give a range
        /// of 0–600. When the extent is smaller than the viewport the upper bound goes negative,
        /// and the zero check then wins.
        /// </summary>
        internal static double ClampOffset(double offset, double extent, double viewport, bool canScrollOutsideBounds)
        {
            if (canScrollOutsideBounds)
            {
                // The negated comparison also treats a NaN extent or viewport as "does not fit",
                // so the offset passes through unchanged.
                if (!(extent <= viewport))
                {
                    return offset;
                }

                return 0.0;
            }
            else
            {
                // The upper bound is applied first, so when extent is smaller than viewport the
                // lower bound of zero always wins.
                if (offset > extent - viewport)
                {
                    offset = extent - viewport;
                }

                if (offset < 0.0)
                {
                    offset = 0.0;
                }

                return offset;
            }
        }

        /// <summary>
        /// The order of the checks matters: if minZoom is larger than maxZoom, the result is
        /// minZoom.
        /// </summary>
        internal static double ClampZoom(double zoom, double minZoom = 0.1, double maxZoom = 10.0)
        {
            if (zoom > maxZoom)
            {
                zoom = maxZoom;
            }

            if (zoom < minZoom)
            {
                zoom = minZoom;
            }

            return zoom;
        }

        private bool CoerceZoomFactor()
        {
            // Disabled zoom mode forces a factor of 1. Fit and Fill states use the fit limits and
            // every other state uses the Min/Max limits, matching the clamping in
            // ZoomAroundFixedPoint. For example, with a requested factor of 25 in Normal state and
            // MaxZoom of 10, the applied factor is 10.
            var zoom = scrollInfoState.Mode == ZoomMode.Disabled ?
                1.0 :
                scrollInfoState.State == ZoomState.Fit || scrollInfoState.State == ZoomState.Fill
                    ? ClampZoom(scrollInfoState.RequestedZoomFactor, scrollInfoState.FitMinZoom,
                        scrollInfoState.FitMaxZoom)
                    : ClampZoom(scrollInfoState.RequestedZoomFactor, scrollInfoState.MinZoom,
                        scrollInfoState.MaxZoom);
            var zoomUnchanged = DoubleUtil.AreClose(scrollInfoState.ZoomFactorValue, zoom);
            scrollInfoState.ZoomFactorValue = zoom;
            return zoomUnchanged;
        }

        /// <summary>
        /// The requested offsets are kept, and only the applied ScrollOffset is clamped. A later,
        /// larger extent can therefore restore a position that an earlier, smaller extent had to
        /// cut short.
        /// </summary>
        private bool CoerceOffsets()
        {
            var vector = new Vector(
                ClampOffset(scrollInfoState.RequestedOffset.X, scrollInfoState.ExtentSize.Width,
                    scrollInfoState.ViewportSize.Width, scrollInfoState.CanScrollOutsideBounds2),
                ClampOffset(scrollInfoState.RequestedOffset.Y, scrollInfoState.ExtentSize.Height,
                    scrollInfoState.ViewportSize.Height, scrollInfoState.CanScrollOutsideBounds2));
            var offsetUnchanged = DoubleUtil.AreClose(scrollInfoState.ScrollOffset, vector);
            scrollInfoState.ScrollOffset = vector;
            return offsetUnchanged;
        }

        private static void OnCanContentScrollChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = (ScrollPresenter)dependencyObject;
            // CanContentScroll changes before the first UpdateScrollOwner are ignored.
            // OnApplyTemplate performs the initial hookup.
            if (control.containingElement == null)
            {
                return;
            }

            control.UpdateScrollOwner();
            control.InvalidateMeasure();
        }

        /// <summary>
        /// Being scroll owner means the presenter hosts itself. The attribute tells the compiler
        /// that the state object is then non-null.
        /// </summary>
        [MemberNotNullWhen(true, nameof(scrollInfoState))]
        private bool IsScrollOwner => containingElement == this;

        static ScrollPresenter()
        {
            CanContentScrollProperty = ScrollView.CanContentScrollProperty.AddOwner(typeof(ScrollPresenter),
                new FrameworkPropertyMetadata(OnCanContentScrollChanged));
        }

        private class ScrollState
        {
            internal ScrollView Owner;
            internal bool CanHorizontallyScroll2;
            internal bool CanVerticallyScroll2;
            internal Vector RequestedOffset;
            internal Vector ScrollOffset;
            internal double RequestedZoomFactor;
            internal double ZoomFactorValue;
            internal Size ViewportSize;
            internal Size ExtentSize;
            internal double MinZoom;
            internal double MaxZoom;
            internal double FitMinZoom;
            internal double FitMaxZoom;
            internal ZoomMode Mode;
            internal Thickness Margin;
            internal bool CanScrollOutsideBounds2;
            internal ZoomState State;

            public ScrollState()
            {
                // The requested and applied factors both start at 1, and limits of 0.1–10 apply to
                // both manual and fit zooming until they are changed.
                RequestedZoomFactor = 1.0;
                ZoomFactorValue = 1.0;
                MinZoom = 0.1;
                MaxZoom = 10.0;
                FitMinZoom = 0.1;
                FitMaxZoom = 10.0;
            }
        }
    }
}

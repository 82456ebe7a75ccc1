/*
 * Draws a thumbnail-sized map of a scrolled view and lets the user pan and zoom that view from it.
 * CommandTarget, either a ScrollViewer or a ScrollView, has its viewport, offset, extent and (for
 * a ScrollView) zoom bound into this control's dependency properties. Any change to those
 * properties, to the control's size or to the thumbnail part's render size runs UpdateViewport.
 * UpdateViewport maps the visible region into thumbnail coordinates as Viewport and builds
 * SmokeGeometry for the shaded surround. Presses, drags and wheel turns on PART_ThumbnailContainer
 * go the other way: they convert thumbnail pixels to extent coordinates and scroll the target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;
/// <summary>
/// Without PART_ThumbnailContainer in the template, OnApplyTemplate finds null, no mouse or layout
/// handlers are attached, and UpdateViewport never computes a rectangle.
/// </summary>
[TemplatePartAttribute(Name = "PART_ThumbnailContainer", Type = typeof(FrameworkElement))]
public class ImageNavigator : ContentControl
{
    static ImageNavigator()
    {
        // Points the default style key at this type so the control takes the style defined for
        // ImageNavigator rather than ContentControl's.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageNavigator), new FrameworkPropertyMetadata(typeof(ImageNavigator)));
    }

    /// <summary>
    /// The current template part; OnApplyTemplate swaps it and moves the event handlers with it. It
    /// stays null until a template containing the part is applied.
    /// </summary>
    FrameworkElement thumbContainer;
    /// <summary>
    /// Registered under the name SmokeGeometry, which is the name that XAML bindings resolve.
    /// Within this class only calculateViewportRectInThumb sets it.
    /// </summary>
    public static readonly DependencyProperty DarkGeometryProperty = DependencyProperty.Register("SmokeGeometry", typeof(Geometry), typeof(ImageNavigator), new PropertyMetadata(null));

    /// <summary>
    /// Thumbnail render size at the last LayoutUpdated recompute. It starts at 0 by 0, so the first
    /// layout pass with a real size triggers an update.
    /// </summary>
    Size lastAtualtThumbSize = new Size();

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Unhooks the old part first so that re-templating neither leaves handlers on a discarded
        // element nor attaches them twice to the same one.
        if (thumbContainer != null)
        {
            thumbContainer.LayoutUpdated -= OnLayoutUpdated;
            thumbContainer.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            thumbContainer.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            thumbContainer.MouseMove -= OnMouseMove;
            thumbContainer.MouseWheel -= onMouseWheel;
        }

        thumbContainer = GetTemplateChild("PART_ThumbnailContainer") as FrameworkElement;

        if (thumbContainer != null)
        {
            thumbContainer.LayoutUpdated += OnLayoutUpdated;
            thumbContainer.MouseLeftButtonDown += OnMouseLeftButtonDown;
            thumbContainer.MouseLeftButtonUp += OnMouseLeftButtonUp;
            thumbContainer.MouseMove += OnMouseMove;
            thumbContainer.MouseWheel += onMouseWheel;
        }

        UpdateViewport();
        // Sets the visual state without transitions so the initial shown or hidden state appears
        // immediately after templating.
        EnableDisableZoom(false);
    }

    /// <summary>
    /// Maps the target's visible region into thumbnail coordinates; UpdateViewport passes the
    /// extent as containerPixelSize, the viewport size as atualtThumbSize and the thumbnail's
    /// render size as thumbSize. Example: extent 2000, viewport 500, thumbnail 200 and zoom 2 give
    /// zoomedSize 1000 and width 500 / 1000 * 200 = 100, then 100 / 2 = 50, the same as 500 / 2000
    /// * 200. It also replaces SmokeGeometry as a side effect.
    /// </summary>
    Rect calculateViewportRectInThumb(Size containerPixelSize, Size atualtThumbSize, Size thumbSize, Point viewportCenterPixel, double zoom)
    {
        // Extent divided by zoom is the unzoomed content size, matching the unzoomed center that
        // UpdateViewport passes in.
        Size zoomedSize = new Size(containerPixelSize.Width / zoom, containerPixelSize.Height / zoom);
        Size thumbDimension = new Size(thumbSize.Width, thumbSize.Height);
        double width = atualtThumbSize.Width / zoomedSize.Width * thumbDimension.Width;
        double height = atualtThumbSize.Height / zoomedSize.Height * thumbDimension.Height;
        // The second division by zoom returns the size to the zoomed extent's scale, so the net
        // result is viewport over extent times thumbnail size.
        width /= zoom;
        height /= zoom;
        // Continuing the example, horizontal offset 750 gives a center of (750 + 250) / 2 = 500,
        // so x = 500 / 1000 * 200 = 100 and the rectangle spans 75 to 125.
        double x = viewportCenterPixel.X / zoomedSize.Width * thumbDimension.Width;
        double y = viewportCenterPixel.Y / zoomedSize.Height * thumbDimension.Height;

        var vieworkRect = new Rect(new Point(x - width / 2, y - height / 2), new Size(width, height));
        // Clips the rectangle to the thumbnail bounds so it cannot reach outside the thumbnail;
        // with no overlap, Intersect leaves Rect.Empty.
        vieworkRect.Intersect(new Rect(0, 0, thumbDimension.Width, thumbDimension.Height));

        // Only the top-left corner radius is used, for both axes of every corner.
        var rectangle = new RectangleGeometry(vieworkRect) { RadiusX = CornerRadius.TopLeft, RadiusY = CornerRadius.TopLeft };
        var darkRect = new RectangleGeometry(new Rect(0, 0, thumbDimension.Width, thumbDimension.Height));
        // GeometryGroup fills with the EvenOdd rule by default, so the area covered by both
        // children, the viewport, stays unfilled and only the surround is shaded.
        var darkGeo = new GeometryGroup();
        darkGeo.Children.Add(darkRect);
        darkGeo.Children.Add(rectangle);
        SmokeGeometry = darkGeo;
        return vieworkRect;
    }


    public Geometry SmokeGeometry
    {
        get { return (Geometry)GetValue(DarkGeometryProperty); }
        set { SetValue(DarkGeometryProperty, value); }
    }

    void OnLayoutUpdated(object sender, EventArgs e)
    {
        // LayoutUpdated fires after any layout pass, not only this element's, so the comparison
        // limits recomputing to real changes of the thumbnail's size.
        if (lastAtualtThumbSize != thumbContainer.RenderSize)
        {
            UpdateViewport();

            // Recorded after the update, so a layout pass caused by the new Viewport or
            // SmokeGeometry sees an equal size and does not recompute again.
            lastAtualtThumbSize = thumbContainer.RenderSize;
        }
    }

    /// <summary>
    /// Chooses between the ScrollAndZoomNavigatorVisible and ScrollAndZoomNavigatorHidden states.
    /// The state is hidden whenever a size or the zoom is not positive.
    /// </summary>
    void EnableDisableZoom(bool useTransitions = true)
    {
        var visible = false;

        if ((thumbContainer != null) && (thumbContainer.ActualWidth > 0) && (thumbContainer.ActualHeight > 0) && (ExtentWidth > 0) && (ExtentHeight > 0) && (ViewportWidth > 0) && (ViewportHeight > 0) && (ZoomFactor > 0))
        {
            // Visible once either side differs from the thumbnail, as with a 50 by 150 Viewport in
            // a 200 by 150 thumbnail. A Viewport equal to the thumbnail in both sides means the
            // whole content fits, and the navigator hides.
            visible = !DoubleUtil.AreClose(Viewport.Width, thumbContainer.ActualWidth) || !DoubleUtil.AreClose(Viewport.Height, thumbContainer.ActualHeight);
        }

        VisualStateManager.GoToState(this, visible ? "ScrollAndZoomNavigatorVisible" : "ScrollAndZoomNavigatorHidden", useTransitions);
    }

    /// <summary>
    /// Keeps Viewport in step when the control itself is resized, alongside the LayoutUpdated check
    /// on the part.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);

        UpdateViewport();
    }

    /// <summary>
    /// Acts only while the part holds mouse capture, which OnMouseLeftButtonDown takes and
    /// OnMouseLeftButtonUp releases, so plain hovering does nothing.
    /// </summary>
    void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (thumbContainer.IsMouseCaptured)
        {
            var position = ConvertPixelPointToScrollPoint(e.GetPosition(thumbContainer));

            // Becomes true once the pointer maps to any point other than the press position and
            // stays true until the next press resets it.
            HasMovedAfterDown |= position != StartPoi;

            var scrollViewer = CommandTarget as ScrollViewer;

            if (scrollViewer != null)
            {
                // For a ScrollViewer the mapped point becomes the top-left offset. The ScrollView
                // branch subtracts half the viewport instead, so the point lands in the center.
                scrollViewer.ScrollToHorizontalOffset(position.X);
                scrollViewer.ScrollToVerticalOffset(position.Y);
            }
            else
            {
                var scrollView = CommandTarget as ScrollView;
                if (scrollView != null)
                {

                    scrollView.ChangeView(position.X - scrollView.ViewportWidth * .5, position.Y - scrollView.ViewportHeight * .5, null);
                }

            }

            e.Handled = true;
        }
    }
    /// <summary>
    /// Acts only on a ScrollView target and ignores a ScrollViewer. It first requests a view
    /// centered on the point under the pointer, then zooms around the new viewport center: in for a
    /// positive Delta, out for zero or negative. The event is left unhandled, so it keeps routing.
    /// </summary>
    void onMouseWheel(object sender, MouseWheelEventArgs e)
    {
        var position = ConvertPixelPointToScrollPoint(e.GetPosition(thumbContainer));

        var scrollView = CommandTarget as ScrollView;
        if (scrollView != null)
        {
            scrollView.ChangeView(position.X - scrollView.ViewportWidth * .5, position.Y - scrollView.ViewportHeight * .5, null);
            if (e.Delta > 0)
            {
                // Both directions pass the same 1.25 value; only the ZoomValueAction differs.
                scrollView.ZoomAroundFixedPoint(1.25, ZoomValueAction.IncreaseByPercentageValue, scrollView.GetViewportCenter(), CoordinateSpace.RelativeToViewport);
            }
            else
            {
                scrollView.ZoomAroundFixedPoint(1.25, ZoomValueAction.DecreaseByPercentageValue, scrollView.GetViewportCenter(), CoordinateSpace.RelativeToViewport);
            }
        }
    }


    /// <summary>
    /// Ends a drag: clears IsDragging, clears the IsInScroll flag that the press set on a
    /// ScrollView, and releases capture so OnMouseMove stops acting.
    /// </summary>
    void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        IsDragging = false;
        var scrollView = CommandTarget as ScrollView;
        if (scrollView != null)
        {
            scrollView.IsInScroll = false;
        }
        thumbContainer.ReleaseMouseCapture();
        e.Handled = true;

    }
    /// <summary>
    /// Defaults to a zero radius, giving a square-cornered viewport highlight.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(ImageNavigator), new PropertyMetadata(default(CornerRadius)));

    /// <summary>
    /// Corner radius of the viewport highlight.
    /// </summary>
    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    /// <summary>
    /// Raised with the old and new values when IsDragging changes: true on press, false on release.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<bool> IsDraggingChanged;
    public bool IsDragging
    {
        get
        {
            return (bool)GetValue(IsDraggingProperty);
        }
        set
        {
            SetValue(IsDraggingProperty, value);
        }
    }

    private static void OnIsDraggingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ImageNavigator)d).OnIsDraggingChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    /// <summary>
    /// The dependency property system calls this only when the value actually changes, so setting
    /// IsDragging to its current value raises nothing.
    /// </summary>
    protected virtual void OnIsDraggingChanged(bool oldValue, bool newValue)
    {
        IsDraggingChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
    }


    public static readonly DependencyProperty IsDraggingProperty =
        DependencyProperty.Register("IsDragging", typeof(bool), typeof(ImageNavigator), new PropertyMetadata(false, OnIsDraggingChanged));


    bool hasMovedAfterDown = false;
    public bool HasMovedAfterDown
    {
        get
        {
            return hasMovedAfterDown;
        }

        set
        {
            hasMovedAfterDown = value;
        }
    }


    /// <summary>
    /// Press position in extent coordinates, stored by OnMouseLeftButtonDown and compared in
    /// OnMouseMove.
    /// </summary>
    Point startPoint;
    public Point StartPoi
    {
        get
        {
            return startPoint;
        }

        set
        {
            startPoint = value;
        }
    }

    /// <summary>
    /// Scales a thumbnail point by extent over thumbnail size; a 200 wide thumbnail over an extent
    /// of 2000 maps x = 50 to 500. For a ScrollView target the result is in zoomed extent units,
    /// because ExtentWidth is then bound to ZoomedExtentWidth.
    /// </summary>
    Point ConvertPixelPointToScrollPoint(Point pixel)
    {
        return new Point(
            pixel.X * ExtentWidth / thumbContainer.ActualWidth,
            pixel.Y * ExtentHeight / thumbContainer.ActualHeight);
    }

    void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Captures first so later moves and the release reach the part even when the pointer
        // leaves it.
        thumbContainer.CaptureMouse();
        HasMovedAfterDown = false;
        IsDragging = true;
        var position = StartPoi = ConvertPixelPointToScrollPoint(e.GetPosition(thumbContainer));

        var scrollViewer = CommandTarget as ScrollViewer;

        if (scrollViewer != null)
        {
            scrollViewer.ScrollToHorizontalOffset(position.X);
            scrollViewer.ScrollToVerticalOffset(position.Y);
        }
        else
        {
            var scrollView = CommandTarget as ScrollView;
            if (scrollView != null)
            {
                scrollView.IsInScroll = true;
                scrollView.ChangeView(position.X - scrollView.ViewportWidth * .5, position.Y - scrollView.ViewportHeight * .5, null);
            }

        }

        e.Handled = true;
    }
    /// <summary>
    /// Target of panning and zooming; only ScrollViewer and ScrollView instances are acted on, and
    /// other elements are accepted but ignored.
    /// </summary>
    public IInputElement CommandTarget
    {
        get
        {
            return (IInputElement)GetValue(CommandTargetProperty);
        }

        set
        {
            SetValue(CommandTargetProperty, value);
        }
    }

    private static void OnCommandTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ImageNavigator)d).OnCommandTargetChanged((IInputElement)e.OldValue, (IInputElement)e.NewValue);
    }

    /// <summary>
    /// Binds this control's sizes and offsets to the new target. A target of any other type,
    /// including null, leaves the existing bindings and values as they were.
    /// </summary>
    protected virtual void OnCommandTargetChanged(IInputElement oldValue, IInputElement newValue)
    {
        var scrollViewer = newValue as ScrollViewer;

        if (scrollViewer != null)
        {
            SetBinding(ViewportWidthProperty, new Binding("ViewportWidth") { Source = scrollViewer });
            SetBinding(ViewportHeightProperty, new Binding("ViewportHeight") { Source = scrollViewer });
            SetBinding(HorizontalOffsetProperty, new Binding("HorizontalOffset") { Source = scrollViewer });
            SetBinding(VerticalOffsetProperty, new Binding("VerticalOffset") { Source = scrollViewer });
            // Extent comes from the scroll viewer's own extent, which reflects the content's
            // measured size even when no Width or Height is set on the content.
            SetBinding(ExtentWidthProperty, new Binding("ExtentWidth") { Source = scrollViewer });
            SetBinding(ExtentHeightProperty, new Binding("ExtentHeight") { Source = scrollViewer });
            // A local value replaces any ZoomFactor binding left by an earlier ScrollView target.
            ZoomFactor = 1.0;
        }
        else
        {
            var scrollView = newValue as ScrollView;
            if (scrollView != null)
            {
                SetBinding(ViewportWidthProperty, new Binding("ViewportWidth") { Source = scrollView });
                SetBinding(ViewportHeightProperty, new Binding("ViewportHeight") { Source = scrollView });
                SetBinding(HorizontalOffsetProperty, new Binding("HorizontalOffset") { Source = scrollView });
                SetBinding(VerticalOffsetProperty, new Binding("VerticalOffset") { Source = scrollView });
                // The extent here is the zoomed one, which is why UpdateViewport divides by
                // ZoomFactor to get back to unzoomed positions.
                SetBinding(ExtentWidthProperty, new Binding("ZoomedExtentWidth") { Source = scrollView });
                SetBinding(ExtentHeightProperty, new Binding("ZoomedExtentHeight") { Source = scrollView });
                SetBinding(ZoomFactorProperty, new Binding("ZoomFactor") { Source = scrollView });

            }
        }
    }

    /// <summary>
    /// All recomputes go through here: property callbacks, control resizes, part layout changes and
    /// template application. With every size and the zoom positive, it converts offset plus half
    /// the viewport into an unzoomed center and stores the mapped rectangle as Viewport. Otherwise
    /// Viewport keeps its last value. Either way the visual state is refreshed.
    /// </summary>
    public void UpdateViewport()
    {
        if ((thumbContainer != null) && (thumbContainer.ActualWidth > 0) && (thumbContainer.ActualHeight > 0) && (ExtentWidth > 0) && (ExtentHeight > 0) && (ViewportWidth > 0) && (ViewportHeight > 0) && (ZoomFactor > 0))
        {
            // Dividing by ZoomFactor changes nothing for a ScrollViewer target, whose zoom is
            // fixed at 1.
            Point viewportCenter = new Point((HorizontalOffset + ViewportWidth * .5) / ZoomFactor, (VerticalOffset + ViewportHeight * .5) / ZoomFactor);

            Viewport = calculateViewportRectInThumb(new Size(ExtentWidth, ExtentHeight), new Size(ViewportWidth, ViewportHeight), thumbContainer.RenderSize, viewportCenter, ZoomFactor);
        }

        EnableDisableZoom();
    }

    public static readonly DependencyProperty CommandTargetProperty =
        DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(ImageNavigator),
            new PropertyMetadata(null, OnCommandTargetChanged));



    /// <summary>
    /// Thumbnail-space rectangle of the visible region, written by UpdateViewport; it starts as a
    /// zero-size rectangle at the origin.
    /// </summary>
    public static readonly DependencyProperty ViewportProperty =
        DependencyProperty.Register("Viewport", typeof(Rect), typeof(ImageNavigator),
            new PropertyMetadata(new Rect()));


    public Rect Viewport
    {
        get
        {
            return (Rect)GetValue(ViewportProperty);
        }
        set
        {
            SetValue(ViewportProperty, value);
        }
    }

    /// <summary>
    /// The default of 0 keeps UpdateViewport and EnableDisableZoom idle until a target supplies a
    /// positive extent.
    /// </summary>
    public static readonly DependencyProperty ExtentWidthProperty =
        DependencyProperty.Register("ExtentWidth", typeof(int), typeof(ImageNavigator),
            new PropertyMetadata(0, OnViewportChanged));

    public int ExtentWidth
    {
        get
        {
            return (int)GetValue(ExtentWidthProperty);
        }

        set
        {
            SetValue(ExtentWidthProperty, value);
        }
    }

    public static readonly DependencyProperty ExtentHeightProperty =
        DependencyProperty.Register("ExtentHeight", typeof(int), typeof(ImageNavigator),
            new PropertyMetadata(0, OnViewportChanged));


    public int ExtentHeight
    {
        get
        {
            return (int)GetValue(ExtentHeightProperty);
        }

        set
        {
            SetValue(ExtentHeightProperty, value);
        }
    }

    public static readonly DependencyProperty ViewportWidthProperty =
        DependencyProperty.Register("ViewportWidth", typeof(int), typeof(ImageNavigator),
            new PropertyMetadata(OnViewportChanged));

    public int ViewportWidth
    {
        get
        {
            return (int)GetValue(ViewportWidthProperty);
        }

        set
        {
            SetValue(ViewportWidthProperty, value);
        }
    }


    public static readonly DependencyProperty ViewportHeightProperty =
        DependencyProperty.Register("ViewportHeight", typeof(int), typeof(ImageNavigator),
            new PropertyMetadata(OnViewportChanged));

    public int ViewportHeight
    {
        get
        {
            return (int)GetValue(ViewportHeightProperty);
        }

        set
        {
            SetValue(ViewportHeightProperty, value);
        }
    }

    public static readonly DependencyProperty HorizontalOffsetProperty =
        DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ImageNavigator),
        new PropertyMetadata((double)0, OnViewportChanged));

    /// <summary>
    /// Shared callback for the extent, viewport, offset and zoom properties, so a change to any of
    /// them recomputes Viewport and the visual state.
    /// </summary>
    private static void OnViewportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ImageNavigator)d).UpdateViewport();
    }

    public double HorizontalOffset
    {
        get
        {
            return (double)GetValue(HorizontalOffsetProperty);
        }

        set
        {
            SetValue(HorizontalOffsetProperty, value);
        }
    }
    public static readonly DependencyProperty VerticalOffsetProperty =
        DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ImageNavigator),
        new PropertyMetadata((double)0, OnViewportChanged));

    public double VerticalOffset
    {
        get
        {
            return (double)GetValue(VerticalOffsetProperty);
        }

        set
        {
            SetValue(VerticalOffsetProperty, value);
        }
    }

    /// <summary>
    /// Defaults to 1 so positions are not rescaled before a target sets or binds it; a value of 0
    /// or less stops UpdateViewport from computing.
    /// </summary>
    public static readonly DependencyProperty ZoomFactorProperty =
        DependencyProperty.Register("ZoomFactor", typeof(double), typeof(ImageNavigator),
        new PropertyMetadata((double)1, OnViewportChanged));

    public double ZoomFactor
    {
        get
        {
            return (double)GetValue(ZoomFactorProperty);
        }

        set
        {
            SetValue(ZoomFactorProperty, value);
        }
    }

}

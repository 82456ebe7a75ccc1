/*
 * Implements a content control that scrolls and zooms. The actual scrolling and zooming is done by
 * a separate scroll-and-zoom info object held in ScrollInfo. Public actions, keyboard keys, the
 * mouse wheel, scroll bar commands and bring-into-view requests become commands in a small ring
 * queue. Queuing a command hooks LayoutUpdated and invalidates arrange, and each layout pass then
 * runs one queued command against ScrollInfo. Once the queue is empty, the same handler copies
 * offsets, zoom, viewport and extent from ScrollInfo into cached fields and read-only dependency
 * properties, derives the scrollable range and viewport rectangles, and raises ViewChanged.
 * MeasureOverride decides scroll bar visibility from these values, and mouse drags and touch
 * manipulations turn pointer motion into offset changes through the same queue.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using App.Metadata;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls
{
    [TemplatePart(Name = "PART_AdornerDecorator", Type = typeof(AdornerDecorator))]
    [TemplatePart(Name = "PART_ScrollContentPresenter", Type = typeof(ScrollPresenter))]
    [TemplatePart(Name = "PART_HorizontalScrollBar", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "PART_VerticalScrollBar", Type = typeof(ScrollBar))]
    [DefaultEvent("ScrollAndZoomChangedEvent")]
    [Localizability(LocalizationCategory.Ignore)]
    public partial class ScrollView : ContentControl
    {
        /// <summary>
        /// Delegate to the non-public KeyboardNavigation.GetVisualRoot, looked up by reflection in
        /// the static constructor. IsParentOf uses it to climb from an element to the visual root
        /// it shares with the scroll presenter.
        /// </summary>
        private static readonly ReflectedMethodWithArgument<KeyboardNavigation, DependencyObject, Visual> KeyboardNavigation_GetVisualRoot;
        /// <summary>
        /// Delegate to the non-public KeyboardNavigation.GetRectangle. IsParentOf intersects the
        /// presenter's rectangle with a candidate element's rectangle to decide whether arrow-key
        /// focus may move there.
        /// </summary>
        private static readonly ReflectedMethodWithArgument<KeyboardNavigation, DependencyObject, Rect> KeyboardNavigation_GetRectangle;

        /// <summary>
        /// These tolerances are public, static and mutable, so changing one affects every
        /// ScrollView in the process.
        /// </summary>
        public static double MinZoomFactorTolerance = 0.0001;
        public static double MaxZoomFactorTolerance = 10000;
        /// <summary>
        /// Smallest rectangle width or height used when computing a zoom-to-rectangle factor, which
        /// keeps a zero-size rectangle from dividing by zero. With 0.01 and an 800-wide viewport, a
        /// zero-width rectangle yields a horizontal factor of 80000 rather than infinity.
        /// </summary>
        public static double RectangleTolerance = 0.01;

        /// <summary>
        /// Cached lowest and highest reachable offsets on each axis. InvalidateScrollInfo computes
        /// them from the zoomed extent, the viewport and the current offset, then mirrors them into
        /// the read-only ScrollableLeft, ScrollableUp, ScrollableRight and ScrollableDown
        /// properties. They keep their last values while IsInScroll is true.
        /// </summary>
        private double _scrollableLeft;
        private double _scrollableUp;
        private double _scrollableRight;
        private double _scrollableDown;
        /// <summary>
        /// Template parts found in OnApplyTemplate. The mouse-enter, mouse-leave and dragging
        /// handlers are detached from the previous bars before new ones are looked up, so applying
        /// a template again leaves no handlers on discarded bars.
        /// </summary>
        private ScrollBar _horizontalScrollBar;
        private ScrollBar _verticalScrollBar;
        /// <summary>
        /// Presenter taken from the template. The DPI compensating layout transform is applied to
        /// it, and the adorner layer is looked up from it.
        /// </summary>
        private ScrollPresenter _scrollPresenter;

        /// <summary>
        /// Mouse-drag panning state: the pointer position at button down, the latest pointer
        /// position, and the offsets at button down. Each move scrolls to the start offset minus
        /// the total drag, so rounding never accumulates across moves.
        /// </summary>
        private Point _panningRefPoint;
        private Point _panningPoint;
        /// <summary>
        /// Becomes true once the pointer moves a non-negligible distance after the last left button
        /// down. It is exposed through HasMovedAfterDown and reset only by the next button down.
        /// </summary>
        private bool _hasMovedAfterDown;
        private double _panningRefX;
        private double _panningRefY;
        /// <summary>
        /// True while a mouse drag holds capture; it is set only when CaptureMouse succeeds.
        /// </summary>
        private bool _panning;
        /// <summary>
        /// False while base.OnApplyTemplate runs and true afterwards. TryRaiseAdornerLayerReady
        /// waits for it.
        /// </summary>
        private bool _isTemplateApplied;
        /// <summary>
        /// Ensures AdornerLayerReady is raised at most once per instance.
        /// </summary>
        private bool _isAdornerLayerReadyRaised;
        /// <summary>
        /// Set by a stylus tap gesture and reset when a manipulation starts. A manipulation delta
        /// that sees it cancels the manipulation instead of panning.
        /// </summary>
        private bool _seenTapGesture;

        /// <summary>
        /// Field mirrors of read-only dependency properties; the CLR getters read these fields.
        /// InvalidateScrollInfo assigns each field before its property, so change handlers that
        /// read the getter already see the new value.
        /// </summary>
        private Visibility _computedHorizontalScrollBarVisibility;
        private Visibility _computedVerticalScrollBarVisibility;
        private double _zoomFactor;
        private double _horizontalOffset;
        private double _verticalOffset;
        private double _zoomedExtentWidth;
        private double _zoomedExtentHeight;
        private double _viewportWidth;
        private double _viewportHeight;

        /// <summary>
        /// Backing field for ScrollInfo. Every queued command runs against it, and every cached
        /// view value is read from it.
        /// </summary>
        private IScrollAndZoomInfo _scrollInfo;
        /// <summary>
        /// Touch panning state for the current gesture, or null when no manipulation is tracked.
        /// Every manipulation handler does nothing when it is null.
        /// </summary>
        private PanningState _panningInfo;
        /// <summary>
        /// Bit set behind the boolean flag properties. The constructor starts it with wheel
        /// scrolling and wheel zooming handled and mouse-drag scrolling off.
        /// </summary>
        private ScrollViewFlags _flags;

        #region Constructor

        /// <summary>Static resource initializer.</summary>
        static ScrollView()
        {
            // Both reflected delegates are created once, before any instance exists, because
            // keyboard focus handling in OnKeyDown depends on them.
            KeyboardNavigation_GetVisualRoot = new ReflectedMethodWithArgument<KeyboardNavigation, DependencyObject, Visual>(typeof(KeyboardNavigation).GetMethod("GetVisualRoot", BindingFlags.NonPublic | BindingFlags.Static));
            KeyboardNavigation_GetRectangle = new ReflectedMethodWithArgument<KeyboardNavigation, DependencyObject, Rect>(typeof(KeyboardNavigation).GetMethod("GetRectangle", BindingFlags.NonPublic | BindingFlags.Static));

            // Registered in the static constructor body, which runs after the static field
            // initializers of the properties that are registered inline further down.
            CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(ScrollView),
                new PropertyMetadata(default(CornerRadius)));

            // Toggling IsDpiAware reapplies or removes the compensating layout transform on the
            // presenter.
            IsDpiAwareProperty = DependencyProperty.Register(nameof(IsDpiAware), typeof(bool), typeof(ScrollView),
                new PropertyMetadata(false, IsDpiAwarePropertyChanged));

            CanContentScrollProperty =
                DependencyProperty.RegisterAttached(nameof(CanContentScroll),
                typeof(bool), typeof(ScrollView),
                new FrameworkPropertyMetadata(false));

            // AffectsMeasure makes a change rerun MeasureOverride, where the computed bar
            // visibilities are derived. The validate callback rejects integers cast to
            // ScrollBarVisibility that are not one of its four members.
            HorizontalScrollBarVisibilityProperty =
                DependencyProperty.RegisterAttached(nameof(HorizontalScrollBarVisibility),
                typeof(ScrollBarVisibility), typeof(ScrollView),
                new FrameworkPropertyMetadata(ScrollBarVisibility.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure), IsValidScrollBarVisibility);

            VerticalScrollBarVisibilityProperty =
                DependencyProperty.RegisterAttached(nameof(VerticalScrollBarVisibility),
                typeof(ScrollBarVisibility), typeof(ScrollView),
                new FrameworkPropertyMetadata(ScrollBarVisibility.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure), IsValidScrollBarVisibility);

            // Read-only. MeasureOverride writes the computed visibilities through the keys, and
            // the template binds each bar's Visibility to them.
            ComputedHorizontalScrollBarVisibilityPropertyKey =
                DependencyProperty.RegisterReadOnly(nameof(ComputedHorizontalScrollBarVisibility),
                typeof(Visibility), typeof(ScrollView),
                new FrameworkPropertyMetadata(Visibility.Visible));
            ComputedHorizontalScrollBarVisibilityProperty = ComputedHorizontalScrollBarVisibilityPropertyKey.DependencyProperty;

            ComputedVerticalScrollBarVisibilityPropertyKey =
                DependencyProperty.RegisterReadOnly(nameof(ComputedVerticalScrollBarVisibility),
                typeof(Visibility), typeof(ScrollView),
                new FrameworkPropertyMetadata(Visibility.Visible));
            ComputedVerticalScrollBarVisibilityProperty = ComputedVerticalScrollBarVisibilityPropertyKey.DependencyProperty;

            // Offsets, extents and scrollable bounds are written only through their private keys,
            // mostly in InvalidateScrollInfo. Outside code can read and bind to them but must
            // scroll through the public methods.
            VerticalOffsetPropertyKey = DependencyProperty.RegisterReadOnly(nameof(VerticalOffset),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            VerticalOffsetProperty = VerticalOffsetPropertyKey.DependencyProperty;

            HorizontalOffsetPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HorizontalOffset),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            HorizontalOffsetProperty = HorizontalOffsetPropertyKey.DependencyProperty;

            ContentVerticalOffsetPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ContentVerticalOffset),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ContentVerticalOffsetProperty = ContentVerticalOffsetPropertyKey.DependencyProperty;

            ContentHorizontalOffsetPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ContentHorizontalOffset),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ContentHorizontalOffsetProperty = ContentHorizontalOffsetPropertyKey.DependencyProperty;

            ZoomedExtentWidthPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ZoomedExtentWidth),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ZoomedExtentWidthProperty = ZoomedExtentWidthPropertyKey.DependencyProperty;

            ZoomedExtentHeightPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ZoomedExtentHeight),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ZoomedExtentHeightProperty = ZoomedExtentHeightPropertyKey.DependencyProperty;

            // ScrollableRight and ScrollableDown are the Maximum of the horizontal and vertical
            // bars in the generated template.
            ScrollableLeftPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ScrollableLeft),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ScrollableLeftProperty = ScrollableLeftPropertyKey.DependencyProperty;

            ScrollableRightPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ScrollableRight),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ScrollableRightProperty = ScrollableRightPropertyKey.DependencyProperty;

            ScrollableUpPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ScrollableUp),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ScrollableUpProperty = ScrollableUpPropertyKey.DependencyProperty;

            ScrollableDownPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ScrollableDown),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ScrollableDownProperty = ScrollableDownPropertyKey.DependencyProperty;

            ViewportWidthPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ViewportWidth),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ViewportWidthProperty = ViewportWidthPropertyKey.DependencyProperty;

            ViewportHeightKey = DependencyProperty.RegisterReadOnly(nameof(ViewportHeight),
                typeof(double), typeof(ScrollView), new FrameworkPropertyMetadata(0.0));
            ViewportHeightProperty = ViewportHeightKey.DependencyProperty;

            // The can-execute handler enables the two deferred offset commands only when this is
            // true.
            IsDeferredScrollingEnabledProperty =
                DependencyProperty.RegisterAttached(nameof(IsDeferredScrollingEnabled),
                typeof(bool), typeof(ScrollView),
                new FrameworkPropertyMetadata(false));

            // Bubbling routed event that InvalidateScrollInfo raises after a sync pass changed any
            // view value. The ViewChanged CLR event adds and removes handlers for it.
            ScrollViewViewChangedEvent =
                EventManager.RegisterRoutedEvent("ScrollChanged",
                RoutingStrategy.Bubble, typeof(ScrollViewViewChangedEventHandler), typeof(ScrollView));

            ParentHandlesScrollingProperty = DependencyProperty.Register(nameof(ParentHandlesScrolling),
                typeof(bool), typeof(ScrollView),
                new PropertyMetadata(false));

            // IsPanning and IsInScroll raise CLR changed events from their property callbacks.
            // IsInScroll turning false also schedules a fresh sync pass.
            IsPanningProperty = DependencyProperty.Register(nameof(IsPanning),
                typeof(bool), typeof(ScrollView),
                new PropertyMetadata(false, OnIsPanningChanged));

            IsInScrollProperty = DependencyProperty.Register(nameof(IsInScroll),
                typeof(bool), typeof(ScrollView),
                new PropertyMetadata(false, OnIsInScrollChanged));

            // Changing the panning mode re-evaluates IsManipulationEnabled for touch input.
            PanningModeProperty =
                DependencyProperty.RegisterAttached(nameof(PanningMode),
                typeof(PanningMode), typeof(ScrollView),
                new FrameworkPropertyMetadata(PanningMode.None, OnPanningModePropertyChanged));

            // Both panning values must be finite and not negative, as IsDoubleFiniteNonNegative
            // enforces. PanningDeceleration becomes the inertia deceleration, and PanningRatio
            // scales finger travel into scroll offset.
            PanningDecelerationProperty =
                DependencyProperty.RegisterAttached(nameof(PanningDeceleration),
                typeof(double), typeof(ScrollView),
                new FrameworkPropertyMetadata(0.001), IsDoubleFiniteNonNegative);

            PanningRatioProperty =
                DependencyProperty.RegisterAttached(nameof(PanningRatio),
                typeof(double), typeof(ScrollView),
                new FrameworkPropertyMetadata(1.0), IsDoubleFiniteNonNegative);

            // Viewport geometry in view coordinates and in unzoomed content coordinates,
            // recomputed on every sync pass.
            ViewportRectPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ViewportRect),
                typeof(Rect), typeof(ScrollView), new PropertyMetadata(default(Rect)));
            ViewportRectProperty = ViewportRectPropertyKey.DependencyProperty;

            ViewportCenterPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ViewportCenter),
                typeof(Point), typeof(ScrollView), new PropertyMetadata(default(Point)));
            ViewportCenterProperty = ViewportCenterPropertyKey.DependencyProperty;

            ContentViewportRectPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ContentViewportRect),
                typeof(Rect), typeof(ScrollView), new PropertyMetadata(default(Rect)));
            ContentViewportRectProperty = ContentViewportRectPropertyKey.DependencyProperty;

            ContentViewportCenterPropertyKey = DependencyProperty.RegisterReadOnly(nameof(ContentViewportCenter),
                typeof(Point), typeof(ScrollView), new PropertyMetadata(default(Point)));
            ContentViewportCenterProperty = ContentViewportCenterPropertyKey.DependencyProperty;

            // The routed commands must exist before RegisterCommands runs below, because it
            // registers handlers against these instances.
            ZoomInCommand = new RoutedCommand("ZoomIn", typeof(ScrollView));
            ZoomOutCommand = new RoutedCommand("ZoomOut", typeof(ScrollView));
            ActualSizeCommand = new RoutedCommand("ActualSize", typeof(ScrollView));
            CenterViewCommand = new RoutedCommand("CenterView", typeof(ScrollView));
            ZoomToFitCommand = new RoutedCommand("ZoomToFit", typeof(ScrollView));
            ZoomToFillCommand = new RoutedCommand("ZoomToFill", typeof(ScrollView));
            ZoomToFitRectangleCommand = new RoutedCommand("ZoomToFitRectangle", typeof(ScrollView));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollView), new FrameworkPropertyMetadata(typeof(ScrollView)));

            RegisterCommands();

            // The default template is built once in code and sealed, so every instance shares it
            // unless a style or explicit template replaces it.
            var template = GenerateControlTemplate();
            TemplateProperty.OverrideMetadata(typeof(ScrollView), new FrameworkPropertyMetadata(template));
            // The view itself is skipped by Tab, and arrow-key directional navigation stays inside
            // it.
            IsTabStopProperty.OverrideMetadata(typeof(ScrollView), new FrameworkPropertyMetadata(false));
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(ScrollView), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
            // Class handler for RequestBringIntoView, so descendants asking to be shown are
            // handled by their nearest ScrollView ancestor.
            EventManager.RegisterClassHandler(typeof(ScrollView), FrameworkElement.RequestBringIntoViewEvent,
                new RequestBringIntoViewEventHandler(ScrollView_OnRequestBringIntoView));
        }

        /// <summary>
        /// Validate callback shared by both visibility properties. Because any integer can be cast
        /// to the enum, only the four named values are accepted.
        /// </summary>
        private static bool IsValidScrollBarVisibility(object value)
        {
            var visibility = (ScrollBarVisibility)value;
            return visibility == ScrollBarVisibility.Disabled ||
                   visibility == ScrollBarVisibility.Auto ||
                   visibility == ScrollBarVisibility.Hidden ||
                   visibility == ScrollBarVisibility.Visible;
        }

        /// <summary>
        /// Instance setup. The mouse-move subscription drives the mouse indicator timer. Loaded and
        /// SizeChanged only serve to raise AdornerLayerReady and are removed once it has been
        /// raised.
        /// </summary>
        public ScrollView()
        {
            // Matches the 1.0 default in ZoomFactor's metadata, so the cached value and the
            // dependency property agree before the first sync pass.
            _zoomFactor = 1.0;

            _flags = ScrollViewFlags.HandlesMouseWheelScrolling | ScrollViewFlags.HandlesMouseWheelZooming;

            // This subscription drives the mouse indicator timer and is separate from the
            // OnMouseMove override that does drag panning. It uses _scrollTimer, which
            // OnApplyTemplate creates.
            MouseMove += OnMouseMove;
            Loaded += OnLoaded;
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// SizeChanged and Loaded both retry AdornerLayerReady. The event needs the control loaded,
        /// templated and of non-zero size, and those conditions can become true in any order.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            TryRaiseAdornerLayerReady();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TryRaiseAdornerLayerReady();
        }

        #endregion Constructor

        #region ZoomFactor

        /// <summary>
        /// Reads the cached field rather than the dependency property, and the private setter
        /// writes only the read-only property. InvalidateScrollInfo therefore updates the field
        /// first and then the property.
        /// </summary>
        public double ZoomFactor
        {
            get { return _zoomFactor; }
            private set { SetValue(ZoomFactorPropertyKey, value); }
        }

        /// <summary>
        /// Read-only registration whose change callback raises ZoomFactorChanged. That event fires
        /// only when a sync pass copies a new zoom from ScrollInfo.
        /// </summary>
        private static readonly DependencyPropertyKey ZoomFactorPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ZoomFactor), typeof(double), typeof(ScrollView),
                new FrameworkPropertyMetadata(1.0, OnZoomFactorPropertyChanged));

        public static readonly DependencyProperty ZoomFactorProperty = ZoomFactorPropertyKey.DependencyProperty;

        public event RoutedPropertyChangedEventHandler<double> ZoomFactorChanged;

        private static void OnZoomFactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollView)d).OnZoomFactorChanged((double)e.OldValue, (double)e.NewValue);
        }

        protected virtual void OnZoomFactorChanged(double oldValue, double newValue)
        {
            ZoomFactorChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
        }
        
        /// <summary>
        /// Written together with ZoomFactor in InvalidateScrollInfo, always with the same value.
        /// Unlike ZoomFactor, its getter reads the dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey ContentZoomFactorPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ContentZoomFactor), typeof(double), typeof(ScrollView),
                new FrameworkPropertyMetadata(1.0));

        public static readonly DependencyProperty ContentZoomFactorProperty = ContentZoomFactorPropertyKey.DependencyProperty;

        public double ContentZoomFactor
        {
            get { return (double)GetValue(ContentZoomFactorProperty); }
            private set { SetValue(ContentZoomFactorPropertyKey, value); }
        }

        /// <summary>
        /// Zoom relative to physical pixels. With IsDpiAware on a display at 150% scaling, a
        /// ZoomFactor of 1.5 gives 1.0. Without IsDpiAware, DpiScale is 1 and this equals
        /// ZoomFactor.
        /// </summary>
        public double DpiAwareZoomFactor
        {
            get { return _zoomFactor / DpiScale; }
        }

        /// <summary>
        /// Same value as DpiScaleX: 1 whenever IsDpiAware is false, otherwise the horizontal DPI
        /// scale reported for this visual.
        /// </summary>
        public double DpiScale
        {
            get
            {
                if (!IsDpiAware)
                {
                    return 1.0;
                }

                return VisualExtensions.GetDpi(this).DpiScaleX;
            }
        }

        public double DpiScaleX
        {
            get
            {
                if (!IsDpiAware)
                {
                    return 1.0;
                }

                return VisualExtensions.GetDpi(this).DpiScaleX;
            }
        }

        public double DpiScaleY
        {
            get
            {
                if (!IsDpiAware)
                {
                    return 1.0;
                }

                return VisualExtensions.GetDpi(this).DpiScaleY;
            }
        }

        #endregion ZoomFactor

        #region CornerRadius

        public static readonly DependencyProperty CornerRadiusProperty;

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        #endregion CornerRadius

        #region IsDpiAware

        public static readonly DependencyProperty IsDpiAwareProperty;

        public bool IsDpiAware
        {
            get { return (bool)GetValue(IsDpiAwareProperty); }
            set { SetValue(IsDpiAwareProperty, value); }
        }

        /// <summary>
        /// Applies the change at once when the presenter already exists. Before the template is
        /// applied the call does nothing, and OnApplyTemplate applies the transform later.
        /// </summary>
        private static void IsDpiAwarePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollView)d).UpdateScrollPresenterLayoutTransform();
        }

        #endregion IsDpiAware

        #region Scroll properties

        public static readonly DependencyProperty CanContentScrollProperty;
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty;
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty;
        private static readonly DependencyPropertyKey ComputedHorizontalScrollBarVisibilityPropertyKey;
        public static readonly DependencyProperty ComputedHorizontalScrollBarVisibilityProperty;
        private static readonly DependencyPropertyKey ComputedVerticalScrollBarVisibilityPropertyKey;
        public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty;
        private static readonly DependencyPropertyKey VerticalOffsetPropertyKey;
        public static readonly DependencyProperty VerticalOffsetProperty;
        private static readonly DependencyPropertyKey HorizontalOffsetPropertyKey;
        public static readonly DependencyProperty HorizontalOffsetProperty;
        private static readonly DependencyPropertyKey ContentVerticalOffsetPropertyKey;
        public static readonly DependencyProperty ContentVerticalOffsetProperty;
        private static readonly DependencyPropertyKey ContentHorizontalOffsetPropertyKey;
        public static readonly DependencyProperty ContentHorizontalOffsetProperty;
        private static readonly DependencyPropertyKey ZoomedExtentWidthPropertyKey;
        public static readonly DependencyProperty ZoomedExtentWidthProperty;
        private static readonly DependencyPropertyKey ZoomedExtentHeightPropertyKey;
        public static readonly DependencyProperty ZoomedExtentHeightProperty;
        private static readonly DependencyPropertyKey ScrollableLeftPropertyKey;
        public static readonly DependencyProperty ScrollableLeftProperty;
        private static readonly DependencyPropertyKey ScrollableRightPropertyKey;
        public static readonly DependencyProperty ScrollableRightProperty;
        private static readonly DependencyPropertyKey ScrollableUpPropertyKey;
        public static readonly DependencyProperty ScrollableUpProperty;
        private static readonly DependencyPropertyKey ScrollableDownPropertyKey;
        public static readonly DependencyProperty ScrollableDownProperty;
        private static readonly DependencyPropertyKey ViewportWidthPropertyKey;
        public static readonly DependencyProperty ViewportWidthProperty;
        internal static readonly DependencyPropertyKey ViewportHeightKey;
        public static readonly DependencyProperty ViewportHeightProperty;
        public static readonly DependencyProperty IsDeferredScrollingEnabledProperty;

        public bool CanContentScroll
        {
            get { return (bool)GetValue(CanContentScrollProperty); }
            set { SetValue(CanContentScrollProperty, value); }
        }

        [Category("Appearance")]
        [Bindable(true)]
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        [Category("Appearance")]
        [Bindable(true)]
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Returns the field that MeasureOverride keeps in step with the read-only property.
        /// </summary>
        public Visibility ComputedHorizontalScrollBarVisibility
        {
            get { return _computedHorizontalScrollBarVisibility; }
        }

        public Visibility ComputedVerticalScrollBarVisibility
        {
            get { return _computedVerticalScrollBarVisibility; }
        }

        /// <summary>
        /// The getter returns the field that sync passes keep up to date, while the private setter
        /// writes only the dependency property that the scroll bar's Value binds to.
        /// SetHorizontalOffset relies on this to move the thumb for deferred scrolling without
        /// touching the field or ScrollInfo.
        /// </summary>
        public double HorizontalOffset
        {
            get { return _horizontalOffset; }
            private set { SetValue(HorizontalOffsetPropertyKey, value); }
        }

        public double VerticalOffset
        {
            get { return _verticalOffset; }
            private set { SetValue(VerticalOffsetPropertyKey, value); }
        }

        [Category("Layout")]
        public double ZoomedExtentWidth
        {
            get { return _zoomedExtentWidth; }
        }

        [Category("Layout")]
        public double ZoomedExtentHeight
        {
            get { return _zoomedExtentHeight; }
        }

        [Category("Layout")]
        public double ViewportWidth
        {
            get { return _viewportWidth; }
        }

        [Category("Layout")]
        public double ViewportHeight
        {
            get { return _viewportHeight; }
        }

        /// <summary>
        /// Center of the viewport in viewport-relative coordinates, ignoring the scroll offset; an
        /// 800×600 viewport gives (400, 300). The ViewportCenter property includes the offset
        /// instead.
        /// </summary>
        public Point GetViewportCenter()
        {
            return new Point(_viewportWidth * 0.5, _viewportHeight * 0.5);
        }

        /// <summary>
        /// These attached-property accessors throw ArgumentNullException for a null element. The
        /// ZoomMode, bitmap scaling, scroll mode, chaining, rail and focus accessors further down
        /// call straight through.
        /// </summary>
        public static void SetCanContentScroll(DependencyObject element, bool canContentScroll)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(CanContentScrollProperty, canContentScroll);
        }

        public static bool GetCanContentScroll(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (bool)element.GetValue(CanContentScrollProperty);
        }

        public static void SetHorizontalScrollBarVisibility(DependencyObject element, ScrollBarVisibility horizontalScrollBarVisibility)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(HorizontalScrollBarVisibilityProperty, horizontalScrollBarVisibility);
        }

        public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (ScrollBarVisibility)element.GetValue(HorizontalScrollBarVisibilityProperty);
        }

        public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility verticalScrollBarVisibility)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(VerticalScrollBarVisibilityProperty, verticalScrollBarVisibility);
        }

        public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (ScrollBarVisibility)element.GetValue(VerticalScrollBarVisibilityProperty);
        }

        /// <summary>
        /// Set to the same value as VerticalOffset on every sync pass that changes it; the getter
        /// reads the dependency property.
        /// </summary>
        public double ContentVerticalOffset
        {
            get { return (double)GetValue(ContentVerticalOffsetProperty); }
            private set { SetValue(ContentVerticalOffsetPropertyKey, value); }
        }

        public double ContentHorizontalOffset
        {
            get { return (double)GetValue(ContentHorizontalOffsetProperty); }
            private set { SetValue(ContentHorizontalOffsetPropertyKey, value); }
        }

        public static bool GetIsDeferredScrollingEnabled(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (bool)element.GetValue(IsDeferredScrollingEnabledProperty);
        }

        public static void SetIsDeferredScrollingEnabled(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(IsDeferredScrollingEnabledProperty, value);
        }

        /// <summary>
        /// When false, the can-execute handler marks the two deferred offset commands as handled
        /// and not executable.
        /// </summary>
        public bool IsDeferredScrollingEnabled
        {
            get { return (bool)GetValue(IsDeferredScrollingEnabledProperty); }
            set { SetValue(IsDeferredScrollingEnabledProperty, value); }
        }

        #endregion Scroll properties

        #region Nested type: ScrollViewFlags

        /// <summary>
        /// Bits packed into _flags. ScrollBarLayoutPass is both pass bits together, so setting it
        /// sets both, clearing it clears both, and IsScrollBarLayoutPass is true only when both are
        /// set.
        /// </summary>
        [Flags]
        private enum ScrollViewFlags
        {
            None = 0,
            InvalidatedMeasureFromArrange = 1,
            MeasureRequested = 2,
            HandlesMouseWheelScrolling = 4,
            ForceNextManipulationComplete = 8,
            ManipulationBindingsInitialized = 16,
            CompleteScrollManipulation = 32,
            MeasuringScrollBars = 64,
            ArrangingScrollBars = 128,
            ScrollBarLayoutPass = MeasuringScrollBars | ArrangingScrollBars,
            HandlesMouseScrolling = 256,
            HandlesMouseWheelZooming = 512
        }

        #endregion

        #region Nested type: Command

        /// <summary>
        /// One queued request: its kind, an optional boxed argument, and a bring-into-view target.
        /// The argument is a double offset, or a request object for zoom around a point, change
        /// view and sync view.
        /// </summary>
        private struct Command
        {
            internal ScrollCommandKind Kind;
            internal object Argument;
            internal BringIntoViewRequest Target;

            internal Command(ScrollCommandKind kind, object argument, BringIntoViewRequest target)
            {
                Kind = kind;
                Argument = argument;
                Target = target;
            }
        }

        #endregion

        #region ZoomState

        /// <summary>
        /// Kept in step in both directions. Setting it pushes the state to ScrollInfo, and a sync
        /// pass copies ScrollInfo's state back when the two differ.
        /// </summary>
        public ZoomState ZoomState
        {
            get { return (ZoomState)GetValue(ZoomStateProperty); }
            set { SetValue(ZoomStateProperty, value); }
        }

        public static readonly DependencyProperty ZoomStateProperty =
            DependencyProperty.Register("ZoomState", typeof(ZoomState), typeof(ScrollView),
                new PropertyMetadata(ZoomState.Normal, OnZoomStateChanged));

        private static void OnZoomStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollView)d).OnZoomStateChanged((ZoomState)e.OldValue, (ZoomState)e.NewValue);
        }

        /// <summary>
        /// When ScrollInfo is not set yet, nothing is lost. The ScrollInfo setter copies ZoomState
        /// and the other zoom and bounds settings across when it is assigned, and the same holds
        /// for the handlers below.
        /// </summary>
        protected virtual void OnZoomStateChanged(ZoomState oldValue, ZoomState newValue)
        {
            if (ScrollInfo != null)
            {
                ScrollInfo.ZoomState = newValue;
            }
        }

        #endregion ZoomState

        #region ViewportMargin

        public Thickness ViewportMargin
        {
            get { return (Thickness)GetValue(ViewportMarginProperty); }
            set { SetValue(ViewportMarginProperty, value); }
        }

        public static readonly DependencyProperty ViewportMarginProperty =
            DependencyProperty.Register("ViewportMargin", typeof(Thickness), typeof(ScrollView),
                new PropertyMetadata(new Thickness(), OnViewportMarginChanged));

        private static void OnViewportMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollView)d).OnViewportMarginChanged((Thickness)e.OldValue, (Thickness)e.NewValue);
        }

        protected virtual void OnViewportMarginChanged(Thickness oldValue, Thickness newValue)
        {
            if (ScrollInfo != null)
            {
                ScrollInfo.ViewportMargin = newValue;
            }
        }

        #endregion ViewportMargin

        #region ZoomMode

        public static ZoomMode GetZoomMode(DependencyObject element)
        {
            return (ZoomMode)element.GetValue(ZoomModeProperty);
        }

        public static void SetZoomMode(DependencyObject element, ZoomMode value)
        {
            element.SetValue(ZoomModeProperty, value);
        }

        /// <summary>
        /// Decides what the mouse wheel does: with Enabled it zooms around the pointer, otherwise
        /// it scrolls. The attached callback forwards a change only when it happens on a
        /// ScrollView.
        /// </summary>
        public ZoomMode ZoomMode
        {
            get { return (ZoomMode)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.RegisterAttached("ZoomMode", typeof(ZoomMode), typeof(ScrollView),
                new UIPropertyMetadata(ZoomMode.Disabled, OnZoomModeChanged));

        private static void OnZoomModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ScrollView scrollView)
            {
                scrollView.OnZoomModeChanged((ZoomMode)e.OldValue, (ZoomMode)e.NewValue);
            }
        }

        protected virtual void OnZoomModeChanged(ZoomMode oldValue, ZoomMode newValue)
        {
            if (ScrollInfo != null)
            {
                ScrollInfo.ZoomMode = newValue;
            }
        }

        #endregion ZoomMode

        #region BitmapScalingMode

        public static BitmapScalingMode GetBitmapScalingMode(DependencyObject element)
        {
            return (BitmapScalingMode)element.GetValue(BitmapScalingModeProperty);
        }

        public static void SetBitmapScalingMode(DependencyObject element, BitmapScalingMode value)
        {
            element.SetValue(BitmapScalingModeProperty, value);
        }

        public BitmapScalingMode BitmapScalingMode
        {
            get { return (BitmapScalingMode)GetValue(BitmapScalingModeProperty); }
            set { SetValue(BitmapScalingModeProperty, value); }
        }

        public static readonly DependencyProperty BitmapScalingModeProperty = DependencyProperty.RegisterAttached("BitmapScalingMode", typeof(BitmapScalingMode), typeof(ScrollView), new UIPropertyMetadata(BitmapScalingMode.Unspecified));

        #endregion BitmapScalingMode

        #region CanScrollOutsideBounds

        public bool CanScrollOutsideBounds
        {
            get { return (bool)GetValue(CanScrollOutsideBoundsProperty); }
            set { SetValue(CanScrollOutsideBoundsProperty, value); }
        }

        public static readonly DependencyProperty CanScrollOutsideBoundsProperty =
            DependencyProperty.Register("CanScrollOutsideBounds", typeof(bool), typeof(ScrollView),
                new PropertyMetadata(false, OnCanScrollOutsideBoundsChanged));

        private static void OnCanScrollOutsideBoundsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollView)d).OnCanScrollOutsideBoundsChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnCanScrollOutsideBoundsChanged(bool oldValue, bool newValue)
        {
            if (ScrollInfo != null)
            {
                ScrollInfo.CanScrollOutsideBounds = newValue;
            }
        }

        #endregion CanScrollOutsideBounds

        #region MinZoomFactor

        /// <summary>Gets or sets the minimal zoom factor that is allowed.</summary>
        public double MinZoomFactor
        {
            get { return (double)GetValue(MinZoomFactorProperty); }
            set { SetValue(MinZoomFactorProperty, value); }
        }

        public static readonly DependencyProperty MinZoomFactorProperty =
            DependencyProperty.Register("MinZoomFactor", typeof(double), typeof(ScrollView),
                new PropertyMetadata(0.1, OnMinZoomFactorChanged));

        private static void OnMinZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (ScrollView)d;
            view.OnMinZoomFactorChanged((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// MeasureOverride also pushes MinZoomFactor and MaxZoomFactor to ScrollInfo on every
        /// measure that has a child.
        /// </summary>
        protected virtual void OnMinZoomFactorChanged(double oldValue, double newValue)
        {
            if (ScrollInfo != null)
            {
                ScrollInfo.MinZoomFactor = newValue;
            }
        }

        #endregion MinZoomFactor

        #region MaxZoomFactor

        /// <summary>Gets or sets the maximum zoom factor that is allowed.</summary>
        public double MaxZoomFactor
        {
            get { return (double)GetValue(MaxZoomFactorProperty); }
            set { SetValue(MaxZoomFactorProperty, value); }
        }

        public static readonly DependencyProperty MaxZoomFactorProperty =
            DependencyProperty.Register("MaxZoomFactor", typeof(double), typeof(ScrollView),
                new PropertyMetadata(10.0, OnMaxZoomFactorChanged));

        private static void OnMaxZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (ScrollView)d;
            view.OnMaxZoomFactorChanged((double)e.OldValue, (double)e.NewValue);
        }

        protected virtual void OnMaxZoomFactorChanged(double oldValue, double newValue)
        {
            if (ScrollInfo != null)
            {
                ScrollInfo.MaxZoomFactor = newValue;
            }
        }

        #endregion MaxZoomFactor

        #region FitMinZoomFactor

        /// <summary>Gets or sets the minimal zoom factor that is allowed for <see cref="ZoomState.Fit"/>.</summary>
        public double FitMinZoomFactor
        {
            get { return (double)GetValue(FitMinZoomFactorProperty); }
            set { SetValue(FitMinZoomFactorProperty, value); }
        }

        public static readonly DependencyProperty FitMinZoomFactorProperty =
            DependencyProperty.Register("FitMinZoomFactor", typeof(double), typeof(ScrollView),
                new PropertyMetadata(0.1, OnFitMinZoomFactorChanged));

        private static void OnFitMinZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (ScrollView)d;
            view.OnFitMinZoomFactorChanged((double)e.OldValue, (double)e.NewValue);
        }

        protected virtual void OnFitMinZoomFactorChanged(double oldValue, double newValue)
        {
            if (ScrollInfo != null)
            {
                ScrollInfo.FitMinZoomFactor = newValue;
            }
        }

        #endregion FitMinZoomFactor

        #region FitMaxZoomFactor

        /// <summary>Gets or sets the maximum zoom factor that is allowed for <see cref="ZoomState.Fit"/>.</summary>
        public double FitMaxZoomFactor
        {
            get { return (double)GetValue(FitMaxZoomFactorProperty); }
            set { SetValue(FitMaxZoomFactorProperty, value); }
        }

        public static readonly DependencyProperty FitMaxZoomFactorProperty =
            DependencyProperty.Register("FitMaxZoomFactor", typeof(double), typeof(ScrollView),
            new PropertyMetadata(10.0, OnFitMaxZoomFactorChanged));

        private static void OnFitMaxZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (ScrollView)d;
            view.OnFitMaxZoomFactorChanged((double)e.OldValue, (double)e.NewValue);
        }

        protected virtual void OnFitMaxZoomFactorChanged(double oldValue, double newValue)
        {
            if (ScrollInfo != null)
            {
                ScrollInfo.FitMaxZoomFactor = newValue;
            }
        }

        #endregion FitMaxZoomFactor

        #region ZoomSnapPoints

        /// <summary>Gets or sets zoom snap points.</summary>
        public double[] ZoomSnapPoints
        {
            get { return (double[])GetValue(ZoomSnapPointsProperty); }
            set { SetValue(ZoomSnapPointsProperty, value); }
        }

        /// <summary>
        /// Ascending zoom levels from 1/16 to 64, used by ZoomIn and ZoomOut when the property is
        /// not null. NextZoomSnapPoint and PreviousZoomSnapPoint scan in array order, so a
        /// replacement array should be ascending as well. One default array is shared by every
        /// ScrollView that keeps the default, so assign a new array rather than changing its
        /// elements.
        /// </summary>
        public static readonly DependencyProperty ZoomSnapPointsProperty =
            DependencyProperty.Register("ZoomSnapPoints", typeof(double[]), typeof(ScrollView),
            new PropertyMetadata(new double[] {
                1.0 / 16, 1.0 / 8, 1.0 / 6, 1.0 / 4, 1.0 / 3, 1.0 / 2, 3.0 / 4,
                1.0, 3.0 / 2, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 12.0, 16.0, 32.0, 64.0 }));

        #endregion ZoomSnapPoints

        #region HorizontalScrollMode

        public static ScrollMode GetHorizontalScrollMode(DependencyObject element)
        {
            return (ScrollMode)element.GetValue(HorizontalScrollModeProperty);
        }

        public static void SetHorizontalScrollMode(DependencyObject element, ScrollMode value)
        {
            element.SetValue(HorizontalScrollModeProperty, value);
        }

        public ScrollMode HorizontalScrollMode
        {
            get { return (ScrollMode)GetValue(HorizontalScrollModeProperty); }
            set { SetValue(HorizontalScrollModeProperty, value); }
        }

        public static readonly DependencyProperty HorizontalScrollModeProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollMode", typeof(ScrollMode), typeof(ScrollView),
                new UIPropertyMetadata(ScrollMode.Enabled));

        #endregion HorizontalScrollMode

        #region VerticalScrollMode

        public static ScrollMode GetVerticalScrollMode(DependencyObject element)
        {
            return (ScrollMode)element.GetValue(VerticalScrollModeProperty);
        }

        public static void SetVerticalScrollMode(DependencyObject element, ScrollMode value)
        {
            element.SetValue(VerticalScrollModeProperty, value);
        }

        public ScrollMode VerticalScrollMode
        {
            get { return (ScrollMode)GetValue(VerticalScrollModeProperty); }
            set { SetValue(VerticalScrollModeProperty, value); }
        }

        public static readonly DependencyProperty VerticalScrollModeProperty =
            DependencyProperty.RegisterAttached("VerticalScrollMode", typeof(ScrollMode), typeof(ScrollView),
                new UIPropertyMetadata(ScrollMode.Enabled));

        #endregion VerticalScrollMode

        #region IsHorizontalScrollChainingEnabled

        public static bool GetIsHorizontalScrollChainingEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsHorizontalScrollChainingEnabledProperty);
        }

        public static void SetIsHorizontalScrollChainingEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsHorizontalScrollChainingEnabledProperty, value);
        }

        public bool IsHorizontalScrollChainingEnabled
        {
            get { return (bool)GetValue(IsHorizontalScrollChainingEnabledProperty); }
            set { SetValue(IsHorizontalScrollChainingEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsHorizontalScrollChainingEnabledProperty =
            DependencyProperty.RegisterAttached("IsHorizontalScrollChainingEnabled", typeof(bool), typeof(ScrollView),
                new UIPropertyMetadata(false));

        #endregion IsHorizontalScrollChainingEnabled

        #region IsHorizontalRailEnabled

        public static bool GetIsHorizontalRailEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsHorizontalRailEnabledProperty);
        }

        public static void SetIsHorizontalRailEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsHorizontalRailEnabledProperty, value);
        }

        public bool IsHorizontalRailEnabled
        {
            get { return (bool)GetValue(IsHorizontalRailEnabledProperty); }
            set { SetValue(IsHorizontalRailEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsHorizontalRailEnabledProperty =
            DependencyProperty.RegisterAttached("IsHorizontalRailEnabled", typeof(bool), typeof(ScrollView),
                new UIPropertyMetadata(true));

        #endregion IsHorizontalRailEnabled

        #region IsVerticalScrollChainingEnabled

        public static bool GetIsVerticalScrollChainingEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsVerticalScrollChainingEnabledProperty);
        }

        public static void SetIsVerticalScrollChainingEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsVerticalScrollChainingEnabledProperty, value);
        }

        public bool IsVerticalScrollChainingEnabled
        {
            get { return (bool)GetValue(IsVerticalScrollChainingEnabledProperty); }
            set { SetValue(IsVerticalScrollChainingEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsVerticalScrollChainingEnabledProperty =
            DependencyProperty.RegisterAttached("IsVerticalScrollChainingEnabled", typeof(bool), typeof(ScrollView),
                new UIPropertyMetadata(false));

        #endregion IsVerticalScrollChainingEnabled

        #region IsVerticalRailEnabled

        public static bool GetIsVerticalRailEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsVerticalRailEnabledProperty);
        }

        public static void SetIsVerticalRailEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsVerticalRailEnabledProperty, value);
        }

        public bool IsVerticalRailEnabled
        {
            get { return (bool)GetValue(IsVerticalRailEnabledProperty); }
            set { SetValue(IsVerticalRailEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsVerticalRailEnabledProperty =
            DependencyProperty.RegisterAttached("IsVerticalRailEnabled", typeof(bool), typeof(ScrollView),
                new UIPropertyMetadata(true));

        #endregion IsVerticalRailEnabled

        #region BringIntoViewOnFocusChangeProperty

        public static bool GetBringIntoViewOnFocusChange(DependencyObject element)
        {
            return (bool)element.GetValue(BringIntoViewOnFocusChangeProperty);
        }

        public static void SetBringIntoViewOnFocusChange(DependencyObject element, bool value)
        {
            element.SetValue(BringIntoViewOnFocusChangeProperty, value);
        }

        public bool BringIntoViewOnFocusChange
        {
            get { return (bool)GetValue(BringIntoViewOnFocusChangeProperty); }
            set { SetValue(BringIntoViewOnFocusChangeProperty, value); }
        }

        /// <summary>
        /// When false, the class handler for RequestBringIntoView ignores requests, so a descendant
        /// gaining focus does not scroll this view.
        /// </summary>
        public static readonly DependencyProperty BringIntoViewOnFocusChangeProperty =
            DependencyProperty.RegisterAttached("BringIntoViewOnFocusChange", typeof(bool), typeof(ScrollView),
                new UIPropertyMetadata(true));

        #endregion BringIntoViewOnFocusChangeProperty

        /// <summary>
        /// Only the sign of the delta matters, not its size. A negative delta zooms by 0.8 around
        /// the pointer or scrolls right or down; a positive delta zooms by 1.25 or scrolls left or
        /// up. The two factors are reciprocals (0.8 × 1.25 = 1).
        /// </summary>
        public void HandleMouseWheel(MouseWheelEventArgs e)
        {
            if (ScrollInfo != null)
            {
                if (e.Delta < 0)
                {
                    if (ZoomMode == ZoomMode.Enabled)
                    {
                        ScrollInfo.MouseWheelZoom(0.8, e.GetPosition(this));
                    }
                    else if (IsScrollHorizontally())
                    {
                        ScrollInfo.MouseWheelRight();
                    }
                    else
                    {
                        ScrollInfo.MouseWheelDown();
                    }
                }
                else
                {
                    if (ZoomMode == ZoomMode.Enabled)
                    {
                        ScrollInfo.MouseWheelZoom(1.25, e.GetPosition(this));
                    }
                    else if (IsScrollHorizontally())
                    {
                        ScrollInfo.MouseWheelLeft();
                    }
                    else
                    {
                        ScrollInfo.MouseWheelUp();
                    }
                }

                // The event is marked handled only when a ScrollInfo existed to receive the wheel
                // action; otherwise it continues to route.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moving to a monitor with another DPI recomputes the presenter's compensating transform.
        /// </summary>
        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);
            UpdateScrollPresenterLayoutTransform();
        }

        #region Adorners

        /// <summary>
        /// Adorners attached to Content in the presenter's adorner layer; the cast gives null for
        /// content that is not a UIElement. Reading this before the template is applied throws,
        /// through AdornerLayer.
        /// </summary>
        public Adorner[] Adorners
        {
            get { return AdornerLayer?.GetAdorners(Content as UIElement); }
        }

        private AdornerLayer _adornerLayer;

        /// <summary>
        /// Looked up lazily from the presenter and then cached. It throws InvalidOperationException
        /// until OnApplyTemplate has found PART_ScrollContentPresenter.
        /// </summary>
        public AdornerLayer AdornerLayer
        {
            get
            {
                if (_adornerLayer == null)
                {
                    if (_scrollPresenter == null)
                    {
                        throw new InvalidOperationException("SubTree not generated yet.");
                    }

                    _adornerLayer = AdornerLayer.GetAdornerLayer(_scrollPresenter);
                }

                return _adornerLayer;
            }
        }

        #endregion Adorners

        #region Command Actions

        /// <summary>
        /// Line and page actions only enqueue, so nothing moves until the next layout pass runs the
        /// command against ScrollInfo. They are never merged in the queue, so three quick LineDown
        /// calls give three line steps.
        /// </summary>
        public void LineUp()
        {
            EnqueueCommand(ScrollCommandKind.LineUp, 0, null);
        }

        public void LineDown()
        {
            EnqueueCommand(ScrollCommandKind.LineDown, 0, null);
        }

        public void LineLeft()
        {
            EnqueueCommand(ScrollCommandKind.LineLeft, 0, null);
        }

        public void LineRight()
        {
            EnqueueCommand(ScrollCommandKind.LineRight, 0, null);
        }

        public void PageUp()
        {
            EnqueueCommand(ScrollCommandKind.PageUp, 0, null);
        }

        public void PageDown()
        {
            EnqueueCommand(ScrollCommandKind.PageDown, 0, null);
        }

        public void PageLeft()
        {
            EnqueueCommand(ScrollCommandKind.PageLeft, 0, null);
        }

        public void PageRight()
        {
            EnqueueCommand(ScrollCommandKind.PageRight, 0, null);
        }

        /// <summary>
        /// An infinite target is queued instead of an offset computed now. The result then depends
        /// on ScrollInfo's state when the command runs, not on the extent at the time of the call.
        /// </summary>
        public void ScrollToLeftEnd()
        {
            EnqueueCommand(ScrollCommandKind.SetHorizontalOffset, double.NegativeInfinity, null);
        }

        public void ScrollToRightEnd()
        {
            EnqueueCommand(ScrollCommandKind.SetHorizontalOffset, double.PositiveInfinity, null);
        }

        /// <summary>
        /// Enqueues two separate commands, horizontal then vertical. Each may merge with a queued
        /// command of the same kind at the queue tail.
        /// </summary>
        public void ScrollToHome()
        {
            EnqueueCommand(ScrollCommandKind.SetHorizontalOffset, double.NegativeInfinity, null);
            EnqueueCommand(ScrollCommandKind.SetVerticalOffset, double.NegativeInfinity, null);
        }

        /// <summary>
        /// Moves to the left edge and the bottom: the horizontal target is negative infinity and
        /// the vertical target positive infinity.
        /// </summary>
        public void ScrollToEnd()
        {
            EnqueueCommand(ScrollCommandKind.SetHorizontalOffset, double.NegativeInfinity, null);
            EnqueueCommand(ScrollCommandKind.SetVerticalOffset, double.PositiveInfinity, null);
        }

        public void ScrollToTop()
        {
            EnqueueCommand(ScrollCommandKind.SetVerticalOffset, double.NegativeInfinity, null);
        }

        public void ScrollToBottom()
        {
            EnqueueCommand(ScrollCommandKind.SetVerticalOffset, double.PositiveInfinity, null);
        }

        /// <summary>
        /// With CanScrollOutsideBounds the raw value is queued; otherwise it passes
        /// ScrollPresenter.ValidateOffset first. Consecutive calls merge into one queued command,
        /// so only the latest offset of such a run is executed.
        /// </summary>
        public void ScrollToHorizontalOffset(double offset)
        {
            // Get the scroll offset value validated and normalized, if necessary
            double validatedParameter = CanScrollOutsideBounds ? offset : ScrollPresenter.ValidateOffset(offset, "offset");
            EnqueueCommand(ScrollCommandKind.SetHorizontalOffset, validatedParameter, null);
        }

        public void ScrollToVerticalOffset(double offset)
        {
            // Get the scroll offset value validated and normalized, if necessary
            double validatedParameter = CanScrollOutsideBounds ? offset : ScrollPresenter.ValidateOffset(offset, "offset");
            EnqueueCommand(ScrollCommandKind.SetVerticalOffset, validatedParameter, null);
        }

        /// <summary>
        /// Skipped when ScrollInfo is null or already in the Fit state, as CanZoomToFit reports.
        /// </summary>
        public void ZoomToFit()
        {
            if (CanZoomToFit())
            {
                EnqueueCommand(ScrollCommandKind.ZoomToFit, null, null);
            }
        }

        /// <summary>
        /// Computes the target now from the current viewport size, then goes through ChangeView
        /// only when the result differs from the current view. A NaN position or a negative size is
        /// ignored. For example, rectangle (100, 100, 400, 200) in an 800×600 viewport gives zoom 2
        /// and offsets (200, 100).
        /// </summary>
        public void ZoomToFitRectangle(Rect rectangle)
        {
            if (IsRectangleNormalizedAndNonempty(rectangle))
            {
                Vector viewportOffset;
                double zoomFactor;
                ComputeViewportOffsetAndZoomFactor(rectangle, out viewportOffset, out zoomFactor);
                if (!DoubleUtil.AreClose(HorizontalOffset, viewportOffset.X) ||
                    !DoubleUtil.AreClose(VerticalOffset, viewportOffset.Y) ||
                    !DoubleUtil.AreClose(ZoomFactor, zoomFactor))
                {
                    ChangeView(viewportOffset.X, viewportOffset.Y, zoomFactor);
                }
            }
        }

        public void ZoomToFill()
        {
            if (CanZoomToFill())
            {
                EnqueueCommand(ScrollCommandKind.ZoomToFill, null, null);
            }
        }

        /// <summary>
        /// Zooms around the viewport center, given in viewport-relative coordinates. With snap
        /// points the next larger snap point is used, so 1.1 becomes 1.5. Without them the zoom is
        /// multiplied by 1.25 and capped at MaxZoomFactor, so 9 becomes 10 with the default
        /// maximum.
        /// </summary>
        public void ZoomIn()
        {
            if (CanZoomIn())
            {
                double zoomFactor;
                if (ZoomSnapPoints != null)
                {
                    zoomFactor = NextZoomSnapPoint(ZoomFactor);
                }
                else
                {
                    zoomFactor = Math.Min(MaxZoomFactor, ZoomFactor * 1.25);
                }

                var fixedPoint = new Point(ViewportWidth * 0.5, ViewportHeight * 0.5);
                EnqueueCommand(ScrollCommandKind.ZoomAroundFixedPoint, new ZoomAroundPointRequest(zoomFactor, ZoomValueAction.SetValue, fixedPoint, CoordinateSpace.RelativeToViewport), null);
            }
        }

        /// <summary>
        /// Mirror of ZoomIn. It uses the previous smaller snap point (1.1 becomes 1.0), or divides
        /// by 1.25 with a floor at MinZoomFactor (0.11 becomes 0.1 with the default minimum).
        /// </summary>
        public void ZoomOut()
        {
            if (CanZoomOut())
            {
                double zoomFactor;
                if (ZoomSnapPoints != null)
                {
                    zoomFactor = PreviousZoomSnapPoint(ZoomFactor);
                }
                else
                {
                    zoomFactor = Math.Max(ZoomFactor / 1.25, MinZoomFactor);
                }

                var fixedPoint = new Point(ViewportWidth * 0.5, ViewportHeight * 0.5);
                EnqueueCommand(ScrollCommandKind.ZoomAroundFixedPoint, new ZoomAroundPointRequest(zoomFactor, ZoomValueAction.SetValue, fixedPoint, CoordinateSpace.RelativeToViewport), null);
            }
        }

        /// <summary>
        /// Returns to a zoom of exactly 1 through ZoomToFactor, which keeps the viewport center in
        /// place.
        /// </summary>
        public void ActualSize()
        {
            if (CanActualSize())
            {
                ZoomToFactor(1);
            }
        }

        /// <summary>
        /// Computes the offsets that center the zoomed extent and changes the view only if they
        /// differ from the current offsets. The zoom is passed as null and so stays as it is.
        /// </summary>
        public void CenterView()
        {
            Point viewportOffset = ComputeCenteredViewportOffset();
            if (!DoubleUtil.AreClose(HorizontalOffset, viewportOffset.X) ||
                !DoubleUtil.AreClose(VerticalOffset, viewportOffset.Y))
            {
                ChangeView(viewportOffset.X, viewportOffset.Y, null);
            }
        }

        /// <summary>
        /// Keeps the content point under the viewport center fixed while the zoom changes; the new
        /// offset works out to center × newZoom − viewport / 2. Example: zoom 1, offset 100, width
        /// 800 gives a content center of 500. For zoom 2 the content point is 250, the difference
        /// 250 scaled by 2 is 500, and the new offset is 100 + 500 = 600. When the extent is
        /// narrower than the viewport, the extent's middle is used as the center.
        /// </summary>
        public void ZoomToFactor(double zoomFactor)
        {
            // normalize
            double zoomFactor_ = ScrollPresenter.ValidateZoomFactor(zoomFactor, "zoomFactor");

            // Content-space center from ComputeViewportCenter(true): offset plus half the
            // viewport, divided by the current zoom.
            Point viewportFixedPoint = ComputeViewportCenter(true);
            //
            // Content fixed point degerini yeni zoom factor'u kullanarak yeniden hesapla.
            //
            Point contentFixedPoint = new Point(
                viewportFixedPoint.X * ZoomFactor / zoomFactor_,
                viewportFixedPoint.Y * ZoomFactor / zoomFactor_);
            //
            // Viewport Fixed Point ile Content Fixed Point arasindaki mesafeyi hesapla.
            //
            Vector viewportFixedPointToContentFixedPoint = viewportFixedPoint - contentFixedPoint;
            //
            // Mesafeyi olceklendir.
            //
            viewportFixedPointToContentFixedPoint = viewportFixedPointToContentFixedPoint * zoomFactor_;

            // Queued as a ChangeView command, so it merges with an immediately preceding
            // ChangeView and only the last one runs.
            EnqueueCommand(ScrollCommandKind.ChangeView,
                new ChangeViewRequest(HorizontalOffset + viewportFixedPointToContentFixedPoint.X,
                                      VerticalOffset + viewportFixedPointToContentFixedPoint.Y, zoomFactor_), null);
        }

        /// <summary>
        /// Passes the request through unchanged. These commands are never merged, so every queued
        /// zoom step runs.
        /// </summary>
        public void ZoomAroundFixedPoint(double zoomValue, ZoomValueAction action, Point fixedPoint, CoordinateSpace coordinateSpace)
        {
            EnqueueCommand(ScrollCommandKind.ZoomAroundFixedPoint, new ZoomAroundPointRequest(zoomValue, action, fixedPoint, coordinateSpace), null);
        }

        /// <summary>
        /// Takes a snapshot of the other view's zoom state, offsets and zoom at call time; later
        /// changes to that view are not followed.
        /// </summary>
        public void SyncView(ScrollView otherScrollView)
        {
            EnqueueCommand(ScrollCommandKind.SyncView, new SyncViewRequest(otherScrollView.ZoomState, otherScrollView.HorizontalOffset, otherScrollView.VerticalOffset, otherScrollView.ZoomFactor), null);
        }

        /// <summary>
        /// A null argument keeps the current value as read at call time, not when the command runs.
        /// Offsets pass ScrollPresenter.ValidateOffset unless CanScrollOutsideBounds is set, and
        /// the zoom always passes ValidateZoomFactor, so these checks run before anything is
        /// queued.
        /// </summary>
        public void ChangeView(double? horizontalOffset, double? verticalOffset, double? zoomFactor)
        {
            double normalizedHorizontalOffset = horizontalOffset != null ?
                (CanScrollOutsideBounds ? horizontalOffset.Value : ScrollPresenter.ValidateOffset(horizontalOffset.Value, "horizontalOffset"))
                : HorizontalOffset;
            double normalizedVerticalOffset = verticalOffset != null ?
                (CanScrollOutsideBounds ? verticalOffset.Value : ScrollPresenter.ValidateOffset(verticalOffset.Value, "verticalOffset"))
                : VerticalOffset;
            double normalizedZoomFactor = zoomFactor != null ? ScrollPresenter.ValidateZoomFactor(zoomFactor.Value, "zoomFactor") : ZoomFactor;
            EnqueueCommand(ScrollCommandKind.ChangeView, new ChangeViewRequest(normalizedHorizontalOffset, normalizedVerticalOffset, normalizedZoomFactor), null);
        }

        /// <summary>
        /// Deferred scrolling path. It writes only the HorizontalOffset dependency property that
        /// the bar's Value binds to and leaves the cached field and ScrollInfo alone, so the
        /// content does not move. The property is written again only by a later sync pass that
        /// finds ScrollInfo's offset different from the field.
        /// </summary>
        private void SetHorizontalOffset(double offset)
        {
            double normalizedHorizontalOffset = CanScrollOutsideBounds ? offset : ScrollPresenter.ValidateOffset(offset, "offset");
            HorizontalOffset = normalizedHorizontalOffset;
        }

        private void SetVerticalOffset(double offset)
        {
            double normalizedVerticalOffset = CanScrollOutsideBounds ? offset : ScrollPresenter.ValidateOffset(offset, "offset");
            VerticalOffset = normalizedVerticalOffset;
        }

        #endregion Command Actions

        #region BringIntoView

        /// <summary>
        /// Wraps the visual and rectangle in a request. Consecutive bring-into-view commands merge,
        /// so only the latest target is acted on.
        /// </summary>
        internal void RaiseBringIntoView(Visual content, Rect rectangle)
        {
            BringIntoViewRequest request = new BringIntoViewRequest(content, rectangle);
            EnqueueCommand(ScrollCommandKind.BringIntoView, 0, request);
        }

        #endregion BringIntoView

        #region Utility

        /// <summary>
        /// Hooks the private InvalidateScrollInfo handler to LayoutUpdated once; the stored
        /// delegate prevents a second subscription. Invalidating arrange ensures a layout pass, and
        /// with it LayoutUpdated, follows.
        /// </summary>
        private void BeginInvalidateScrollInfo()
        {
            if (_layoutUpdatedHandler == null)
            {
                _layoutUpdatedHandler = InvalidateScrollInfo;
                LayoutUpdated += _layoutUpdatedHandler;
            }

            InvalidateArrange();
        }

        /// <summary>
        /// Unhooks the handler only once the queue is empty. While commands remain, the handler
        /// stays so the next layout pass continues processing.
        /// </summary>
        private void EndInvalidateScrollInfo()
        {
            if ((_layoutUpdatedHandler != null) && _queue.IsEmpty())
            {
                LayoutUpdated -= _layoutUpdatedHandler;
                _layoutUpdatedHandler = null;
            }
        }

        /// <summary>
        /// Entry point for reporting that ScrollInfo's values may have changed. It first requests a
        /// new measure when an Auto bar's visibility no longer matches extent against viewport. If
        /// any of the seven tracked values differ from the cached ones, it raises ViewChanging and
        /// schedules a sync pass on the next layout update.
        /// </summary>
        public void InvalidateScrollInfo()
        {
            if (ScrollInfo == null)
            {
                return;
            }

            // Invalidate the measure if the scroll bar visibility needs to change.
            if (!ControlSupport.LayoutState.MeasureInProgress(this) &&
                (!ControlSupport.LayoutState.ArrangeInProgress(this) || !InvalidatedMeasureFromArrange))
            {
                // width affect horz bar visible, height affect vert bar visible
                double extentWidth = ScrollInfo.ZoomedExtentWidth;
                // This block runs only outside measure, and during arrange only while
                // InvalidatedMeasureFromArrange is false. ArrangeOverride sets that flag when
                // arrange has left measure dirty, which keeps one arrange from requesting measure
                // again.
                double viewportWidth = ScrollInfo.ViewportWidth;
                // Example: extent width 1200, viewport 800, horizontal bar Auto and currently
                // Collapsed. Since 1200 > 800, measure is invalidated and MeasureOverride will
                // show the bar. The reverse case, a visible bar with an extent that now fits, also
                // triggers a measure.
                if (HorizontalScrollBarVisibility == ScrollBarVisibility.Auto &&
                    (((_computedHorizontalScrollBarVisibility == Visibility.Collapsed) && DoubleUtil.GreaterThan(extentWidth, viewportWidth)) ||
                     ((_computedHorizontalScrollBarVisibility == Visibility.Visible) && DoubleUtil.LessThanOrClose(extentWidth, viewportWidth))))
                {
                    InvalidateMeasure();
                }
                else
                {
                    // The vertical bar is checked only when the horizontal check did not already
                    // invalidate measure, because one measure recomputes both bars.
                    double extentHeight = ScrollInfo.ZoomedExtentHeight;
                    double viewportHeight = ScrollInfo.ViewportHeight;
                    if (VerticalScrollBarVisibility == ScrollBarVisibility.Auto)
                    {
                        if (((_computedVerticalScrollBarVisibility == Visibility.Collapsed) && DoubleUtil.GreaterThan(extentHeight, viewportHeight)) ||
                            ((_computedVerticalScrollBarVisibility == Visibility.Visible) && DoubleUtil.LessThanOrClose(extentHeight, viewportHeight)))
                        {
                            InvalidateMeasure();
                        }
                    }
                }
            }

            // Offsets, zoom, viewport size and zoomed extent are compared with DoubleUtil
            // tolerance. The scrollable bounds and rectangles are not compared here because they
            // are derived from these values.
            if (!DoubleUtil.AreClose(HorizontalOffset, ScrollInfo.HorizontalOffset) ||
                !DoubleUtil.AreClose(VerticalOffset, ScrollInfo.VerticalOffset) ||
                !DoubleUtil.AreClose(ZoomFactor, ScrollInfo.ZoomFactor) ||
                !DoubleUtil.AreClose(ViewportWidth, ScrollInfo.ViewportWidth) ||
                !DoubleUtil.AreClose(ViewportHeight, ScrollInfo.ViewportHeight) ||
                !DoubleUtil.AreClose(ZoomedExtentWidth, ScrollInfo.ZoomedExtentWidth) ||
                !DoubleUtil.AreClose(ZoomedExtentHeight, ScrollInfo.ZoomedExtentHeight))
            {
                // ViewChanging is raised before the cached values are updated, so its handlers
                // still see the old values through the properties.
                ViewChanging?.Invoke(this, EventArgs.Empty);

                BeginInvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Accepts any rectangle with a numeric position and a non-negative size, so zero-size
        /// rectangles pass. Rect.Empty fails because its width is negative infinity.
        /// </summary>
        private bool IsRectangleNormalizedAndNonempty(Rect r)
        {
            return !double.IsNaN(r.X) && !double.IsNaN(r.Y) && r.Width >= 0.0 && r.Height >= 0.0;
        }

        /// <summary>
        /// Returns the first snap point strictly greater than the current zoom, or MaxZoomFactor
        /// when there is none. With the defaults, 1.0 gives 1.5, 1.1 gives 1.5, and 64 gives
        /// MaxZoomFactor.
        /// </summary>
        private double NextZoomSnapPoint(double curFactor)
        {
            for (int i = 0; i < ZoomSnapPoints.Length; i++)
            {
                double nextFactor = ZoomSnapPoints[i];
                if (nextFactor > curFactor)
                {
                    return nextFactor;
                }
            }

            return MaxZoomFactor;
        }

        /// <summary>
        /// Scans from the end for the first snap point strictly smaller than the current zoom, or
        /// returns MinZoomFactor. With the defaults, 1.0 gives 0.75 and 1/16 gives MinZoomFactor.
        /// </summary>
        private double PreviousZoomSnapPoint(double curFactor)
        {
            for (int i = ZoomSnapPoints.Length - 1; i >= 0; i--)
            {
                double previousFactor = ZoomSnapPoints[i];
                if (previousFactor < curFactor)
                {
                    return previousFactor;
                }
            }

            return MinZoomFactor;
        }

        private static readonly DependencyPropertyKey ViewportRectPropertyKey;
        public static readonly DependencyProperty ViewportRectProperty;
        private static readonly DependencyPropertyKey ViewportCenterPropertyKey;
        public static readonly DependencyProperty ViewportCenterProperty;
        private static readonly DependencyPropertyKey ContentViewportRectPropertyKey;
        public static readonly DependencyProperty ContentViewportRectProperty;
        private static readonly DependencyPropertyKey ContentViewportCenterPropertyKey;
        public static readonly DependencyProperty ContentViewportCenterProperty;

        /// <summary>
        /// Visible part of the zoomed extent in view coordinates, clamped to the extent; see
        /// ComputeViewportRect.
        /// </summary>
        public Rect ViewportRect
        {
            get { return (Rect)GetValue(ViewportRectProperty); }
            internal set { SetValue(ViewportRectPropertyKey, value); }
        }

        public Point ViewportCenter
        {
            get { return (Point)GetValue(ViewportCenterProperty); }
            internal set { SetValue(ViewportCenterPropertyKey, value); }
        }

        /// <summary>
        /// The same rectangle divided by the zoom factor, so it is in unzoomed content coordinates.
        /// </summary>
        public Rect ContentViewportRect
        {
            get { return (Rect)GetValue(ContentViewportRectProperty); }
            internal set { SetValue(ContentViewportRectPropertyKey, value); }
        }

        public Point ContentViewportCenter
        {
            get { return (Point)GetValue(ContentViewportCenterProperty); }
            internal set { SetValue(ContentViewportCenterPropertyKey, value); }
        }

        #endregion Utility

        #region Commands

        /// <summary>
        /// Created in the static constructor. RegisterCommands binds all seven to the same execute
        /// and can-execute handlers.
        /// </summary>
        public static RoutedCommand ZoomInCommand;
        public static RoutedCommand ZoomOutCommand;
        public static RoutedCommand ActualSizeCommand;
        public static RoutedCommand CenterViewCommand;
        public static RoutedCommand ZoomToFitCommand;
        public static RoutedCommand ZoomToFillCommand;
        public static RoutedCommand ZoomToFitRectangleCommand;

        #endregion Commands

        #region Event Handlers

        /// <summary>
        /// Takes over only requests whose target is a Visual that is a proper descendant: these are
        /// marked handled and queued. The queued command later calls BringIntoView on this view
        /// with a converted rectangle, so outer containers can respond. Requests targeting the view
        /// itself keep routing.
        /// </summary>
        private static void ScrollView_OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            ScrollView scrollView = sender as ScrollView;
            if (scrollView.BringIntoViewOnFocusChange == false)
                return;
            if (e.TargetObject is Visual targetVisual)
            {
                if (targetVisual != scrollView && targetVisual.IsDescendantOf(scrollView))
                {
                    e.Handled = true;
                    scrollView.RaiseBringIntoView(targetVisual, e.TargetRect);
                }
            }
        }

        /// <summary>
        /// Single execute handler for every registered command, mapping each one to the public
        /// method with the same purpose. Offset commands need a double parameter and do nothing
        /// without one.
        /// </summary>
        private static void ScrollView_OnCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ScrollView scrollView = sender as ScrollView;

            if (e.Command == System.Windows.Controls.Primitives.ScrollBar.DeferScrollToHorizontalOffsetCommand)
            {
                if (e.Parameter is double offset)
                {
                    scrollView.SetHorizontalOffset(offset);
                }
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.DeferScrollToVerticalOffsetCommand)
            {
                if (e.Parameter is double offset)
                {
                    scrollView.SetVerticalOffset(offset);
                }
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.LineLeftCommand)
            {
                scrollView.LineLeft();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.LineRightCommand)
            {
                scrollView.LineRight();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.PageLeftCommand)
            {
                scrollView.PageLeft();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.PageRightCommand)
            {
                scrollView.PageRight();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.LineUpCommand)
            {
                scrollView.LineUp();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.LineDownCommand)
            {
                scrollView.LineDown();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.PageUpCommand || e.Command == ComponentCommands.ScrollPageUp)
            {
                scrollView.PageUp();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.PageDownCommand || e.Command == ComponentCommands.ScrollPageDown)
            {
                scrollView.PageDown();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.ScrollToEndCommand)
            {
                scrollView.ScrollToEnd();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.ScrollToHomeCommand)
            {
                scrollView.ScrollToHome();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.ScrollToLeftEndCommand)
            {
                scrollView.ScrollToLeftEnd();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.ScrollToRightEndCommand)
            {
                scrollView.ScrollToRightEnd();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.ScrollToTopCommand)
            {
                scrollView.ScrollToTop();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.ScrollToBottomCommand)
            {
                scrollView.ScrollToBottom();
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.ScrollToHorizontalOffsetCommand)
            {
                if (e.Parameter is double offset)
                {
                    scrollView.ScrollToHorizontalOffset(offset);
                }
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.ScrollToVerticalOffsetCommand)
            {
                if (e.Parameter is double offset)
                {
                    scrollView.ScrollToVerticalOffset(offset);
                }
            }
            else if (e.Command == ZoomInCommand)
            {
                scrollView.ZoomIn();
            }
            else if (e.Command == ZoomOutCommand)
            {
                scrollView.ZoomOut();
            }
            else if (e.Command == ActualSizeCommand)
            {
                scrollView.ActualSize();
            }
            else if (e.Command == CenterViewCommand)
            {
                scrollView.CenterView();
            }
            else if (e.Command == ZoomToFitCommand)
            {
                scrollView.ZoomToFit();
            }
            else if (e.Command == ZoomToFillCommand)
            {
                scrollView.ZoomToFill();
            }
            else if (e.Command == ZoomToFitRectangleCommand)
            {
                // A Rect parameter is used directly. Any other non-null parameter, such as a
                // string, is converted with RectConverter first.
                if (e.Parameter is Rect rectangle)
                {
                    scrollView.ZoomToFitRectangle(rectangle);
                }
                else if (e.Parameter != null)
                {
                    scrollView.ZoomToFitRectangle((Rect)new RectConverter().ConvertFrom(e.Parameter));
                }
            }

            // Any executed command sets CompleteScrollManipulation. OnManipulationDelta then
            // completes an inertial touch manipulation at its next delta.
            if (scrollView != null)
            {
                scrollView.CompleteScrollManipulation = true;
            }
        }

        /// <summary>
        /// Defaults to executable. Commands not listed below keep CanExecute true and are left
        /// unhandled, so their routing continues.
        /// </summary>
        private static void ScrollView_OnPreviewCanScrollCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

            ScrollView scrollView = sender as ScrollView;

            // The ComponentCommands page commands are left to a templated parent that handles
            // scrolling itself. They are reported not executable here but with ContinueRouting
            // set, so they reach that parent.
            if (e.Command == ComponentCommands.ScrollPageUp || e.Command == ComponentCommands.ScrollPageDown)
            {
                System.Windows.Controls.Control containerControl = scrollView?.TemplatedParent as System.Windows.Controls.Control;
                if ((containerControl != null) && ControlSupport.LayoutState.HandlesScrolling(containerControl))
                {
                    e.CanExecute = false;
                    e.ContinueRouting = true;
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Command == System.Windows.Controls.Primitives.ScrollBar.DeferScrollToHorizontalOffsetCommand ||
                     e.Command == System.Windows.Controls.Primitives.ScrollBar.DeferScrollToVerticalOffsetCommand)
            {
                if (scrollView != null && !scrollView.IsDeferredScrollingEnabled)
                {
                    e.CanExecute = false;
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Command == ZoomInCommand)
            {
                if (scrollView != null)
                {
                    e.CanExecute = scrollView.CanZoomIn();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Command == ZoomOutCommand)
            {
                if (scrollView != null)
                {
                    e.CanExecute = scrollView.CanZoomOut();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Command == ActualSizeCommand)
            {
                if (scrollView != null)
                {
                    e.CanExecute = scrollView.CanActualSize();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Command == CenterViewCommand)
            {
                if (scrollView != null)
                {
                    e.CanExecute = scrollView.CanCenterView();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Command == ZoomToFitCommand)
            {
                if (scrollView != null)
                {
                    e.CanExecute = scrollView.CanZoomToFit();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Command == ZoomToFillCommand)
            {
                if (scrollView != null)
                {
                    e.CanExecute = scrollView.CanZoomToFill();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Command == ZoomToFitRectangleCommand)
            {
                if (scrollView != null)
                {
                    // A null parameter disables the command. A parameter that is not a Rect is
                    // converted before its fit is tested.
                    if (e.Parameter == null)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        RectConverter converter = new RectConverter();
                        object rectValue = e.Parameter is Rect ? e.Parameter : converter.ConvertFrom(e.Parameter);
                        if (rectValue == null)
                        {
                            e.CanExecute = false;
                        }
                        else
                        {
                            e.CanExecute = scrollView.CanZoomToFitRectangle((Rect)rectValue);
                        }
                    }

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Tolerant comparison: a zoom within DoubleUtil's tolerance of the maximum counts as
        /// already at the maximum, which disables ZoomInCommand.
        /// </summary>
        public bool CanZoomIn()
        {
            return DoubleUtil.LessThan(ZoomFactor, MaxZoomFactor);
        }

        public bool CanZoomOut()
        {
            return DoubleUtil.GreaterThan(ZoomFactor, MinZoomFactor);
        }

        public bool CanActualSize()
        {
            return !DoubleUtil.AreClose(ZoomFactor, 1.0);
        }

        /// <summary>
        /// Uses the same centered offsets that CenterView would apply, so the command is disabled
        /// once the view is centered.
        /// </summary>
        public bool CanCenterView()
        {
            Point viewportOffset = ComputeCenteredViewportOffset();
            return !DoubleUtil.AreClose(HorizontalOffset, viewportOffset.X) ||
                   !DoubleUtil.AreClose(VerticalOffset, viewportOffset.Y);
        }

        /// <summary>
        /// Fit and fill both need ScrollInfo, because the current state is read from it rather than
        /// from the ZoomState property.
        /// </summary>
        public bool CanZoomToFit()
        {
            var scrollInfo = ScrollInfo;
            return scrollInfo != null && scrollInfo.ZoomState != ZoomState.Fit;
        }

        public bool CanZoomToFill()
        {
            var scrollInfo = ScrollInfo;
            return scrollInfo != null && scrollInfo.ZoomState != ZoomState.Fill;
        }

        /// <summary>
        /// Also false when the rectangle would produce the current offsets and zoom, so the command
        /// is disabled once the view already matches.
        /// </summary>
        public bool CanZoomToFitRectangle(Rect rectangle)
        {
            if (!IsRectangleNormalizedAndNonempty(rectangle))
            {
                return false;
            }

            Vector viewportOffset;
            double zoomFactor;
            ComputeViewportOffsetAndZoomFactor(rectangle, out viewportOffset, out zoomFactor);
            return !DoubleUtil.AreClose(HorizontalOffset, viewportOffset.X) ||
                   !DoubleUtil.AreClose(VerticalOffset, viewportOffset.Y) ||
                   !DoubleUtil.AreClose(ZoomFactor, zoomFactor);
        }

        /// <summary>
        /// Every command goes to the same pair of handlers, which tell commands apart by identity.
        /// Adding a command means registering it here and adding branches to both handlers.
        /// </summary>
        private static void RegisterCommands()
        {
            ExecutedRoutedEventHandler executedHandler = ScrollView_OnCommand;
            CanExecuteRoutedEventHandler canExecuteHandler = ScrollView_OnPreviewCanScrollCommand;
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.LineLeftCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.LineRightCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.PageLeftCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.PageRightCommand, executedHandler, canExecuteHandler);

            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.LineUpCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.LineDownCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.PageUpCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.PageDownCommand, executedHandler, canExecuteHandler);

            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.ScrollToLeftEndCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.ScrollToRightEndCommand, executedHandler, canExecuteHandler);

            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.ScrollToEndCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.ScrollToHomeCommand, executedHandler, canExecuteHandler);

            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.ScrollToTopCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.ScrollToBottomCommand, executedHandler, canExecuteHandler);

            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.ScrollToHorizontalOffsetCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.ScrollToVerticalOffsetCommand, executedHandler, canExecuteHandler);

            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.DeferScrollToHorizontalOffsetCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), System.Windows.Controls.Primitives.ScrollBar.DeferScrollToVerticalOffsetCommand, executedHandler, canExecuteHandler);

            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), ComponentCommands.ScrollPageUp, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), ComponentCommands.ScrollPageDown, executedHandler, canExecuteHandler);

            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), ZoomInCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), ZoomOutCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), CenterViewCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), ZoomToFitCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), ZoomToFillCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), ActualSizeCommand, executedHandler, canExecuteHandler);
            CommandHelpers.RegisterCommandHandler(typeof(ScrollView), ZoomToFitRectangleCommand, executedHandler, canExecuteHandler);
        }

        /// <summary>
        /// Builds the default template in code as a 2×2 grid. The star cell holds the presenter,
        /// and the auto cells hold the vertical bar on the right, the horizontal bar at the bottom
        /// and a corner rectangle. The element names match the TemplatePart attributes that
        /// OnApplyTemplate looks up.
        /// </summary>
        private static ControlTemplate GenerateControlTemplate()
        {
            FrameworkElementFactory gridFactory = new FrameworkElementFactory(typeof(Grid), "Grid");
            FrameworkElementFactory columnDefinitionFactory_1 = new FrameworkElementFactory(typeof(ColumnDefinition), "ColumnDefinitionOne");
            FrameworkElementFactory columnDefinitionFactory_2 = new FrameworkElementFactory(typeof(ColumnDefinition), "ColumnDefinitionTwo");
            FrameworkElementFactory rowDefinitionFactory_1 = new FrameworkElementFactory(typeof(RowDefinition), "RowDefinitionOne");
            FrameworkElementFactory rowDefinitionFactory_2 = new FrameworkElementFactory(typeof(RowDefinition), "RowDefinitionTwo");
            FrameworkElementFactory verticalScrollBarFactory = new FrameworkElementFactory(typeof(ScrollBar), "PART_VerticalScrollBar");
            FrameworkElementFactory horizontalScrollBarFactory = new FrameworkElementFactory(typeof(ScrollBar), "PART_HorizontalScrollBar");
            FrameworkElementFactory presenterFactory = new FrameworkElementFactory(typeof(ScrollPresenter), "PART_ScrollContentPresenter");
            FrameworkElementFactory cornerFactory = new FrameworkElementFactory(typeof(Rectangle), "Corner");

            // One-way offset bindings: the bars display the view's offsets but never write them
            // back, so offsets change only through the view.
            Binding horizontalOffsetBinding = new Binding("HorizontalOffset");
            horizontalOffsetBinding.Mode = BindingMode.OneWay;
            horizontalOffsetBinding.RelativeSource = RelativeSource.TemplatedParent;

            Binding verticalOffsetBinding = new Binding("VerticalOffset");
            verticalOffsetBinding.Mode = BindingMode.OneWay;
            verticalOffsetBinding.RelativeSource = RelativeSource.TemplatedParent;

            gridFactory.SetValue(System.Windows.Controls.Panel.BackgroundProperty, new TemplateBindingExtension(System.Windows.Controls.Control.BackgroundProperty));
            gridFactory.AppendChild(columnDefinitionFactory_1);
            gridFactory.AppendChild(columnDefinitionFactory_2);
            gridFactory.AppendChild(rowDefinitionFactory_1);
            gridFactory.AppendChild(rowDefinitionFactory_2);
            gridFactory.AppendChild(cornerFactory);
            gridFactory.AppendChild(presenterFactory);
            gridFactory.AppendChild(verticalScrollBarFactory);
            gridFactory.AppendChild(horizontalScrollBarFactory);

            // Star for the content cell and Auto for the bar cells, so a collapsed bar takes no
            // space and the presenter grows into it.
            columnDefinitionFactory_1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            columnDefinitionFactory_2.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Auto));
            rowDefinitionFactory_1.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));
            rowDefinitionFactory_2.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Auto));

            presenterFactory.SetValue(System.Windows.Controls.Grid.ColumnProperty, 0);
            presenterFactory.SetValue(System.Windows.Controls.Grid.RowProperty, 0);
            // The presenter gets its margin from Padding, and it passes through the view's
            // Content, ContentTemplate and CanContentScroll.
            presenterFactory.SetValue(FrameworkElement.MarginProperty, new TemplateBindingExtension(System.Windows.Controls.Control.PaddingProperty));
            presenterFactory.SetValue(System.Windows.Controls.ContentControl.ContentProperty, new TemplateBindingExtension(System.Windows.Controls.ContentControl.ContentProperty));
            presenterFactory.SetValue(System.Windows.Controls.ContentControl.ContentTemplateProperty, new TemplateBindingExtension(System.Windows.Controls.ContentControl.ContentTemplateProperty));
            presenterFactory.SetValue(CanContentScrollProperty, new TemplateBindingExtension(CanContentScrollProperty));

            horizontalScrollBarFactory.SetValue(System.Windows.Controls.Primitives.ScrollBar.OrientationProperty, Orientation.Horizontal);
            horizontalScrollBarFactory.SetValue(System.Windows.Controls.Grid.ColumnProperty, 0);
            horizontalScrollBarFactory.SetValue(System.Windows.Controls.Grid.RowProperty, 1);
            horizontalScrollBarFactory.SetValue(System.Windows.Controls.Primitives.RangeBase.MinimumProperty, 0.0);
            // The bar's range runs from 0 to ScrollableRight, and its ViewportSize is the viewport
            // width. Its Visibility comes from the computed value set by MeasureOverride, not from
            // HorizontalScrollBarVisibility directly.
            horizontalScrollBarFactory.SetValue(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, new TemplateBindingExtension(ScrollableRightProperty));
            horizontalScrollBarFactory.SetValue(System.Windows.Controls.Primitives.ScrollBar.ViewportSizeProperty, new TemplateBindingExtension(ViewportWidthProperty));
            horizontalScrollBarFactory.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, horizontalOffsetBinding);
            horizontalScrollBarFactory.SetValue(UIElement.VisibilityProperty, new TemplateBindingExtension(ComputedHorizontalScrollBarVisibilityProperty));
            horizontalScrollBarFactory.SetValue(FrameworkElement.CursorProperty, System.Windows.Input.Cursors.Arrow);
            horizontalScrollBarFactory.SetValue(AutomationProperties.AutomationIdProperty, "HorizontalScrollBar");

            verticalScrollBarFactory.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
            verticalScrollBarFactory.SetValue(System.Windows.Controls.Grid.RowProperty, 0);
            verticalScrollBarFactory.SetValue(System.Windows.Controls.Primitives.RangeBase.MinimumProperty, 0.0);
            verticalScrollBarFactory.SetValue(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, new TemplateBindingExtension(ScrollableDownProperty));
            verticalScrollBarFactory.SetValue(System.Windows.Controls.Primitives.ScrollBar.ViewportSizeProperty, new TemplateBindingExtension(ViewportHeightProperty));
            verticalScrollBarFactory.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, verticalOffsetBinding);
            verticalScrollBarFactory.SetValue(UIElement.VisibilityProperty, new TemplateBindingExtension(ComputedVerticalScrollBarVisibilityProperty));
            verticalScrollBarFactory.SetValue(FrameworkElement.CursorProperty, System.Windows.Input.Cursors.Arrow);
            verticalScrollBarFactory.SetValue(AutomationProperties.AutomationIdProperty, "VerticalScrollBar");

            cornerFactory.SetValue(System.Windows.Controls.Grid.ColumnProperty, 1);
            cornerFactory.SetValue(System.Windows.Controls.Grid.RowProperty, 1);
            // The corner fill is a resource reference, so it follows changes to the system control
            // brush.
            cornerFactory.SetResourceReference(Shape.FillProperty, SystemColors.ControlBrushKey);

            var template = new ControlTemplate(typeof(ScrollView));
            template.VisualTree = gridFactory;
            // Sealed before it is used as default metadata; a sealed template cannot be changed
            // afterwards.
            template.Seal();

            return template;
        }

        #endregion Event Handlers

        #region Nested type: CommandQueue

        /// <summary>
        /// Fixed ring of 32 slots in which both positions name the last slot touched. Enqueue
        /// advances the write position and stores there, Dequeue advances the read position and
        /// reads there, and equal positions mean empty, so at most 31 commands are held. This is a
        /// struct stored in a mutable field, so _queue must not be made readonly or copied, or
        /// calls would change a copy.
        /// </summary>
        private struct CommandQueue
        {
            private int _lastWritePosition;
            private int _lastReadPosition;
            private Command[] _array;

            internal void Enqueue(Command command)
            {
                // An empty queue starts over with a fresh array at position 0. Dequeue drops the
                // array when the queue empties, so this branch also allocates the first array.
                if (_lastWritePosition == _lastReadPosition)
                {
                    _array = new Command[32];
                    _lastWritePosition = 0;
                    _lastReadPosition = 0;
                }

                // Example from empty: the first command goes into slot 1 and the write position
                // becomes 1, while the read position stays 0.
                if (!Merge(command))
                {
                    _lastWritePosition = (_lastWritePosition + 1) % 32;
                    // The ring is full when the write position catches up with the read position,
                    // so the read position also moves on and the oldest command is discarded.
                    // After 31 commands, write is 31 and read is 0. The 32nd command moves write
                    // to 0, read moves to 1, and the command in slot 1 is lost.
                    if (_lastWritePosition == _lastReadPosition)
                    {
                        _lastReadPosition = (_lastReadPosition + 1) % 32;
                    }

                    _array[_lastWritePosition] = command;
                }
            }

            /// <summary>
            /// Merges only with the most recent queued command, and only for absolute offsets, fit,
            /// fill, change view and bring into view. The new argument and target replace the old
            /// ones in place, so the command keeps its queue position but carries the newest value.
            /// Line, page, zoom around point, sync and zoom-to-factor commands never merge.
            /// </summary>
            private bool Merge(Command command)
            {
                if (_lastWritePosition != _lastReadPosition)
                {
                    //
                    // Tail: coalesce consecutive commands of the same kind
                    //
                    if (((command.Kind == ScrollCommandKind.SetHorizontalOffset) && (_array[_lastWritePosition].Kind == ScrollCommandKind.SetHorizontalOffset)) ||
                        ((command.Kind == ScrollCommandKind.SetVerticalOffset) && (_array[_lastWritePosition].Kind == ScrollCommandKind.SetVerticalOffset)) ||
                        ((command.Kind == ScrollCommandKind.ZoomToFit) && (_array[_lastWritePosition].Kind == ScrollCommandKind.ZoomToFit)) ||
                        ((command.Kind == ScrollCommandKind.ZoomToFill) && (_array[_lastWritePosition].Kind == ScrollCommandKind.ZoomToFill)) ||
                        ((command.Kind == ScrollCommandKind.ChangeView) && (_array[_lastWritePosition].Kind == ScrollCommandKind.ChangeView)) ||
                        (command.Kind == ScrollCommandKind.BringIntoView && _array[_lastWritePosition].Kind == ScrollCommandKind.BringIntoView))
                    {
                        _array[_lastWritePosition].Argument = command.Argument;
                        _array[_lastWritePosition].Target = command.Target;
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// An empty queue returns a NoOp command, which ProcessCommand treats as nothing left
            /// to do. The slot's Target is cleared after the copy so the queue keeps no reference
            /// to the visual, and the array is released once the last command is read.
            /// </summary>
            internal Command Dequeue()
            {
                if (_lastWritePosition == _lastReadPosition)
                {
                    return new Command(ScrollCommandKind.NoOp, 0, null);
                }
                else
                {
                    _lastReadPosition = (_lastReadPosition + 1) % 32;
                    Command command = _array[_lastReadPosition];
                    _array[_lastReadPosition].Target = null;
                    if (_lastWritePosition == _lastReadPosition)
                    {
                        _array = null;
                    }

                    return command;
                }
            }

            internal bool IsEmpty()
            {
                return _lastWritePosition == _lastReadPosition;
            }
        }

        #endregion Nested type: CommandQueue

        #region Nested type: BringIntoViewRequest

        /// <summary>
        /// Target visual and rectangle of a bring-into-view request. An empty rectangle means the
        /// whole element when the command runs.
        /// </summary>
        private class BringIntoViewRequest
        {
            internal Visual Target;
            internal Rect TargetRect;
            internal BringIntoViewRequest(Visual content, Rect rectangle)
            {
                Target = content;
                TargetRect = rectangle;
            }
        }

        #endregion

        #region Nested type: ChangeViewRequest

        /// <summary>
        /// Target offsets and zoom, already normalized by ChangeView or computed by ZoomToFactor,
        /// that ProcessCommand passes to ScrollInfo.ChangeView.
        /// </summary>
        private class ChangeViewRequest
        {
            private readonly double _horizontalOffset;
            private readonly double _verticalOffset;
            private readonly double _zoomFactor;

            internal ChangeViewRequest(double horizontalOffset, double verticalOffset, double zoomFactor)
            {
                _horizontalOffset = horizontalOffset;
                _verticalOffset = verticalOffset;
                _zoomFactor = zoomFactor;
            }

            internal double GetHorizontalOffset() { return _horizontalOffset; }
            internal double GetVerticalOffset() { return _verticalOffset; }
            internal double GetZoomFactor() { return _zoomFactor; }
        }

        #endregion

        #region Nested type: SyncViewRequest

        /// <summary>
        /// Snapshot of another view's state taken when SyncView was called.
        /// </summary>
        private class SyncViewRequest
        {
            private readonly ZoomState _zoomState;
            private readonly double _horizontalOffset;
            private readonly double _verticalOffset;
            private readonly double _zoomFactor;

            internal SyncViewRequest(ZoomState zoomState, double horizontalOffset, double verticalOffset, double zoomFactor)
            {
                _zoomState = zoomState;
                _horizontalOffset = horizontalOffset;
                _verticalOffset = verticalOffset;
                _zoomFactor = zoomFactor;
            }

            internal ZoomState ZoomState
            {
                get { return _zoomState; }
            }

            internal double GetHorizontalOffset() { return _horizontalOffset; }
            internal double GetVerticalOffset() { return _verticalOffset; }
            internal double GetZoomFactor() { return _zoomFactor; }
        }

        #endregion

        #region Nested type: ZoomAroundPointRequest

        /// <summary>
        /// Zoom value, how to apply it, and the fixed point with its coordinate space, passed
        /// unchanged to ScrollInfo.ZoomAroundFixedPoint.
        /// </summary>
        private class ZoomAroundPointRequest
        {
            internal double zoomValue;
            internal Point fixedPoint;
            internal ZoomValueAction action;
            internal CoordinateSpace coordinateSpace;
            internal ZoomAroundPointRequest(double zoomValue, ZoomValueAction action, Point fixedPoint, CoordinateSpace coordinateSpace)
            {
                this.zoomValue = zoomValue;
                this.fixedPoint = fixedPoint;
                this.action = action;
                this.coordinateSpace = coordinateSpace;
            }
        }

        #endregion

        #region Nested type: PanningState

        /// <summary>
        /// Touch data for one gesture, created in OnManipulationStarting. It holds the start
        /// offsets, the ratio base that converts finger travel into offset, the overshoot
        /// accumulated at edges, and the tick when inertia first reported an edge.
        /// </summary>
        private class PanningState
        {
            private double _startHorizontalOffset;
            private double _startVerticalOffset;
            private double _horizontalRatioBase;
            private double _verticalRatioBase;
            /// <summary>
            /// Finger travel that did not scroll because an edge was reached. It is reported back
            /// as boundary feedback.
            /// </summary>
            private Vector _accumulatedTranslation;
            private bool _horizontalBoundaryReached;
            private bool _verticalBoundaryReached;
            /// <summary>
            /// 0 means inertia has not reported an edge yet; otherwise this is an
            /// Environment.TickCount value in milliseconds.
            /// </summary>
            private int _inertiaStartTime;

            public PanningMode PanningMode { get; set; }

            public double GetStartHorizontalOffset() { return _startHorizontalOffset; }
            public void SetStartHorizontalOffset(double value) { _startHorizontalOffset = value; }

            public double GetStartVerticalOffset() { return _startVerticalOffset; }
            public void SetStartVerticalOffset(double value) { _startVerticalOffset = value; }

            public double GetHorizontalRatioBase() { return _horizontalRatioBase; }
            public void SetHorizontalRatioBase(double value) { _horizontalRatioBase = value; }

            public double GetVerticalRatioBase() { return _verticalRatioBase; }
            public void SetVerticalRatioBase(double value) { _verticalRatioBase = value; }

            public bool IsPanning { get; set; }

            public Vector GetAccumulatedTranslation() { return _accumulatedTranslation; }
            public void SetAccumulatedTranslation(Vector value) { _accumulatedTranslation = value; }

            public bool IsHorizontalBoundaryReached() { return _horizontalBoundaryReached; }
            public void SetHorizontalBoundaryReached(bool value) { _horizontalBoundaryReached = value; }

            public bool IsVerticalBoundaryReached() { return _verticalBoundaryReached; }
            public void SetVerticalBoundaryReached(bool value) { _verticalBoundaryReached = value; }

            public int GetInertiaStartTime() { return _inertiaStartTime; }
            public void SetInertiaStartTime(int value) { _inertiaStartTime = value; }
        }

        #endregion

        #region Command Queuing

        /// <summary>
        /// Every scrolling and zooming action enters here. The command is queued or merged, and
        /// because the queue is then non-empty, a layout-driven processing pass is scheduled.
        /// </summary>
        private void EnqueueCommand(ScrollCommandKind kind, object argument, BringIntoViewRequest target)
        {
            _queue.Enqueue(new Command(kind, argument, target));
            ProcessQueuedCommandsIfNeeded();
        }

        /// <summary>
        /// Also called by the ScrollInfo setter, so commands queued before a scroll info existed
        /// are run once it is assigned.
        /// </summary>
        private void ProcessQueuedCommandsIfNeeded()
        {
            if (!_queue.IsEmpty())
            {
                BeginInvalidateScrollInfo();
            }
        }

        #endregion Command Queuing

        #region Command Handling

        /// <summary>
        /// Mutable struct field; see CommandQueue for why it must stay non-readonly.
        /// </summary>
        private CommandQueue _queue = new CommandQueue();
        /// <summary>
        /// Non-null exactly while the LayoutUpdated subscription exists; BeginInvalidateScrollInfo
        /// and EndInvalidateScrollInfo use it as the subscription marker.
        /// </summary>
        private EventHandler _layoutUpdatedHandler;

        /// <summary>
        /// Runs at most one queued command per call. It returns false without dequeuing when
        /// ScrollInfo is null, so commands wait for a scroll info. It also returns false for the
        /// NoOp that an empty queue yields. Any other command returns true.
        /// </summary>
        private bool ProcessCommand()
        {
            var scrollInfo = ScrollInfo;
            if (scrollInfo == null)
            {
                return false;
            }

            var command = _queue.Dequeue();
            switch (command.Kind)
            {
                case ScrollCommandKind.LineUp:
                    scrollInfo.LineUp();
                    break;

                case ScrollCommandKind.LineDown:
                    scrollInfo.LineDown();
                    break;

                case ScrollCommandKind.LineLeft:
                    scrollInfo.LineLeft();
                    break;

                case ScrollCommandKind.LineRight:
                    scrollInfo.LineRight();
                    break;

                case ScrollCommandKind.PageUp:
                    scrollInfo.PageUp();
                    break;

                case ScrollCommandKind.PageDown:
                    scrollInfo.PageDown();
                    break;

                case ScrollCommandKind.PageLeft:
                    scrollInfo.PageLeft();
                    break;

                case ScrollCommandKind.PageRight:
                    scrollInfo.PageRight();
                    break;

                case ScrollCommandKind.SetHorizontalOffset:
                    scrollInfo.SetHorizontalOffset((double)command.Argument);
                    break;

                case ScrollCommandKind.SetVerticalOffset:
                    scrollInfo.SetVerticalOffset((double)command.Argument);
                    break;

                case ScrollCommandKind.ZoomToFactor:
                    scrollInfo.ZoomToFactor((double)command.Argument);
                    break;

                case ScrollCommandKind.ZoomAroundFixedPoint:
                    // Argument types are fixed by the methods that enqueue them:
                    // ZoomAroundPointRequest here, and ChangeViewRequest and SyncViewRequest
                    // below.
                    var zoomAroundFixedPointData = command.Argument as ZoomAroundPointRequest;
                    scrollInfo.ZoomAroundFixedPoint(zoomAroundFixedPointData.zoomValue, zoomAroundFixedPointData.action, zoomAroundFixedPointData.fixedPoint, zoomAroundFixedPointData.coordinateSpace);
                    break;

                case ScrollCommandKind.ZoomToFit:
                    scrollInfo.ZoomToFit();
                    break;

                case ScrollCommandKind.ZoomToFill:
                    scrollInfo.ZoomToFill();
                    break;

                case ScrollCommandKind.ChangeView:
                    var zoomData = command.Argument as ChangeViewRequest;
                    scrollInfo.ChangeView(
                        zoomData.GetHorizontalOffset(),
                        zoomData.GetVerticalOffset(),
                        zoomData.GetZoomFactor());
                    break;

                case ScrollCommandKind.SyncView:
                    var syncViewData = command.Argument as SyncViewRequest;
                    scrollInfo.SyncView(
                        syncViewData.ZoomState,
                        syncViewData.GetHorizontalOffset(),
                        syncViewData.GetVerticalOffset(),
                        syncViewData.GetZoomFactor());
                    break;

                // Acts only when ScrollInfo is itself a Visual, the target is that visual or
                // inside it, and that visual is inside this view. Otherwise the command is
                // dropped.
                case ScrollCommandKind.BringIntoView:
                    Visual targetVisual = command.Target.Target;
                    Visual viewportVisual = scrollInfo as Visual;
                    if ((targetVisual != null) && (viewportVisual != null))
                    {
                        if (viewportVisual == targetVisual || viewportVisual.IsAncestorOf(targetVisual))
                        {
                            if (IsAncestorOf(viewportVisual))
                            {
                                Rect rectangle = command.Target.TargetRect;
                                // An empty rectangle means the whole element: its RenderSize for a
                                // UIElement, otherwise a zero rectangle at the origin.
                                if (rectangle.IsEmpty)
                                {
                                    if (targetVisual is UIElement targetUIElement)
                                        rectangle = new Rect(targetUIElement.RenderSize);
                                    else
                                        rectangle = new Rect();
                                }

                                Rect rcTarget;
                                // An object whose exact type is ScrollPresenter is called through
                                // the class type. Derived types and other implementations are
                                // called through the interface.
                                if (scrollInfo.GetType() == typeof(ScrollPresenter))
                                {
                                    rcTarget = ((ScrollPresenter)scrollInfo).MakeVisible(targetVisual, rectangle);
                                }
                                else
                                {
                                    rcTarget = scrollInfo.MakeVisible(targetVisual, rectangle);
                                }

                                // MakeVisible's result is in ScrollInfo's coordinates. A non-empty
                                // result is converted into this view's coordinates before
                                // BringIntoView, so ancestors receive a rectangle relative to this
                                // view; an empty result is passed on unchanged.
                                if (!rcTarget.IsEmpty)
                                    rcTarget = viewportVisual.TransformToAncestor(this).TransformBounds(rcTarget);
                                this.BringIntoView(rcTarget);
                            }
                        }
                    }
                    break;

                case ScrollCommandKind.NoOp:
                    return false;
            }

            return true;
        }

        #endregion Command Handling

        #region ScrollInfo

        public double ScrollableUp
        {
            get { return _scrollableUp; }
        }

        public double ScrollableLeft
        {
            get { return _scrollableLeft; }
        }

        public double ScrollableDown
        {
            get { return _scrollableDown; }
        }

        public double ScrollableRight
        {
            get { return _scrollableRight; }
        }

        /// <summary>
        /// Zoomed extent as seen from the viewport: the rectangle (0, 0, width, height) shifted by
        /// minus the offsets. An offset of 100 and an extent 2000 wide give left −100 and right
        /// 1900.
        /// </summary>
        private Rect ComputeTransformedExtentBounds()
        {
            var transform = new Matrix();
            transform.Translate(-HorizontalOffset, -VerticalOffset);
            var bounds = new Rect(0, 0, ZoomedExtentWidth, ZoomedExtentHeight);
            return new MatrixTransform(transform).TransformBounds(bounds);
        }

        /// <summary>
        /// LayoutUpdated handler and the core of the sync loop. While commands are queued it runs
        /// one and invalidates arrange, so the next layout pass comes back here. Once the queue is
        /// empty it copies every changed value from ScrollInfo, recomputes the derived values,
        /// raises ViewChanged if anything changed, and unhooks itself.
        /// </summary>
        private void InvalidateScrollInfo(object sender, EventArgs e)
        {
            if (ProcessCommand())
            {
                InvalidateArrange();
                return;
            }

            // Snapshot taken before any update. It serves both the change checks and the deltas in
            // the event arguments.
            double oldHorizontalOffset = HorizontalOffset;
            double oldVerticalOffset = VerticalOffset;
            double oldZoomFactor = ZoomFactor;
            double oldViewportWidth = ViewportWidth;
            double oldViewportHeight = ViewportHeight;
            double oldZoomedExtentWidth = ZoomedExtentWidth;
            double oldZoomedExtentHeight = ZoomedExtentHeight;
            double oldScrollableLeft = ScrollableLeft;
            double oldScrollableUp = ScrollableUp;
            double oldScrollableRight = ScrollableRight;
            double oldScrollableDown = ScrollableDown;
            Rect oldContentViewportRect = ContentViewportRect;
            Point oldContentViewportCenter = ContentViewportCenter;
            Rect oldViewportRect = ViewportRect;
            Point oldViewportCenter = ViewportCenter;
            bool changedFlag = false;

            // Each value is written to its field first and then to its property, so change
            // callbacks reading the CLR getters see the new value. The content offsets and content
            // zoom mirror the view values.
            if ((ScrollInfo != null) && !DoubleUtil.AreClose(oldHorizontalOffset, ScrollInfo.HorizontalOffset))
            {
                _horizontalOffset = ScrollInfo.HorizontalOffset;
                HorizontalOffset = _horizontalOffset;
                ContentHorizontalOffset = _horizontalOffset;
                changedFlag = true;
            }

            if ((ScrollInfo != null) && !DoubleUtil.AreClose(oldVerticalOffset, ScrollInfo.VerticalOffset))
            {
                _verticalOffset = ScrollInfo.VerticalOffset;
                VerticalOffset = _verticalOffset;
                ContentVerticalOffset = _verticalOffset;
                changedFlag = true;
            }

            if ((ScrollInfo != null) && !DoubleUtil.AreClose(oldZoomFactor, ScrollInfo.ZoomFactor))
            {
                _zoomFactor = ScrollInfo.ZoomFactor;
                ZoomFactor = _zoomFactor;
                ContentZoomFactor = _zoomFactor;
                changedFlag = true;
            }

            if ((ScrollInfo != null) && !DoubleUtil.AreClose(oldViewportWidth, ScrollInfo.ViewportWidth))
            {
                _viewportWidth = ScrollInfo.ViewportWidth;
                SetValue(ViewportWidthPropertyKey, _viewportWidth);
                changedFlag = true;
            }

            if ((ScrollInfo != null) && !DoubleUtil.AreClose(oldViewportHeight, ScrollInfo.ViewportHeight))
            {
                _viewportHeight = ScrollInfo.ViewportHeight;
                SetValue(ViewportHeightKey, _viewportHeight);
                changedFlag = true;
            }

            if ((ScrollInfo != null) && !DoubleUtil.AreClose(oldZoomedExtentWidth, ScrollInfo.ZoomedExtentWidth))
            {
                _zoomedExtentWidth = ScrollInfo.ZoomedExtentWidth;
                SetValue(ZoomedExtentWidthPropertyKey, _zoomedExtentWidth);
                changedFlag = true;
            }

            if ((ScrollInfo != null) && !DoubleUtil.AreClose(oldZoomedExtentHeight, ScrollInfo.ZoomedExtentHeight))
            {
                _zoomedExtentHeight = ScrollInfo.ZoomedExtentHeight;
                SetValue(ZoomedExtentHeightPropertyKey, _zoomedExtentHeight);
                changedFlag = true;
            }

            // While a scroll bar thumb is dragged (IsInScroll), the scrollable range stays frozen.
            // OnIsInScrollChanged schedules a new pass when dragging ends.
            if (!IsInScroll)
            {
                Rect transformedExtentBounds = ComputeTransformedExtentBounds();
                // Each bound is the current offset adjusted by how far the shifted extent can
                // still travel before one of its edges meets the matching viewport edge. The
                // vertical bounds follow the same pattern as the horizontal ones traced below.
                double scrollableUp = VerticalOffset -
                    Math.Max(Math.Max(0, ViewportHeight - transformedExtentBounds.Bottom),
                             Math.Max(0, 0 - transformedExtentBounds.Top));
                // When the extent is narrower than the viewport, the range extends below zero.
                // With offset 0, viewport 800 and extent 500, ScrollableLeft = 0 − max(300, 0) =
                // −300 and ScrollableRight = 0 + max(0, 0) = 0.
                double scrollableLeft = HorizontalOffset -
                    Math.Max(Math.Max(0, ViewportWidth - transformedExtentBounds.Right),
                             Math.Max(0, 0 - transformedExtentBounds.Left));
                double scrollableDown = VerticalOffset +
                    Math.Max(Math.Max(0, transformedExtentBounds.Top),
                             Math.Max(0, transformedExtentBounds.Bottom - ViewportHeight));
                // With offset 100, viewport 800 and extent 2000, the shifted edges are −100 and
                // 1900. ScrollableLeft is 100 − max(0, 100) = 0 and ScrollableRight is 100 +
                // max(0, 1100) = 1200, the largest offset that still fills the viewport.
                double scrollableRight = HorizontalOffset +
                    Math.Max(Math.Max(0, transformedExtentBounds.Left),
                             Math.Max(0, transformedExtentBounds.Right - ViewportWidth));
                if (!DoubleUtil.AreClose(oldScrollableLeft, scrollableLeft))
                {
                    _scrollableLeft = scrollableLeft;
                    SetValue(ScrollableLeftPropertyKey, scrollableLeft);
                    changedFlag = true;
                }

                if (!DoubleUtil.AreClose(oldScrollableUp, scrollableUp))
                {
                    _scrollableUp = scrollableUp;
                    SetValue(ScrollableUpPropertyKey, scrollableUp);
                    changedFlag = true;
                }

                if (!DoubleUtil.AreClose(oldScrollableRight, scrollableRight))
                {
                    _scrollableRight = scrollableRight;
                    SetValue(ScrollableRightPropertyKey, scrollableRight);
                    changedFlag = true;
                }

                if (!DoubleUtil.AreClose(oldScrollableDown, scrollableDown))
                {
                    _scrollableDown = scrollableDown;
                    SetValue(ScrollableDownPropertyKey, scrollableDown);
                    changedFlag = true;
                }
            }

            // The geometry is recomputed on every pass, whichever values changed, and compared
            // with tolerance.
            var newContentViewportRect = ComputeViewportRect(true);
            if (!DoubleUtil.AreClose(oldContentViewportRect, newContentViewportRect))
            {
                ContentViewportRect = newContentViewportRect;
                changedFlag = true;
            }

            var newContentViewportCenter = ComputeViewportCenter(true);
            if (!DoubleUtil.AreClose(oldContentViewportCenter, newContentViewportCenter))
            {
                ContentViewportCenter = newContentViewportCenter;
                changedFlag = true;
            }

            var newViewportRect = ComputeViewportRect(false);
            if (!DoubleUtil.AreClose(oldViewportRect, newViewportRect))
            {
                ViewportRect = newViewportRect;
                changedFlag = true;
            }

            var newViewportCenter = ComputeViewportCenter(false);
            if (!DoubleUtil.AreClose(oldViewportCenter, newViewportCenter))
            {
                ViewportCenter = newViewportCenter;
                changedFlag = true;
            }

            // ZoomState is copied back from ScrollInfo without counting as a view change; its own
            // callback then pushes the same value to ScrollInfo again.
            if ((ScrollInfo != null) && (ScrollInfo.ZoomState != ZoomState))
            {
                ZoomState = ScrollInfo.ZoomState;
            }

            if (changedFlag)
            {
                // Makes bound command sources query CanZoomIn and the other checks again against
                // the new values.
                CommandManager.InvalidateRequerySuggested();

                var viewportOffset = new Vector(HorizontalOffset, VerticalOffset);
                var viewportOffsetChange = new Vector(HorizontalOffset - oldHorizontalOffset, VerticalOffset - oldVerticalOffset);
                var zoomFactorChange = ZoomFactor - oldZoomFactor;
                var zoomedExtentChange = new Vector(ZoomedExtentWidth - oldZoomedExtentWidth, ZoomedExtentHeight - oldZoomedExtentHeight);
                var viewportSizeChange = new Vector(ViewportWidth - oldViewportWidth, ViewportHeight - oldViewportHeight);
                // The arguments carry both the new values and the change since the snapshot. A
                // zoom going from 1 to 1.25 reports 1.25 with a change of 0.25.
                var scrollChangedEventArgs = new ScrollViewViewChangedEventArgs(viewportOffset, viewportOffsetChange, ZoomFactor, zoomFactorChange,
                    new Size(ZoomedExtentWidth, ZoomedExtentHeight), zoomedExtentChange, new Size(ViewportWidth, ViewportHeight), viewportSizeChange);
                scrollChangedEventArgs.RoutedEvent = ScrollViewViewChangedEvent;
                scrollChangedEventArgs.Source = this;
                // The finally block unhooks the LayoutUpdated handler even when a ViewChanged
                // handler throws. On the normal path, the call after the block repeats the same
                // check.
                try
                {
                    OnScrollChanged(scrollChangedEventArgs);
                }
                finally
                {
                    EndInvalidateScrollInfo();
                }
            }

            EndInvalidateScrollInfo();
        }

        #endregion ScrollInfo

        #region Zoom operations

        /// <summary>
        /// Visible part of the zoomed extent. Its size is the smaller of viewport and extent, and
        /// the offset counts as 0 on an axis where the extent is smaller than the viewport. With
        /// applyRenderTransform everything is divided by the zoom. Zoom 2, offset 400, viewport 800
        /// and extent 3000 give x 400 and width 800, or 200 and 400 in content space.
        /// </summary>
        private Rect ComputeViewportRect(bool applyRenderTransform)
        {
            double zoomFactor = ZoomFactor;
            double viewportWidth = Math.Min(ViewportWidth, ZoomedExtentWidth);
            double viewportHeight = Math.Min(ViewportHeight, ZoomedExtentHeight);
            double viewportOffsetX =
                (ZoomedExtentWidth < ViewportWidth) ? 0.0 : HorizontalOffset;
            double viewportOffsetY =
                (ZoomedExtentHeight < ViewportHeight) ? 0.0 : VerticalOffset;

            if (applyRenderTransform)
            {
                return new Rect(
                    viewportOffsetX / zoomFactor,
                    viewportOffsetY / zoomFactor,
                    viewportWidth / zoomFactor,
                    viewportHeight / zoomFactor);
            }

            return new Rect(
                viewportOffsetX,
                viewportOffsetY,
                viewportWidth,
                viewportHeight);
        }

        /// <summary>
        /// Center of the visible area: the extent's middle on an axis where the extent is smaller
        /// than the viewport, otherwise offset plus half the viewport. Offset 100 and viewport 800
        /// give 500; at zoom 2 the content-space value is 250.
        /// </summary>
        private Point ComputeViewportCenter(bool applyRenderTransform)
        {
            double zoomFactor = ZoomFactor;
            double viewportX =
                (ZoomedExtentWidth < ViewportWidth) ? ZoomedExtentWidth * 0.5 : HorizontalOffset + ViewportWidth * 0.5;
            double viewportY =
                (ZoomedExtentHeight < ViewportHeight) ? ZoomedExtentHeight * 0.5 : VerticalOffset + ViewportHeight * 0.5;

            if (applyRenderTransform)
            {
                return new Point(
                    viewportX / zoomFactor,
                    viewportY / zoomFactor);
            }
            return new Point(
                viewportX,
                viewportY);
        }

        /// <summary>
        /// Offsets that center the zoomed extent, never negative. An extent of 2000 in an 800
        /// viewport gives 600, and an extent smaller than the viewport gives 0.
        /// </summary>
        private Point ComputeCenteredViewportOffset()
        {
            return new Point
            {
                X = Math.Max(0, (ZoomedExtentWidth - ViewportWidth) * 0.5),
                Y = Math.Max(0, (ZoomedExtentHeight - ViewportHeight) * 0.5)
            };
        }

        /// <summary>
        /// Finds the largest zoom at which the whole rectangle, given in unzoomed content
        /// coordinates, fits the viewport, plus offsets that put its center at the viewport center.
        /// Rectangle (100, 100, 400, 200) in an 800×600 viewport gives factors 2 and 3, so the zoom
        /// is 2. Its center (300, 200) becomes (600, 400) when zoomed, and subtracting half the
        /// viewport gives offsets (200, 100).
        /// </summary>
        private void ComputeViewportOffsetAndZoomFactor(Rect rectangle, out Vector viewportOffset, out double zoomFactor)
        {
            double horizontalZoomFactor = ViewportWidth / (Math.Max(RectangleTolerance, rectangle.Width));
            double verticalZoomFactor = ViewportHeight / (Math.Max(RectangleTolerance, rectangle.Height));
            zoomFactor = Math.Min(horizontalZoomFactor, verticalZoomFactor);
            Point center = new Point(rectangle.X + rectangle.Width * 0.5, rectangle.Y + rectangle.Height * 0.5);
            viewportOffset = new Vector(
                (center.X * zoomFactor) - (ViewportWidth * 0.5),
                (center.Y * zoomFactor) - (ViewportHeight * 0.5));
        }
        #endregion Zoom operations

        #region Event

        /// <summary>
        /// Raised synchronously from the public InvalidateScrollInfo when values are about to be
        /// resynced, ahead of ViewChanged.
        /// </summary>
        public event EventHandler ViewChanging;

        [Category("Action")]
        public event ScrollViewViewChangedEventHandler ViewChanged
        {
            add
            {
                AddHandler(ScrollViewViewChangedEvent, value);
            }

            remove
            {
                RemoveHandler(ScrollViewViewChangedEvent, value);
            }
        }

        public static readonly RoutedEvent ScrollViewViewChangedEvent;

        protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
        {
            // Remember a tap so that a following manipulation is not treated as panning.
            _seenTapGesture = (e.SystemGesture == SystemGesture.Tap);
        }

        /// <summary>
        /// Override point for subclasses; an override that skips the base call suppresses the
        /// routed ViewChanged event.
        /// </summary>
        protected virtual void OnScrollChanged(ScrollViewViewChangedEventArgs e)
        {
            RaiseEvent(e);
        }

        /// <summary>
        /// The whole layout rectangle counts as a hit, so the view receives mouse input even where
        /// it has no background or content.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            var r = new Rect(0.0, 0.0, ActualWidth, ActualHeight);
            if (r.Contains(hitTestParameters.HitPoint))
            {
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }
            return null;
        }

        public static readonly DependencyProperty ParentHandlesScrollingProperty;

        /// <summary>
        /// When true, OnKeyDown leaves every key to other handlers.
        /// </summary>
        public bool ParentHandlesScrolling
        {
            get { return (bool)GetValue(ParentHandlesScrollingProperty); }
            set { SetValue(ParentHandlesScrollingProperty, value); }
        }

        /// <summary>
        /// Keys are ignored when already handled, when ParentHandlesScrolling is set, or when the
        /// templated parent handles scrolling. Keys aimed at the view itself scroll directly. Arrow
        /// keys from inside first try to move focus within the content and scroll only when focus
        /// cannot move.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Handled)
                return;

            if (ParentHandlesScrolling)
                return;

            // If this ScrollView is in a control that will handle the scrolling then don't handle it
            if (TemplatedParent is System.Windows.Controls.Control c && ControlSupport.LayoutState.HandlesScrolling(c))
                return;

            if (e.OriginalSource == this)
            {
                HandleKeyboardScroll(e);
            }
            else if ((e.Key == Key.Up) || (e.Key == Key.Down) || (e.Key == Key.Right) || (e.Key == Key.Left))
            {
                if (!(GetTemplateChild("PART_ScrollContentPresenter") is ScrollPresenter scrollContentPresenter))
                {
                    HandleKeyboardScroll(e);
                    return;
                }

                // Converts the arrow key into a focus direction through a non-public
                // KeyboardNavigation method called by reflection.
                var direction = ReflectionHelper.InvokeStaticMethod<FocusNavigationDirection>(typeof(KeyboardNavigation), "KeyToTraversalDirection", new object[] { e.Key });
                DependencyObject predictedFocus = null;
                DependencyObject focus = Keyboard.FocusedElement as DependencyObject;
                // When focus is inside the content, the prediction starts from the focused
                // element; otherwise it starts from the presenter.
                if (IsParentOf(scrollContentPresenter, focus))
                {
                    // Keep keyboard navigation within the ScrollView.
                    var uiElement = focus as UIElement;
                    if (uiElement != null)
                    {
                        predictedFocus = uiElement.PredictFocus(direction);
                    }
                    else
                    {
                        var contentElement = focus as ContentElement;
                        if (contentElement != null)
                        {
                            predictedFocus = contentElement.PredictFocus(direction);
                        }
                        else
                        {
                            var uiElement3D = focus as UIElement3D;
                            if (uiElement3D != null)
                            {
                                predictedFocus = uiElement3D.PredictFocus(direction);
                            }
                        }
                    }
                }
                else
                {
                    predictedFocus = scrollContentPresenter.PredictFocus(direction);
                }

                if (predictedFocus == null)
                {
                    HandleKeyboardScroll(e);
                    return;
                }

                // Focus moves only to an element that IsParentOf accepts: one that shares the
                // presenter's root and whose rectangle intersects the presenter's.
                if (IsParentOf(scrollContentPresenter, predictedFocus))
                {
                    ((IInputElement)predictedFocus).Focus();
                    e.Handled = true;
                }
                else
                {
                    HandleKeyboardScroll(e);

                    // Scroll first, then retry moving the focus once the layout is updated.
                    UpdateLayout();
                    // Only one retry is made. If the element is still not accepted after this
                    // layout, focus stays where it was and only the scroll has happened.
                    if (IsParentOf(scrollContentPresenter, predictedFocus))
                    {
                        ((IInputElement)predictedFocus).Focus();
                    }
                }
            }
            else
            {
                HandleKeyboardScroll(e);
            }
        }

        /// <summary>
        /// Climbs from the element's visual root through logical parents until it reaches the
        /// presenter's visual root. It fails when the chain ends or meets something that is not a
        /// FrameworkElement. The rectangles compared afterwards are the presenter's and that of the
        /// element, or of the ancestor reached while climbing, so an element scrolled out of the
        /// presenter's area counts as outside.
        /// </summary>
        private bool IsParentOf(ScrollPresenter ScrollContentPresenter, DependencyObject element)
        {
            var visualRoot = KeyboardNavigation_GetVisualRoot.InvokeWithArgument(null, ScrollContentPresenter);
            var visualTarget = KeyboardNavigation_GetVisualRoot.InvokeWithArgument(null, element);
            while (visualRoot != visualTarget)
            {
                if (visualTarget == null)
                    return false;
                if (!(visualTarget is FrameworkElement visual))
                    return false;
                element = visual.Parent;
                if (element == null) return false;
                visualTarget = KeyboardNavigation_GetVisualRoot.InvokeWithArgument(null, element);
            }

            var presenterBounds = KeyboardNavigation_GetRectangle.InvokeWithArgument(null, ScrollContentPresenter);
            var elementBounds = KeyboardNavigation_GetRectangle.InvokeWithArgument(null, element);
            return presenterBounds.IntersectsWith(elementBounds);
        }

        /// <summary>
        /// Does nothing while Alt is held. Left and Right are swapped under right-to-left flow.
        /// Home and End go to the left or right edge, or with Ctrl to the top or bottom. Handled
        /// keys are marked handled, and other keys pass through.
        /// </summary>
        internal void HandleKeyboardScroll(KeyEventArgs e)
        {
            bool ctrl = ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0);
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == 0)
            {
                bool isRtl = FlowDirection == FlowDirection.RightToLeft;
                switch (e.Key)
                {
                    case Key.Left:
                        if (isRtl)
                        {
                            LineRight();
                        }
                        else
                        {
                            LineLeft();
                        }

                        e.Handled = true;
                        break;
                    case Key.Right:
                        if (isRtl)
                        {
                            LineLeft();
                        }
                        else
                        {
                            LineRight();
                        }

                        e.Handled = true;
                        break;
                    case Key.Up:
                        LineUp();
                        e.Handled = true;
                        break;
                    case Key.Down:
                        LineDown();
                        e.Handled = true;
                        break;
                    case Key.PageUp:
                        PageUp();
                        e.Handled = true;
                        break;
                    case Key.PageDown:
                        PageDown();
                        e.Handled = true;
                        break;
                    case Key.Home:
                        if (ctrl)
                            ScrollToTop();
                        else
                            ScrollToLeftEnd();
                        e.Handled = true;
                        break;
                    case Key.End:
                        if (ctrl)
                            ScrollToBottom();
                        else
                            ScrollToRightEnd();
                        e.Handled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Virtual, so a subclass can change when the wheel scrolls horizontally instead of
        /// vertically.
        /// </summary>
        protected virtual bool IsScrollHorizontally()
        {
            return VerticalScrollBarVisibility == ScrollBarVisibility.Disabled && HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled;
        }

        /// <summary>
        /// Which flag gates the wheel depends on ZoomMode: HandlesMouseWheelZooming when zooming is
        /// enabled, otherwise HandlesMouseWheelScrolling.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (e.Handled || (ZoomMode == ZoomMode.Enabled ? !HandlesMouseWheelZooming : !HandlesMouseWheelScrolling))
            {
                return;
            }

            HandleMouseWheel(e);
        }

        public event RoutedPropertyChangedEventHandler<bool> IsPanningChanged;

        /// <summary>
        /// Set when a mouse drag first moves and cleared on button up.
        /// </summary>
        public bool IsPanning
        {
            get { return (bool)GetValue(IsPanningProperty); }
            set { SetValue(IsPanningProperty, value); }
        }

        public static readonly DependencyProperty IsPanningProperty;

        private static void OnIsPanningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollView)d).OnIsPanningChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsPanningChanged(bool oldValue, bool newValue)
        {
            IsPanningChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        /// <summary>
        /// With mouse scrolling off, this only takes focus and defers to the base class. With it
        /// on, a drag starts only if the view can take focus, and _panning becomes true only when
        /// capture succeeds.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.Handled)
                return;

            if (!HandlesMouseScrolling)
            {
                Focus();
                base.OnMouseLeftButtonDown(e);
            }
            else if (Focus())
            {
                Point position = e.GetPosition(this);
                // The reference point and offsets are stored once per press, so every move is
                // measured from here rather than from the previous move.
                _panningRefPoint = _panningPoint = position;
                _panningRefX = HorizontalOffset;
                _panningRefY = VerticalOffset;
                _hasMovedAfterDown = false;
                _panning = CaptureMouse();
                e.Handled = true;
            }
        }

        public bool HasMovedAfterDown
        {
            get { return _hasMovedAfterDown; }
        }

        /// <summary>
        /// The offset follows the pointer: starting at offset 100, dragging 30 px right gives 100 −
        /// 30 = 70, so the content moves with the pointer. The event is marked handled whenever
        /// mouse scrolling is on, even with no drag in progress.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Handled)
                return;

            if (!HandlesMouseScrolling)
            {
                base.OnMouseMove(e);
                return;
            }
            else if (_panning)
            {
                _panningPoint = e.GetPosition(this);
                Vector drag = _panningPoint - _panningRefPoint;
                // Moving back to the exact start point changes no state, so _hasMovedAfterDown and
                // IsPanning keep their values.
                if (!DoubleUtil.AreClose(drag.Length, 0.0))
                {
                    _hasMovedAfterDown = true;
                    IsPanning = true;
                    ChangeView(_panningRefX - drag.X, _panningRefY - drag.Y, null);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Ends the drag by releasing capture and clearing IsPanning. HasMovedAfterDown keeps its
        /// value until the next press, so later handlers can tell a click from a drag.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.Handled)
                return;

            if (!HandlesMouseScrolling)
            {
                base.OnMouseLeftButtonUp(e);
                return;
            }
            else if (_panning)
            {
                ReleaseMouseCapture();
                IsPanning = _panning = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Decides the computed scroll bar visibility in up to three measures of the template root.
        /// Each measure starts from the explicit settings, where only Visible shows a bar. It
        /// measures once, shows any Auto bar whose extent exceeds its viewport and measures again.
        /// If only one Auto bar appeared, it rechecks the other, because the first bar's space can
        /// shrink the other viewport.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            SetMeasureRequested(false);
            var scrollInfo = ScrollInfo;
            // The single visual child is the template root, so measuring it measures the bars and
            // the presenter together.
            UIElement child = VisualChildrenCount > 0 ? GetVisualChild(0) as UIElement : null;
            ScrollBarVisibility verticalScrollBarVisibility = VerticalScrollBarVisibility;
            ScrollBarVisibility horizontalScrollBarVisibility = HorizontalScrollBarVisibility;
            Size desiredSize = new Size(0, 0);
            if (child != null)
            {
                bool fallBackV = (verticalScrollBarVisibility == ScrollBarVisibility.Auto);
                bool fallBackH = (horizontalScrollBarVisibility == ScrollBarVisibility.Auto);
                bool disabledV = (verticalScrollBarVisibility == ScrollBarVisibility.Disabled);
                bool disabledH = (horizontalScrollBarVisibility == ScrollBarVisibility.Disabled);
                Visibility computedVerticalScrollBarVisibility = (verticalScrollBarVisibility == ScrollBarVisibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
                Visibility computedHorizontalScrollBarVisibility = (horizontalScrollBarVisibility == ScrollBarVisibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
                if (_computedVerticalScrollBarVisibility != computedVerticalScrollBarVisibility)
                {
                    _computedVerticalScrollBarVisibility = computedVerticalScrollBarVisibility;
                    SetValue(ComputedVerticalScrollBarVisibilityPropertyKey, _computedVerticalScrollBarVisibility);
                }

                if (_computedHorizontalScrollBarVisibility != computedHorizontalScrollBarVisibility)
                {
                    _computedHorizontalScrollBarVisibility = computedHorizontalScrollBarVisibility;
                    SetValue(ComputedHorizontalScrollBarVisibilityPropertyKey, _computedHorizontalScrollBarVisibility);
                }

                // Zoom limits and per-axis scroll permission are pushed before measuring, so
                // ScrollInfo measures with current settings. Only Disabled turns scrolling off on
                // an axis; Hidden does not.
                if (scrollInfo != null)
                {
                    scrollInfo.MinZoomFactor = MinZoomFactor;
                    scrollInfo.MaxZoomFactor = MaxZoomFactor;
                    scrollInfo.CanHorizontallyScroll = !disabledH;
                    scrollInfo.CanVerticallyScroll = !disabledV;
                }

                try
                {
                    // Flags around each child measure let the internal IsMeasuringScrollBars,
                    // IsArrangingScrollBars and IsScrollBarLayoutPass queries report which pass is
                    // running. The finally block clears them even if measuring throws.
                    SetMeasuringScrollBars(true);
                    child.Measure(constraint);
                }
                finally
                {
                    SetMeasuringScrollBars(false);
                }

                // Read again after measuring, so a ScrollInfo assigned during the child's measure
                // is used.
                scrollInfo = ScrollInfo;
                if ((scrollInfo != null) && (fallBackH || fallBackV))
                {
                    bool showHorizontal = fallBackH && DoubleUtil.GreaterThan(scrollInfo.ZoomedExtentWidth, scrollInfo.ViewportWidth);
                    bool showVertical = fallBackV && DoubleUtil.GreaterThan(scrollInfo.ZoomedExtentHeight, scrollInfo.ViewportHeight);
                    if (showHorizontal && _computedHorizontalScrollBarVisibility != Visibility.Visible)
                    {
                        _computedHorizontalScrollBarVisibility = Visibility.Visible;
                        SetValue(ComputedHorizontalScrollBarVisibilityPropertyKey, _computedHorizontalScrollBarVisibility);
                    }

                    if (showVertical && _computedVerticalScrollBarVisibility != Visibility.Visible)
                    {
                        _computedVerticalScrollBarVisibility = Visibility.Visible;
                        SetValue(ComputedVerticalScrollBarVisibilityPropertyKey, _computedVerticalScrollBarVisibility);
                    }

                    if (showHorizontal || showVertical)
                    {
                        SetMeasureRequested(true);
                        child.InvalidateMeasure();
                        try
                        {
                            SetArrangingScrollBars(true);
                            child.Measure(constraint);
                        }
                        finally
                        {
                            SetArrangingScrollBars(false);
                        }
                    }

                    // Example: an extent of 1000×590 in an 800×600 viewport shows only the
                    // horizontal bar at first. If that bar's space brings the viewport height
                    // below 590, the vertical bar is shown as well and a third measure runs.
                    if (fallBackH && fallBackV && showHorizontal != showVertical)
                    {
                        bool finallyHorizontalFlag = !showHorizontal && DoubleUtil.GreaterThan(scrollInfo.ZoomedExtentWidth, scrollInfo.ViewportWidth);
                        bool finallyVerticalFlag = !showVertical && DoubleUtil.GreaterThan(scrollInfo.ZoomedExtentHeight, scrollInfo.ViewportHeight);

                        // Only one of the two flags can be true here, since exactly one bar was
                        // shown in the previous step.
                        if (finallyHorizontalFlag)
                        {
                            if (_computedHorizontalScrollBarVisibility != Visibility.Visible)
                            {
                                _computedHorizontalScrollBarVisibility = Visibility.Visible;
                                SetValue(ComputedHorizontalScrollBarVisibilityPropertyKey, _computedHorizontalScrollBarVisibility);
                            }
                        }
                        else if (finallyVerticalFlag && _computedVerticalScrollBarVisibility != Visibility.Visible)
                        {
                            _computedVerticalScrollBarVisibility = Visibility.Visible;
                            SetValue(ComputedVerticalScrollBarVisibilityPropertyKey, _computedVerticalScrollBarVisibility);
                        }

                        // Measure again.
                        if (finallyHorizontalFlag || finallyVerticalFlag)
                        {
                            SetMeasureRequested(true);
                            child.InvalidateMeasure();
                            try
                            {
                                SetScrollBarLayoutPass(true);
                                child.Measure(constraint);
                            }
                            finally
                            {
                                SetScrollBarLayoutPass(false);
                            }
                        }
                    }
                }

                desiredSize = child.DesiredSize;
            }

            // InvalidatedMeasureFromArrange is cleared once arrange is no longer pending, which
            // ends the suppression it causes in InvalidateScrollInfo.
            if (!ControlSupport.LayoutState.ArrangeDirty(this) && InvalidatedMeasureFromArrange)
            {
                InvalidatedMeasureFromArrange = false;
            }

            return desiredSize;
        }

        /// <summary>
        /// Records whether this arrange left measure dirty. If the flag was already set it is
        /// cleared instead, so it stays set for at most one arrange in a row. InvalidateScrollInfo
        /// does not invalidate measure during arrange while the flag is set.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            bool invalidatedMeasureFromArrange = InvalidatedMeasureFromArrange;
            var size = base.ArrangeOverride(arrangeSize);

            if (invalidatedMeasureFromArrange)
            {
                InvalidatedMeasureFromArrange = false;
            }
            else
            {
                InvalidatedMeasureFromArrange = ControlSupport.LayoutState.MeasureDirty(this);
            }

            return size;
        }

        #endregion Event

        #region IsLoaded and Template Related Initialization

        /// <summary>
        /// Binds a property to the same property on the templated parent unless it already has a
        /// non-default value here, so a value set on this view is kept.
        /// </summary>
        private void TemplateBind(DependencyProperty property)
        {
            if (!ControlSupport.LayoutState.HasNonDefaultValue(this, property))
            {
                Binding binding = new Binding();
                binding.RelativeSource = RelativeSource.TemplatedParent;
                binding.Path = new PropertyPath(property);
                SetBinding(property, binding);
            }
        }

        public event EventHandler AdornerLayerReady;

        /// <summary>
        /// True once base.OnApplyTemplate has finished at least once.
        /// </summary>
        public bool IsTemplateApplied
        {
            get { return _isTemplateApplied; }
        }

        /// <summary>
        /// Order matters here. Old bar and timer handlers are removed first, template bindings are
        /// added, and the base template is applied with _isTemplateApplied false. Then the parts
        /// are fetched, the DPI transform applied, a new 2-second mouse indicator timer created and
        /// the bars hooked. Manipulation, visual state and the adorner event come last because they
        /// depend on the new parts and the applied flag.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_horizontalScrollBar != null)
            {
                _horizontalScrollBar.MouseEnter -= IsHorizontalScrollVerticalScrollMouseEnterChanged;
                _horizontalScrollBar.MouseLeave -= IsHorizontalScrollVerticalScrollMouseEnterChanged;
                _horizontalScrollBar.IsDraggingChanged -= ScrollBarIsDraggingChanged;
            }

            if (_verticalScrollBar != null)
            {
                _verticalScrollBar.MouseEnter -= IsHorizontalScrollVerticalScrollMouseEnterChanged;
                _verticalScrollBar.MouseLeave -= IsHorizontalScrollVerticalScrollMouseEnterChanged;
                _verticalScrollBar.IsDraggingChanged -= ScrollBarIsDraggingChanged;
            }

            if (_scrollTimer != null)
            {
                _scrollTimer.Tick -= ScrollTimerTick;
                _scrollTimer = null;
            }

            // Only when this view sits inside another control's template. The visibility, content
            // scroll, deferred scroll and panning mode settings then follow that control unless
            // set here.
            if (TemplatedParent != null)
            {
                TemplateBind(HorizontalScrollBarVisibilityProperty);
                TemplateBind(VerticalScrollBarVisibilityProperty);
                TemplateBind(CanContentScrollProperty);
                TemplateBind(IsDeferredScrollingEnabledProperty);
                TemplateBind(PanningModeProperty);
            }

            _isTemplateApplied = false;
            base.OnApplyTemplate();
            _isTemplateApplied = true;

            _scrollPresenter = GetTemplateChild("PART_ScrollContentPresenter") as ScrollPresenter;

            UpdateScrollPresenterLayoutTransform();

            _horizontalScrollBar = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBar;
            _verticalScrollBar = GetTemplateChild("PART_VerticalScrollBar") as ScrollBar;

            _scrollTimer = new DispatcherTimer();
            _scrollTimer.Interval = TimeSpan.FromSeconds(2);
            _scrollTimer.Tick += ScrollTimerTick;

            if (_horizontalScrollBar != null)
            {
                _horizontalScrollBar.IsStandalone = false;
                _horizontalScrollBar.MouseEnter += IsHorizontalScrollVerticalScrollMouseEnterChanged;
                _horizontalScrollBar.MouseLeave += IsHorizontalScrollVerticalScrollMouseEnterChanged;
                _horizontalScrollBar.IsDraggingChanged += ScrollBarIsDraggingChanged;
            }

            if (_verticalScrollBar != null)
            {
                _verticalScrollBar.IsStandalone = false;
                _verticalScrollBar.MouseEnter += IsHorizontalScrollVerticalScrollMouseEnterChanged;
                _verticalScrollBar.MouseLeave += IsHorizontalScrollVerticalScrollMouseEnterChanged;
                _verticalScrollBar.IsDraggingChanged += ScrollBarIsDraggingChanged;
            }

            UpdateIsManipulationEnabled();

            UpdateVisualState(false);

            TryRaiseAdornerLayerReady();
        }

        /// <summary>
        /// Under IsDpiAware the presenter is scaled by the inverse DPI scale (1/1.5 ≈ 0.667 at
        /// 150%), cancelling the system scaling so one unit at zoom 1 maps to one device pixel. At
        /// a scale of 1, or with IsDpiAware off, the transform is removed.
        /// </summary>
        private void UpdateScrollPresenterLayoutTransform()
        {
            if (_scrollPresenter != null)
            {
                if (IsDpiAware)
                {
                    var dpi = VisualExtensions.GetDpi(this);

                    if (DoubleUtil.AreClose(dpi.DpiScaleX, 1.0) && DoubleUtil.AreClose(dpi.DpiScaleY, 1.0))
                    {
                        _scrollPresenter.LayoutTransform = null;
                    }
                    else
                    {
                        _scrollPresenter.LayoutTransform = new ScaleTransform(1 / dpi.DpiScaleX, 1 / dpi.DpiScaleY);
                    }
                }
                else
                {
                    _scrollPresenter.LayoutTransform = null;
                }
            }
        }

        #endregion IsLoaded and Template Related Initialization

        #region Bar visibility sync

        /// <summary>
        /// IsInScroll follows the dragging state of either bar, and turning false schedules a new
        /// sync pass.
        /// </summary>
        private void ScrollBarIsDraggingChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            IsInScroll = (bool)args.NewValue;
        }

        #endregion Bar visibility sync

        #region Bar visibility

        public event RoutedPropertyChangedEventHandler<bool> IsInScrollChanged;

        /// <summary>
        /// While true, sync passes leave the scrollable bounds unchanged, so the bar ranges stay
        /// fixed during a thumb drag.
        /// </summary>
        public bool IsInScroll
        {
            get { return (bool)GetValue(IsInScrollProperty); }
            set { SetValue(IsInScrollProperty, value); }
        }

        public static readonly DependencyProperty IsInScrollProperty;

        private static void OnIsInScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollView)d).OnIsInScrollChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsInScrollChanged(bool oldValue, bool newValue)
        {
            IsInScrollChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));

            if (!newValue)
            {
                BeginInvalidateScrollInfo();
            }
        }

        #endregion Bar visibility

        #region Loaded/SizeChanged related operations

        /// <summary>
        /// Raises AdornerLayerReady once the template is applied, the view is loaded and it has a
        /// non-zero size. Loaded, SizeChanged and OnApplyTemplate all call this because those
        /// conditions can become true in any order.
        /// </summary>
        private void TryRaiseAdornerLayerReady()
        {
            if (!_isAdornerLayerReadyRaised && _isTemplateApplied && (IsLoaded && (ActualWidth > 0) && (ActualHeight > 0)))
            {
                _isAdornerLayerReadyRaised = true;

                AdornerLayerReady?.Invoke(this, EventArgs.Empty);

                //
                // Unregister from Loaded and SizeChanged once the event is raised
                //
                Loaded -= OnLoaded;
                SizeChanged -= OnSizeChanged;
            }
        }

        #endregion Loaded/SizeChanged related operations

        #region Scroll Timer for MouseIndicator

        private DispatcherTimer _scrollTimer;
        private bool _hasMoved;

        /// <summary>
        /// A change refreshes the visual state. The mouse-move handler sets it, and the timer
        /// clears it.
        /// </summary>
        public bool HasMoved
        {
            get { return _hasMoved; }
            set
            {
                if (_hasMoved != value)
                {
                    _hasMoved = value;
                    UpdateVisualState();
                }
            }
        }

        /// <summary>
        /// Restarts the 2-second timer on every move, so HasMoved stays true until the mouse has
        /// been still for 2 seconds.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            _scrollTimer.Stop();
            _scrollTimer.Start();
            HasMoved = true;
        }

        private void ScrollTimerTick(object sender, EventArgs e)
        {
            _scrollTimer.Stop();
            HasMoved = false;
        }

        private void IsHorizontalScrollVerticalScrollMouseEnterChanged(object sender, MouseEventArgs e)
        {
            UpdateVisualState();
        }

        /// <summary>
        /// Priority order: a pointer over either bar shows the full indicator with an expanded
        /// separator; otherwise recent mouse movement shows the small indicator; otherwise no
        /// indicator is shown. The separator is collapsed except in the hover case.
        /// </summary>
        private void UpdateVisualState(bool useTransitions = true)
        {
            if ((_horizontalScrollBar?.IsMouseOver ?? false) || (_verticalScrollBar?.IsMouseOver ?? false))
            {
                VisualStateManager.GoToState(this, "MouseIndicatorFull", useTransitions);
                VisualStateManager.GoToState(this, "ScrollBarSeparatorExpanded", useTransitions);
            }
            else if (HasMoved)
            {
                VisualStateManager.GoToState(this, "MouseIndicator", useTransitions);
                VisualStateManager.GoToState(this, "ScrollBarSeparatorCollapsed", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "NoIndicator", useTransitions);
                VisualStateManager.GoToState(this, "ScrollBarSeparatorCollapsed", useTransitions);
            }
        }

        #endregion Scroll Timer for MouseIndicator

        #region ScrollInfo

        /// <summary>
        /// Assigning a non-null scroll info pushes every scroll, zoom and bounds setting of this
        /// view to it, then schedules any commands queued before it existed. While it is null,
        /// queued commands wait.
        /// </summary>
        protected internal IScrollAndZoomInfo ScrollInfo
        {
            get
            {
                return _scrollInfo;
            }
            set
            {
                _scrollInfo = value;
                if (_scrollInfo != null)
                {
                    _scrollInfo.CanHorizontallyScroll = HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled;
                    _scrollInfo.CanVerticallyScroll = VerticalScrollBarVisibility != ScrollBarVisibility.Disabled;
                    _scrollInfo.ViewportMargin = ViewportMargin;
                    _scrollInfo.ZoomState = ZoomState;
                    _scrollInfo.MinZoomFactor = MinZoomFactor;
                    _scrollInfo.MaxZoomFactor = MaxZoomFactor;
                    _scrollInfo.FitMinZoomFactor = FitMinZoomFactor;
                    _scrollInfo.FitMaxZoomFactor = FitMaxZoomFactor;
                    _scrollInfo.CanScrollOutsideBounds = CanScrollOutsideBounds;
                    _scrollInfo.ZoomMode = ZoomMode;

                    ProcessQueuedCommandsIfNeeded();
                }
            }
        }

        #endregion ScrollInfo

        #region Touch

        public PanningMode PanningMode
        {
            get { return (PanningMode)GetValue(PanningModeProperty); }
            set { SetValue(PanningModeProperty, value); }
        }

        public static readonly DependencyProperty PanningModeProperty;

        public static void SetPanningMode(DependencyObject element, PanningMode panningMode)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(PanningModeProperty, panningMode);
        }

        public static PanningMode GetPanningMode(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (PanningMode)element.GetValue(PanningModeProperty);
        }

        private static void OnPanningModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ScrollView scrollView)
            {
                scrollView.UpdateIsManipulationEnabled();
            }
        }

        /// <summary>
        /// Re-evaluates IsManipulationEnabled and, for any mode other than None, sets its current
        /// value to true. The early return defers this until the template subtree exists;
        /// OnApplyTemplate calls it again.
        /// </summary>
        private void UpdateIsManipulationEnabled()
        {
            // this call can occur too early (OnLoad before parent template has applied)
            if (!ControlSupport.LayoutState.HasTemplateGeneratedSubTree(this))
            {
                return;
            }

            var panningMode = PanningMode;

            InvalidateProperty(IsManipulationEnabledProperty);
            if (panningMode != PanningMode.None)
            {
                this.SetCurrentValue(IsManipulationEnabledProperty, true);
            }
        }

        public double PanningDeceleration
        {
            get { return (double)GetValue(PanningDecelerationProperty); }
            set { SetValue(PanningDecelerationProperty, value); }
        }

        public static readonly DependencyProperty PanningDecelerationProperty;

        public static void SetPanningDeceleration(DependencyObject element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(PanningDecelerationProperty, value);
        }

        public static double GetPanningDeceleration(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (double)element.GetValue(PanningDecelerationProperty);
        }

        public double PanningRatio
        {
            get { return (double)GetValue(PanningRatioProperty); }
            set { SetValue(PanningRatioProperty, value); }
        }

        public static readonly DependencyProperty PanningRatioProperty;

        public static void SetPanningRatio(DependencyObject element, double value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(PanningRatioProperty, value);
        }

        public static double GetPanningRatio(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (double)element.GetValue(PanningRatioProperty);
        }

        /// <summary>
        /// Accepts values that are zero or more within DoubleUtil tolerance and are not infinite.
        /// </summary>
        private static bool IsDoubleFiniteNonNegative(object value)
        {
            var d = (double)value;
            return DoubleUtil.GreaterThanOrClose(d, 0.0) && !double.IsInfinity(d);
        }

        /// <summary>
        /// Prepares touch panning when PanningMode is not None. A manipulation that starts outside
        /// the presenter, or under another presentation source, is cancelled. Otherwise the allowed
        /// translation axes follow the mode, positions are measured relative to this view, and a
        /// new PanningState records the start offsets and the ratio base.
        /// </summary>
        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            _panningInfo = null;

            _seenTapGesture = false;

            PanningMode panningMode = PanningMode;
            if (panningMode != PanningMode.None)
            {
                CompleteScrollManipulation = false;
                ScrollPresenter ScrollContentPresenter = GetTemplateChild("PART_ScrollContentPresenter") as ScrollPresenter;
                if (ShouldManipulateScroll(e, ScrollContentPresenter))
                {
                    if (panningMode == PanningMode.HorizontalOnly)
                    {
                        e.Mode = ManipulationModes.TranslateX;
                    }
                    else if (panningMode == PanningMode.VerticalOnly)
                    {
                        e.Mode = ManipulationModes.TranslateY;
                    }
                    else
                    {
                        e.Mode = ManipulationModes.Translate;
                    }

                    // Accumulate all motion relative to the ScrollView.
                    e.ManipulationContainer = this;

                    var panningInfo = new PanningState();
                    panningInfo.SetStartHorizontalOffset(HorizontalOffset);
                    panningInfo.SetStartVerticalOffset(VerticalOffset);
                    panningInfo.PanningMode = panningMode;
                    _panningInfo = panningInfo;

                    // The +1 keeps the divisor away from zero, and the ratio base is presenter
                    // size per viewport unit. A presenter 801 wide with an 800 viewport gives 801
                    // / 801 = 1, so one pixel of finger travel moves the offset by PanningRatio.
                    double vpWidth = ViewportWidth + 1;
                    double vpHeight = ViewportHeight + 1;
                    if (ScrollContentPresenter != null)
                    {
                        _panningInfo.SetHorizontalRatioBase(DoubleUtil.AreClose(vpWidth, 0.0) ? 0.0 : ScrollContentPresenter.ActualWidth / vpWidth);
                        _panningInfo.SetVerticalRatioBase(DoubleUtil.AreClose(vpHeight, 0.0) ? 0.0 : ScrollContentPresenter.ActualHeight / vpHeight);
                    }
                    else
                    {
                        _panningInfo.SetHorizontalRatioBase(DoubleUtil.AreClose(vpWidth, 0.0) ? 0.0 : ActualWidth / vpWidth);
                        _panningInfo.SetVerticalRatioBase(DoubleUtil.AreClose(vpHeight, 0.0) ? 0.0 : ActualHeight / vpHeight);
                    }

                    // Deceleration and ratio are bound to the templated parent the first time a
                    // manipulation starts, and only once per view.
                    if (!ManipulationBindingsInitialized)
                    {
                        // Setup the template binding for both properties (if needed)
                        TemplateBind(PanningDecelerationProperty);
                        TemplateBind(PanningRatioProperty);

                        ManipulationBindingsInitialized = true;
                    }
                }
                else
                {
                    e.Cancel();
                    // A cancelled start also clears the carry-over flag, so the next gesture's
                    // inertia is judged on its own.
                    ForceNextManipulationComplete = false;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Accepts a manipulation only when its source is under the same presentation source as
        /// this view, checked through a non-public PresentationSource method, and every manipulator
        /// lies inside the presenter's bounds. With no presenter, the position test is skipped.
        /// </summary>
        private bool ShouldManipulateScroll(ManipulationStartingEventArgs e, ScrollPresenter scrollPresenter)
        {
            bool onTheSameSource = ReflectionHelper.InvokeStaticMethod<bool>(typeof(PresentationSource), "UnderSamePresentationSource",
                new object[] { e.OriginalSource as DependencyObject, this });
            if (!onTheSameSource)
            {
                return false;
            }

            if (scrollPresenter == null)
                return true;
            GeneralTransform transformToDescendant = TransformToDescendant(scrollPresenter);

            double wd = scrollPresenter.ActualWidth;
            double ht = scrollPresenter.ActualHeight;
            foreach (IManipulator iManipulator in e.Manipulators)
            {
                Point point = transformToDescendant.Transform(iManipulator.GetPosition(this));
                if (DoubleUtil.LessThan(point.X, 0.0) ||
                    DoubleUtil.LessThan(point.Y, 0.0) ||
                    DoubleUtil.GreaterThan(point.X, wd) ||
                    DoubleUtil.GreaterThan(point.Y, ht))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Decision order: complete an inertial phase after a command has executed; cancel if a tap
        /// was seen; keep scrolling once panning has started; otherwise test the dead zone to start
        /// panning or cancel.
        /// </summary>
        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (_panningInfo != null)
            {
                if (e.IsInertial && CompleteScrollManipulation)
                {
                    e.Complete();
                }
                else
                {
                    bool cancelManipulation = false;
                    if (_seenTapGesture)
                    {
                        e.Cancel();
                        _panningInfo = null;
                    }
                    else if (_panningInfo.IsPanning)
                    {
                        ManipulateScroll(e);
                    }
                    else if (CheckIfNotPanning(e.CumulativeManipulation.Translation, out cancelManipulation))
                    {
                        _panningInfo.IsPanning = true;
                        ManipulateScroll(e);
                    }
                    else if (cancelManipulation)
                    {
                        e.Cancel();
                        _panningInfo = null;
                    }
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Applies each allowed axis, completes inertia that has overshot an edge for long enough,
        /// then reports the overshoot as boundary feedback. Horizontal overshoot below 8 px and
        /// vertical below 5 px is ignored until it first passes that size; after that any non-zero
        /// amount is reported.
        /// </summary>
        private void ManipulateScroll(ManipulationDeltaEventArgs e)
        {
            PanningMode mode = _panningInfo.PanningMode;

            if (mode != PanningMode.VerticalOnly)
            {
                // Horizontal motion
                ManipulateScroll(e.DeltaManipulation.Translation.X, e.CumulativeManipulation.Translation.X, true);
            }

            if (mode != PanningMode.HorizontalOnly)
            {
                // Vertical motion.
                ManipulateScroll(e.DeltaManipulation.Translation.Y, e.CumulativeManipulation.Translation.Y, false);
            }

            if (e.IsInertial && IsPastInertialLimit())
            {
                e.Complete();
                return;
            }

            double dx = _panningInfo.GetAccumulatedTranslation().X;
            if (!_panningInfo.IsHorizontalBoundaryReached() && DoubleUtil.LessThan(Math.Abs(dx), 8.0))
            {
                dx = 0.0;
            }

            _panningInfo.SetHorizontalBoundaryReached(!DoubleUtil.AreClose(dx, 0));
            double dy = _panningInfo.GetAccumulatedTranslation().Y;
            if (!_panningInfo.IsVerticalBoundaryReached() && DoubleUtil.LessThan(Math.Abs(dy), 5.0))
            {
                dy = 0.0;
            }

            _panningInfo.SetVerticalBoundaryReached(!DoubleUtil.AreClose(dy, 0));

            // Signal that some delta manipulation is left if needed.
            if (_panningInfo.IsHorizontalBoundaryReached() || _panningInfo.IsVerticalBoundaryReached())
            {
                e.ReportBoundaryFeedback(new ManipulationDelta(new Vector(dx, dy), 0.0, new Vector(1.0, 1.0), new Vector()));

                // The first inertial boundary report stamps the start time that
                // IsPastInertialLimit measures from.
                if (e.IsInertial && _panningInfo.GetInertiaStartTime() == 0)
                {
                    _panningInfo.SetInertiaStartTime(Environment.TickCount);
                }
            }
        }

        /// <summary>
        /// Splits finger travel on one axis between scrolling and overshoot. With no scrollable
        /// room all travel is dropped, and pushing past the start or end adds to the overshoot
        /// instead of scrolling. Moving back while overshoot exists uses it up first: overshoot 20
        /// and delta −30 leave overshoot 0 and delta −10, so the view scrolls again.
        /// </summary>
        private void ManipulateScroll(double deltaOriginal, double cumulativeOriginal, bool bHorizontal)
        {
            double adjustedOffset = (bHorizontal) ? _panningInfo.GetAccumulatedTranslation().X : _panningInfo.GetAccumulatedTranslation().Y;
            double oldOffset = (bHorizontal) ? HorizontalOffset : VerticalOffset;
            double scrollableSizeBoundary = (bHorizontal) ? ScrollableRight : ScrollableDown;
            // ScrollableRight or ScrollableDown close to 0 is treated as nothing to scroll on that
            // axis.
            if (DoubleUtil.AreClose(scrollableSizeBoundary, 0.0))
            {
                // No room to scroll: ignore the manipulation.
                adjustedOffset = 0.0;
                deltaOriginal = 0.0;
            }
            else if ((DoubleUtil.GreaterThan(deltaOriginal, 0.0) && DoubleUtil.AreClose(oldOffset, 0.0)) ||
                     (DoubleUtil.LessThan(deltaOriginal, 0.0) && DoubleUtil.AreClose(oldOffset, scrollableSizeBoundary)))
            {
                adjustedOffset += deltaOriginal;
                deltaOriginal = 0;
            }
            else if (DoubleUtil.LessThan(deltaOriginal, 0.0) && DoubleUtil.GreaterThan(adjustedOffset, 0.0))
            {
                double newAdjustedOffset = Math.Max(adjustedOffset + deltaOriginal, 0);
                deltaOriginal += (adjustedOffset - newAdjustedOffset);
                adjustedOffset = newAdjustedOffset;
            }
            else if (DoubleUtil.GreaterThan(deltaOriginal, 0.0) && DoubleUtil.LessThan(adjustedOffset, 0.0))
            {
                double newAdjustedOffset = Math.Min(adjustedOffset + deltaOriginal, 0);
                deltaOriginal += (adjustedOffset - newAdjustedOffset);
                adjustedOffset = newAdjustedOffset;
            }

            if (bHorizontal)
            {
                if (!DoubleUtil.AreClose(deltaOriginal, 0.0))
                {
                    // The target comes from the start offset and the cumulative travel, not from
                    // summed deltas, so rounding does not build up. Start 200, cumulative +50,
                    // PanningRatio 1 and ratio base 1 give 200 − 50 = 150.
                    ScrollToHorizontalOffset(_panningInfo.GetStartHorizontalOffset() - Math.Round(PanningRatio * cumulativeOriginal / _panningInfo.GetHorizontalRatioBase()));
                }

                _panningInfo.SetAccumulatedTranslation(new Vector(adjustedOffset, _panningInfo.GetAccumulatedTranslation().Y));
            }
            else
            {
                if (!DoubleUtil.AreClose(deltaOriginal, 0.0))
                {
                    ScrollToVerticalOffset(_panningInfo.GetStartVerticalOffset() - Math.Round(PanningRatio * cumulativeOriginal / _panningInfo.GetVerticalRatioBase()));
                }

                _panningInfo.SetAccumulatedTranslation(new Vector(_panningInfo.GetAccumulatedTranslation().X, adjustedOffset));
            }
        }

        /// <summary>
        /// True only when at least 100 ms have passed since the inertia stamp and the overshoot on
        /// either axis has reached 50 px. With no stamp (0), the time is measured from tick 0.
        /// </summary>
        private bool IsPastInertialLimit()
        {
            if (Math.Abs(Environment.TickCount - _panningInfo.GetInertiaStartTime()) < 100)
            {
                return false;
            }
            return (DoubleUtil.GreaterThanOrClose(Math.Abs(_panningInfo.GetAccumulatedTranslation().X), 50.0) || DoubleUtil.GreaterThanOrClose(Math.Abs(_panningInfo.GetAccumulatedTranslation().Y), 50.0));
        }

        /// <summary>
        /// Returns true when the cumulative movement leaves a 3 px dead zone in a direction the
        /// mode allows. It sets cancelManipulation when the mode is None, or when a First mode sees
        /// movement mainly along the other axis. For HorizontalFirst, (10, 4) returns true, (2, 10)
        /// sets cancel, and (2, 2) returns false without cancelling, so tracking continues.
        /// </summary>
        private bool CheckIfNotPanning(Vector cumulativeManipulation, out bool cancelManipulation)
        {
            cancelManipulation = false;
            PanningMode mode = _panningInfo.PanningMode;
            if (mode == PanningMode.None)
            {
                cancelManipulation = true;

                return false;
            }

            // A simple dead zone for keeping the tracking.
            bool deltaXSignificant = DoubleUtil.GreaterThan(Math.Abs(cumulativeManipulation.X), 3.0);
            bool deltaYSignificant = DoubleUtil.GreaterThan(Math.Abs(cumulativeManipulation.Y), 3.0);

            if ((mode == PanningMode.Both && (deltaXSignificant || deltaYSignificant)) ||
                (mode == PanningMode.HorizontalOnly && deltaXSignificant) ||
                (mode == PanningMode.VerticalOnly && deltaYSignificant))
            {
                return true;
            }
            else if (mode == PanningMode.HorizontalFirst)
            {
                bool isHorizontal = DoubleUtil.GreaterThanOrClose(Math.Abs(cumulativeManipulation.X), Math.Abs(cumulativeManipulation.Y));
                if (deltaXSignificant && isHorizontal)
                {
                    return true;
                }
                else if (deltaYSignificant)
                {
                    cancelManipulation = true;

                    return false;
                }
            }
            else if (mode == PanningMode.VerticalFirst)
            {
                bool isVertical = DoubleUtil.GreaterThanOrClose(Math.Abs(cumulativeManipulation.Y), Math.Abs(cumulativeManipulation.X));
                if (deltaYSignificant && isVertical)
                {
                    return true;
                }
                else if (deltaXSignificant)
                {
                    cancelManipulation = true;

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Inertia is cancelled for a manipulation that never started panning, unless
        /// ForceNextManipulationComplete is set; otherwise PanningDeceleration sets its
        /// deceleration.
        /// </summary>
        protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e)
        {
            if (_panningInfo != null)
            {
                if ((!_panningInfo.IsPanning) && (!ForceNextManipulationComplete))
                {
                    e.Cancel();
                    _panningInfo = null;
                }
                else
                {
                    e.TranslationBehavior.DesiredDeceleration = PanningDeceleration;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// An inertial completion that is still moving and not yet past the overshoot limit sets
        /// ForceNextManipulationComplete. Otherwise the flag is cleared, and a non-inertial
        /// manipulation that never panned is cancelled. Whenever panning state exists, it is
        /// dropped and CompleteScrollManipulation is reset.
        /// </summary>
        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            if (_panningInfo != null)
            {
                if (!e.IsInertial || !CompleteScrollManipulation)
                {
                    if (e.IsInertial &&
                        !DoubleUtil.AreClose(e.FinalVelocities.LinearVelocity, new Vector()) &&
                        !IsPastInertialLimit())
                    {
                        ForceNextManipulationComplete = true;
                    }
                    else
                    {
                        if (!e.IsInertial && !_panningInfo.IsPanning && !ForceNextManipulationComplete)
                        {
                            e.Cancel();
                        }

                        ForceNextManipulationComplete = false;
                    }
                }

                _panningInfo = null;

                CompleteScrollManipulation = false;

                e.Handled = true;
            }
        }

        #endregion Touch

        #region Mouse scrolling and panning
        /// <summary>
        /// Wheel scrolling and wheel zooming are on by default; OnMouseWheel reads whichever one
        /// matches ZoomMode.
        /// </summary>
        public bool HandlesMouseWheelScrolling
        {
            get { return (_flags & ScrollViewFlags.HandlesMouseWheelScrolling) == ScrollViewFlags.HandlesMouseWheelScrolling; }
            set { SetFlag(ScrollViewFlags.HandlesMouseWheelScrolling, value); }
        }

        public bool HandlesMouseWheelZooming
        {
            get { return (_flags & ScrollViewFlags.HandlesMouseWheelZooming) == ScrollViewFlags.HandlesMouseWheelZooming; }
            set { SetFlag(ScrollViewFlags.HandlesMouseWheelZooming, value); }
        }

        /// <summary>
        /// Off by default. When on, a left-button drag pans the view instead of going to the base
        /// handlers.
        /// </summary>
        public bool HandlesMouseScrolling
        {
            get { return (_flags & ScrollViewFlags.HandlesMouseScrolling) == ScrollViewFlags.HandlesMouseScrolling; }
            set { SetFlag(ScrollViewFlags.HandlesMouseScrolling, value); }
        }

        private void SetFlag(ScrollViewFlags flag, bool value)
        {
            if (value)
            {
                _flags |= flag;
            }
            else
            {
                _flags &= ~flag;
            }
        }

        #endregion Mouse scrolling and panning

        #region Layout and manipulation flags

        /// <summary>
        /// Set by an arrange that left measure dirty, and cleared by the next arrange or by a
        /// measure after arrange is no longer pending.
        /// </summary>
        private bool InvalidatedMeasureFromArrange
        {
            get { return (_flags & ScrollViewFlags.InvalidatedMeasureFromArrange) == ScrollViewFlags.InvalidatedMeasureFromArrange; }
            set { SetFlag(ScrollViewFlags.InvalidatedMeasureFromArrange, value); }
        }

        /// <summary>
        /// Carried from one manipulation's completion into the next manipulation's inertia and
        /// completion handling.
        /// </summary>
        private bool ForceNextManipulationComplete
        {
            get { return (_flags & ScrollViewFlags.ForceNextManipulationComplete) == ScrollViewFlags.ForceNextManipulationComplete; }
            set { SetFlag(ScrollViewFlags.ForceNextManipulationComplete, value); }
        }

        private bool ManipulationBindingsInitialized
        {
            get { return (_flags & ScrollViewFlags.ManipulationBindingsInitialized) == ScrollViewFlags.ManipulationBindingsInitialized; }
            set { SetFlag(ScrollViewFlags.ManipulationBindingsInitialized, value); }
        }

        /// <summary>
        /// Set by any executed command and cleared when a manipulation starts or completes.
        /// </summary>
        private bool CompleteScrollManipulation
        {
            get { return (_flags & ScrollViewFlags.CompleteScrollManipulation) == ScrollViewFlags.CompleteScrollManipulation; }
            set { SetFlag(ScrollViewFlags.CompleteScrollManipulation, value); }
        }

        internal bool IsMeasureRequested()
        {
            return (_flags & ScrollViewFlags.MeasureRequested) == ScrollViewFlags.MeasureRequested;
        }

        /// <summary>
        /// Cleared at the start of MeasureOverride and set before each extra child measure.
        /// </summary>
        internal void SetMeasureRequested(bool value)
        {
            SetFlag(ScrollViewFlags.MeasureRequested, value);
        }

        internal bool IsMeasuringScrollBars()
        {
            return (_flags & ScrollViewFlags.MeasuringScrollBars) == ScrollViewFlags.MeasuringScrollBars;
        }

        internal void SetMeasuringScrollBars(bool value)
        {
            SetFlag(ScrollViewFlags.MeasuringScrollBars, value);
        }

        internal bool IsArrangingScrollBars()
        {
            return (_flags & ScrollViewFlags.ArrangingScrollBars) == ScrollViewFlags.ArrangingScrollBars;
        }

        internal void SetArrangingScrollBars(bool value)
        {
            SetFlag(ScrollViewFlags.ArrangingScrollBars, value);
        }

        internal bool IsScrollBarLayoutPass()
        {
            return (_flags & ScrollViewFlags.ScrollBarLayoutPass) == ScrollViewFlags.ScrollBarLayoutPass;
        }

        internal void SetScrollBarLayoutPass(bool value)
        {
            SetFlag(ScrollViewFlags.ScrollBarLayoutPass, value);
        }
        #endregion Layout and manipulation flags
    }
}

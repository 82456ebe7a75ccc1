/*
 * Drags elements marked with AllowDrag and drops them onto elements marked with AllowDrop or
 * implementing IDropTarget, all through static state shared by the whole application. Entering a
 * drag element hooks its mouse events. A press followed by a move of more than 3 units asks the
 * source, through DragQueryEvent or IDragSource, whether it may be dragged. Once it may, a cover
 * Grid on the root captures the mouse and hosts the drag cue. On each move the cover hit tests for
 * targets, queries them, and raises info events; button-up completes or cancels the drag, and
 * Escape cancels it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls;

public static class DragAndDropManager
{
    /// <summary>
    /// The AllowDrag element under the pointer; it carries MouseMove/MouseLeave handlers and
    /// becomes Options.Source when a drag starts.
    /// </summary>
    private static FrameworkElement s_trackedPart;

    /// <summary>
    /// The innermost element from the mouse event's OriginalSource; button down/up handlers are
    /// attached here, not on s_trackedPart.
    /// </summary>
    private static FrameworkElement s_OriginalSource;

    /// <summary>
    /// Press position relative to s_OriginalSource.
    /// </summary>
    private static Point s_startMousePoint;

    /// <summary>
    /// Press position relative to RootVisual; TryStartDrag measures the 3-unit threshold from it
    /// and it becomes Options.MouseClickPoint.
    /// </summary>
    private static Point s_originalMouseDownPoint;

    /// <summary>
    /// Last destination that accepted the drop; it gets a DropImpossible notification when the
    /// pointer leaves it or the drag ends.
    /// </summary>
    private static FrameworkElement s_lastDropTarget;

    /// <summary>
    /// Cleared by SetRootVisual, so the next StartDrag runs InitializeCover again on the new root.
    /// </summary>
    private static bool s_isDragVisualInitialized;

    private static bool s_isDragging;

    /// <summary>
    /// Found by InitializeCover; IsDragging and the capture calls dereference it, so StartDrag
    /// initializes the cover before setting IsDragging.
    /// </summary>
    private static Grid s_coverGrid;

    /// <summary>
    /// Reused buffer filled by MyHitTestResult and cleared at the start of each FindDropTargets.
    /// </summary>
    private static List<DependencyObject> s_hitTestResults = new List<DependencyObject>();

    /// <summary>
    /// Set when a drag starts so the matching button-up is not treated as a click on the item.
    /// </summary>
    private static bool s_dragStarted;

    /// <summary>
    /// Turning this on subscribes only MouseEnter; the other handlers are attached lazily once the
    /// pointer enters.
    /// </summary>
    public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached("AllowDrag", typeof(bool), typeof(DragAndDropManager), new PropertyMetadata(false, OnDragPropertyChanged));

    /// <summary>
    /// Read by FindDropTargets during hit testing; its change callback does nothing.
    /// </summary>
    public static readonly DependencyProperty AllowDropProperty = DependencyProperty.RegisterAttached("AllowDrop", typeof(bool), typeof(DragAndDropManager), new PropertyMetadata(false, OnDropPropertyChanged));

    public static event EventHandler<DragDropEventArgs> DragInfoEvent;

    public static event EventHandler<DragDropEventArgs> DropInfoEvent;

    /// <summary>
    /// Handlers may set QueryResult; a non-null answer overrides the source's IDragSource.CanDrag.
    /// </summary>
    public static event EventHandler<DragDropQueryEventArgs> DragQueryEvent;

    public static event EventHandler<DragDropQueryEventArgs> DropQueryEvent;

    /// <summary>
    /// Raised on both press and release of LeftCtrl, but only after InitializeCover has hooked the
    /// root key events.
    /// </summary>
    public static event EventHandler ControlKeyChanged;

    /// <summary>
    /// Replaced with a fresh instance on every press in OnTrackedPartMouseLeftButtonDown.
    /// </summary>
    public static DragDropOptions Options { get; set; }

    /// <summary>
    /// When false, FindDropTargets skips collecting ScrollViewer and ScrollView hits.
    /// </summary>
    public static bool AutoBringIntoView { get; set; }

    /// <summary>
    /// A Transparent background makes the cover Grid hit-testable over the whole root, so it
    /// receives every mouse event during a drag. A null background lets input pass through to the
    /// controls below it again.
    /// </summary>
    public static bool IsDragging
    {
        get
        {
            return s_isDragging;
        }
        set
        {
            s_isDragging = value;
            if (value)
            {
                s_coverGrid.Background = new SolidColorBrush(Colors.Transparent);
                Mouse.OverrideCursor = ToolCursors.Grabbing;
            }
            else
            {
                s_coverGrid.Background = null;
                Mouse.OverrideCursor = null;
            }
        }
    }

    /// <summary>
    /// Set on press and cleared on release or reset; TryStartDrag is only attempted while it is
    /// true.
    /// </summary>
    public static bool IsMouseDown { get; set; }

    public static bool GetAllowDrag(DependencyObject obj)
    {
        return (bool)obj.GetValue(AllowDragProperty);
    }

    public static void SetAllowDrag(DependencyObject obj, bool value)
    {
        obj.SetValue(AllowDragProperty, value);
    }

    private static void OnDragPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        UIElement element = d as UIElement;
        if ((bool)e.NewValue)
        {
            // Attaching only MouseEnter keeps unhovered drag elements free of move and button
            // handlers.
            element.MouseEnter += OnDragElementMouseEnter;
        }
        else
        {
            element.MouseEnter -= OnDragElementMouseEnter;
        }
    }

    public static bool GetAllowDrop(DependencyObject obj)
    {
        return (bool)obj.GetValue(AllowDropProperty);
    }

    public static void SetAllowDrop(DependencyObject obj, bool value)
    {
        obj.SetValue(AllowDropProperty, value);
    }

    private static void OnDropPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    public static UIElement RootVisual
    {
        get;
        set;
    }

    /// <summary>
    /// Setting a new root forces the cover and key handlers to be looked up again on the next drag.
    /// </summary>
    public static void SetRootVisual(UIElement rootVisual)
    {
        RootVisual = rootVisual;
        s_isDragVisualInitialized = false;
    }

    static DragAndDropManager()
    {
        Options = new DragDropOptions();
        AutoBringIntoView = true;
        // Runs on first use of the class, so Application.Current and its MainWindow must already
        // exist then.
        RootVisual = Application.Current.MainWindow;
    }

    private static void OnRootKeyDown(object sender, KeyEventArgs e)
    {
        // While dragging, every key event is marked handled so controls underneath do not react;
        // Escape additionally cancels.
        if (IsDragging)
        {
            if (e.Key == Key.Escape)
            {
                CancelDrag();
            }
            e.Handled = true;
        }
        if (e.Key == Key.LeftCtrl && DragAndDropManager.ControlKeyChanged != null)
        {
            DragAndDropManager.ControlKeyChanged(sender, EventArgs.Empty);
        }
    }

    private static void OnRootKeyUp(object sender, KeyEventArgs e)
    {
        if (IsDragging)
        {
            e.Handled = true;
        }
        if (e.Key == Key.LeftCtrl && DragAndDropManager.ControlKeyChanged != null)
        {
            DragAndDropManager.ControlKeyChanged(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The last target is left first, so it sees DropImpossible. The source then gets DragCancel
    /// with DataObject already cleared. Status returns to None before the cover releases capture
    /// and tracking is torn down.
    /// </summary>
    private static void CancelDrag()
    {
        IsDragging = false;
        LeaveLastDropTarget();
        Options.DataObject = null;
        Options.Status = DragStatus.DragCancel;
        RaiseDragInfo();
        Options.Status = DragStatus.None;
        s_coverGrid.ReleaseMouseCapture();
        ResetTracking();
    }

    /// <summary>
    /// The source is told DragComplete before the destination gets DropComplete. Both read the same
    /// Options, so the destination still sees the source's DataObject.
    /// </summary>
    private static void CompleteDrop()
    {
        Options.Status = DragStatus.DragComplete;
        RaiseDragInfo();
        Options.Status = DragStatus.DropComplete;
        RaiseDropInfo();
        IsDragging = false;
        s_coverGrid.ReleaseMouseCapture();
        Options.Status = DragStatus.None;
        ResetTracking();
    }

    private static void InitializeCover()
    {
        s_isDragVisualInitialized = true;
        UIElement rootElement = RootVisual as FrameworkElement;
        // The root may be a Grid, a UserControl whose Content is a Grid, or a Window whose Content
        // is a Grid; any other root throws.
        Grid grid = RootVisual as Grid;
        if (grid == null)
        {
            if (RootVisual is UserControl)
            {
                grid = ((UserControl)RootVisual).Content as Grid;
            }
            else
            {
                if (!(RootVisual is Window))
                {
                    throw new NotImplementedException("DragAndDropManager cannot find Grid from RootVisual");
                }
                grid = ((Window)RootVisual).Content as Grid;
            }
        }
        // The cover must be the last child of that Grid so it draws over everything. It is only
        // taken if its Name is "CoverRectangle"; otherwise s_coverGrid keeps its previous value.
        grid = grid.Children[^1] as Grid;
        if (grid.Name == "CoverRectangle")
        {
            s_coverGrid = grid;
            s_coverGrid.MouseMove += OnCoverMouseMove;
            s_coverGrid.MouseLeftButtonUp += OnCoverMouseLeftButtonUp;
        }
        rootElement.KeyDown += OnRootKeyDown;
        rootElement.KeyUp += OnRootKeyUp;
    }

    /// <summary>
    /// Returning Continue collects every visual under the point, topmost first, instead of stopping
    /// at the first hit.
    /// </summary>
    public static HitTestResultBehavior MyHitTestResult(HitTestResult result)
    {
        s_hitTestResults.Add(result.VisualHit);
        return HitTestResultBehavior.Continue;
    }

    /// <summary>
    /// Walks up the visual tree recursively and returns the first ancestor assignable to T. The
    /// starting element is never returned, and the result is null once the root is passed.
    /// </summary>
    public static T FindParent<T>(DependencyObject from) where T : class
    {
        T result = null;
        DependencyObject parent = VisualTreeHelper.GetParent(from);
        switch (parent)
        {
            case T t:
                result = t as T;
                break;
            default:
                if (parent != null)
                {
                    result = FindParent<T>(parent);
                }
                break;
        }
        return result;
    }

    private static void FindDropTargets(out IList<FrameworkElement> dropTargets, out IList<ScrollViewer> scrollViewers, out IList<ScrollView> scrollViews)
    {
        List<Visual> list = new List<Visual>();
        s_hitTestResults.Clear();
        // CurrentDragPoint is relative to RootVisual, but the hit test runs on the main window, so
        // the point is transformed into window coordinates first.
        PointHitTestParameters hitTestParameters = new PointHitTestParameters(RootVisual.TransformToVisual(Application.Current.MainWindow).Transform(Options.CurrentDragPoint));
        VisualTreeHelper.HitTest(Application.Current.MainWindow, null, MyHitTestResult, hitTestParameters);
        if (s_hitTestResults.Count > 0)
        {
            foreach (DependencyObject hit in s_hitTestResults)
            {
                if (hit is Visual visual && visual is UIElement)
                {
                    list.Add(visual);
                }
            }
        }
        List<FrameworkElement> targets = new List<FrameworkElement>(4);
        scrollViewers = new List<ScrollViewer>(3);
        scrollViews = new List<ScrollView>(3);
        foreach (Visual item in list)
        {
            FrameworkElement frameworkElement = item as FrameworkElement;
            if (frameworkElement != null)
            {
                // Climbs to the outermost templated parent so that a hit on a template part counts
                // for the control that owns the template, where AllowDrop is set.
                while (frameworkElement.TemplatedParent != null)
                {
                    frameworkElement = frameworkElement.TemplatedParent as FrameworkElement;
                }
            }
            if (frameworkElement == null)
            {
                continue;
            }
            // Targets keep hit order, topmost first. Several hits inside one templated control add
            // that control more than once.
            if (GetAllowDrop(frameworkElement) || frameworkElement is IDropTarget)
            {
                targets.Add(frameworkElement);
            }
            if (!AutoBringIntoView)
            {
                continue;
            }
            if (frameworkElement is ScrollViewer scrollViewer)
            {
                scrollViewers.Add(scrollViewer);
                continue;
            }
            ScrollView scrollView = frameworkElement as ScrollView;
            if (scrollView != null)
            {
                scrollViews.Add(scrollView);
            }
        }
        dropTargets = targets;
    }

    /// <summary>
    /// Returns null when there is no source or nobody answers; callers compare with true, so null
    /// means no.
    /// </summary>
    private static bool? QueryCanDrag()
    {
        if (Options.Source != null)
        {
            DragDropQueryEventArgs dragDropQueryEventArgs = new DragDropQueryEventArgs(Options);
            if (DragQueryEvent != null)
            {
                DragQueryEvent(Options.Source, dragDropQueryEventArgs);
            }
            bool? queryResult = dragDropQueryEventArgs.QueryResult;
            if (queryResult.HasValue)
            {
                return dragDropQueryEventArgs.QueryResult;
            }
            if (Options.Source is IDragSource dragSource)
            {
                return dragSource.CanDrag(Options);
            }
        }
        return null;
    }

    private static bool? QueryCanDrop()
    {
        if (Options.Destination != null)
        {
            DragDropQueryEventArgs dragDropQueryEventArgs = new DragDropQueryEventArgs(Options);
            if (DropQueryEvent != null)
            {
                DropQueryEvent(Options.Destination, dragDropQueryEventArgs);
            }
            bool? queryResult = dragDropQueryEventArgs.QueryResult;
            if (queryResult.HasValue)
            {
                return dragDropQueryEventArgs.QueryResult;
            }
            if (Options.Destination is IDropTarget dropTarget)
            {
                return dropTarget.CanDrop(Options);
            }
        }
        return null;
    }

    /// <summary>
    /// Event subscribers are notified before the source's own IDragSource handler, and both receive
    /// the same Options.
    /// </summary>
    private static void RaiseDragInfo()
    {
        if (Options.Source != null)
        {
            if (DragInfoEvent != null)
            {
                DragInfoEvent(Options.Source, new DragDropEventArgs(Options));
            }
            if (Options.Source is IDragSource dragSource)
            {
                dragSource.OnDragInfo(Options);
            }
        }
    }

    private static void RaiseDropInfo()
    {
        if (Options.Destination != null)
        {
            if (DropInfoEvent != null)
            {
                DropInfoEvent(Options.Destination, new DragDropEventArgs(Options));
            }
            if (Options.Destination is IDropTarget dropTarget)
            {
                dropTarget.OnDropInfo(Options);
            }
        }
    }

    private static void UpdateDragCuePosition()
    {
        if (!(Options.DragCue == null))
        {
            // The cue is fully opaque only over an accepting target and faded to 0.35 elsewhere.
            Options.DragCue.Opacity = ((Options.Status == DragStatus.DropPossible) ? 1.0 : 0.35);
            // Centres the cue on the pointer: a 40x20 cue at (100,50) is translated to (80,40).
            Options.DragCue.RenderTransform = new TranslateTransform
            {
                X = Options.CurrentDragPoint.X - Options.DragCue.Width * 0.5,
                Y = Options.CurrentDragPoint.Y - Options.DragCue.Height * 0.5
            };
        }
    }

    private static void HandleDragMove(MouseEventArgs e)
    {
        // Targets are tried topmost first. A target must answer the destination query and then the
        // source must answer the source query. The first target passing both wins and the loop
        // stops.
        DragStatus previousStatus = Options.Status;
        Options.CurrentDragPoint = e.GetPosition(RootVisual);
        UpdateDragCuePosition();
        FindDropTargets(out var dropTargets, out var _, out var _);
        bool dropAccepted = false;
        foreach (FrameworkElement item in dropTargets)
        {
            Options.Status = DragStatus.DropDestinationQuery;
            Options.Destination = item;
            if (QueryCanDrop() == true)
            {
                Options.Status = DragStatus.DropSourceQuery;
                if (QueryCanDrag() == true)
                {
                    Options.Status = DragStatus.DropPossible;
                    RaiseDropInfo();
                    RaiseDragInfo();
                    UpdateLastDropTarget();
                    dropAccepted = true;
                    break;
                }
            }
            // A rejected target leaves Status at DropImpossible. The previous target is left
            // unless the last move already ended as DropImpossible.
            Options.Status = DragStatus.DropImpossible;
            if (previousStatus != DragStatus.DropImpossible)
            {
                ClearDropTarget();
            }
        }
        // Also runs when the hit test found no targets at all, so the previous target always gets
        // its leave notification.
        if (!dropAccepted)
        {
            ClearDropTarget();
        }
    }

    /// <summary>
    /// Destination briefly points at the old target so that both it and the source are told
    /// DropImpossible about it. The current destination is restored afterwards.
    /// </summary>
    private static void LeaveLastDropTarget()
    {
        if (!(s_lastDropTarget == null))
        {
            Options.Status = DragStatus.DropImpossible;
            FrameworkElement destination = Options.Destination;
            Options.Destination = s_lastDropTarget;
            RaiseDropInfo();
            RaiseDragInfo();
            Options.Destination = destination;
            s_lastDropTarget = null;
        }
    }

    /// <summary>
    /// Runs after the new target was told DropPossible, so when moving straight between accepting
    /// targets the new one is notified before the old one is left.
    /// </summary>
    private static void UpdateLastDropTarget()
    {
        if (Options.Destination != s_lastDropTarget && s_lastDropTarget != null)
        {
            LeaveLastDropTarget();
        }
        s_lastDropTarget = Options.Destination;
    }

    private static void ClearDropTarget()
    {
        LeaveLastDropTarget();
    }

    private static void OnCoverMouseMove(object sender, MouseEventArgs e)
    {
        HandleDragMove(e);
    }

    /// <summary>
    /// A release completes the drop only if the last move ended as DropPossible; any other status
    /// cancels.
    /// </summary>
    private static void OnCoverMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (Options.Status != DragStatus.DropPossible)
        {
            CancelDrag();
        }
        else
        {
            CompleteDrop();
        }
    }

    /// <summary>
    /// Detaches every tracking handler, removes the drag cue and tooltip from the cover, and
    /// forgets the source and last target.
    /// </summary>
    private static void ResetTracking()
    {
        if (s_trackedPart != null)
        {
            s_trackedPart.MouseMove -= OnTrackedPartMouseMove;
            s_trackedPart.MouseLeave -= OnTrackedPartMouseLeave;
        }
        s_trackedPart = null;
        if (s_OriginalSource != null)
        {
            s_OriginalSource.MouseLeftButtonDown -= OnTrackedPartMouseLeftButtonDown;
            s_OriginalSource.MouseLeftButtonUp -= OnTrackedPartMouseLeftButtonUp;
        }
        if (Options.DragCue != null)
        {
            s_coverGrid.Children.Remove(Options.DragCue);
            if (Options.ToolTip != null)
            {
                s_coverGrid.Children.Remove(Options.ToolTip);
            }
        }
        s_OriginalSource = null;
        s_lastDropTarget = null;
        IsMouseDown = false;
    }

    /// <summary>
    /// Entering a new drag element drops all tracking of the previous one, so the second check
    /// below is always true.
    /// </summary>
    private static void OnDragElementMouseEnter(object sender, MouseEventArgs e)
    {
        if (s_trackedPart != null)
        {
            ResetTracking();
        }
        if (s_trackedPart == null)
        {
            s_trackedPart = sender as FrameworkElement;
            s_trackedPart.MouseMove += OnTrackedPartMouseMove;
            s_trackedPart.MouseLeave += OnTrackedPartMouseLeave;
            TrackOriginalSource(e);
        }
    }

    /// <summary>
    /// During a drag the cover holds capture and the drag continues, so leaving the element must
    /// not reset tracking.
    /// </summary>
    private static void OnTrackedPartMouseLeave(object sender, MouseEventArgs e)
    {
        if (!IsDragging)
        {
            ResetTracking();
        }
    }

    private static void OnTrackedPartMouseMove(object sender, MouseEventArgs e)
    {
        if (!IsDragging)
        {
            // Keeps the button handlers on whatever element the pointer is over inside the tracked
            // part.
            TrackOriginalSource(e);
            if (IsMouseDown && !IsDragging)
            {
                TryStartDrag(e);
            }
        }
    }

    private static void TryStartDrag(MouseEventArgs e)
    {
        if (IsDragging)
        {
            return;
        }
        Point position = e.GetPosition(RootVisual);
        // A drag begins only after the pointer moves more than 3 units on either axis. A press at
        // (10,10) moving to (12,14) has dy=4, so the source is queried.
        if (!(Math.Abs(s_originalMouseDownPoint.X - position.X) <= 3.0) || !(Math.Abs(s_originalMouseDownPoint.Y - position.Y) <= 3.0))
        {
            Options.CurrentDragPoint = e.GetPosition(RootVisual);
            Options.MouseClickPoint = s_originalMouseDownPoint;
            Options.Source = s_trackedPart;
            Options.Status = DragStatus.DragQuery;
            // The source must answer true explicitly; null or false leaves the press as a possible
            // click.
            if (QueryCanDrag() == true)
            {
                StartDrag();
            }
        }
    }

    private static void StartDrag()
    {
        if (!s_isDragVisualInitialized)
        {
            InitializeCover();
        }
        s_dragStarted = true;
        IsDragging = true;
        // Capture can fail while the tracked part still holds the capture taken on press; it is
        // released and the capture retried.
        if (!s_coverGrid.CaptureMouse())
        {
            s_trackedPart.ReleaseMouseCapture();
            s_coverGrid.CaptureMouse();
        }
        // In DragVisualQuery the source may set DragCue and ToolTip during RaiseDragInfo before
        // the wrapper is built.
        Options.Status = DragStatus.DragVisualQuery;
        RaiseDragInfo();
        // The wrapper is not hit-testable, so hit tests see the targets below it. Top-left
        // alignment makes the translate relative to the cover's origin. Its size covers cue and
        // tooltip plus margin: a 40x20 cue with a 60x16 tooltip at margin (10,22) gives 70x38.
        Grid grid = new Grid();
        grid.IsHitTestVisible = false;
        grid.HorizontalAlignment = HorizontalAlignment.Left;
        grid.VerticalAlignment = VerticalAlignment.Top;
        if (Options.DragCue != null)
        {
            grid.Width = Options.DragCue.Width;
            grid.Height = Options.DragCue.Height;
            grid.Children.Add(Options.DragCue);
            if (Options.ToolTip != null)
            {
                grid.Children.Add(Options.ToolTip);
                grid.Width = Math.Max(grid.Width, Options.ToolTip.Width + Options.ToolTip.Margin.Left);
                grid.Height = Math.Max(grid.Height, Options.ToolTip.Height + Options.ToolTip.Margin.Top);
            }
        }
        // DragCue now refers to the wrapper, so later positioning moves cue and tooltip together;
        // without a cue it is an empty grid.
        Options.DragCue = grid;
        s_coverGrid.Children.Add(grid);
        UpdateDragCuePosition();
        Options.Status = DragStatus.DragInProgress;
    }

    private static void TrackOriginalSource(MouseEventArgs e)
    {
        // When the original source changes, the first call only detaches the old element and
        // returns; the new one is attached on the next move.
        if (e.OriginalSource == s_OriginalSource)
        {
            return;
        }
        if (s_OriginalSource != null)
        {
            s_OriginalSource.MouseLeftButtonDown -= OnTrackedPartMouseLeftButtonDown;
            s_OriginalSource.MouseLeftButtonUp -= OnTrackedPartMouseLeftButtonUp;
            s_OriginalSource = null;
            return;
        }
        s_OriginalSource = e.OriginalSource as FrameworkElement;
        if (s_OriginalSource != null)
        {
            s_OriginalSource.MouseLeftButtonUp += OnTrackedPartMouseLeftButtonUp;
            s_OriginalSource.MouseLeftButtonDown += OnTrackedPartMouseLeftButtonDown;
        }
    }

    private static DragDropOptions CreateOptions()
    {
        return new DragDropOptions();
    }

    private static void OnTrackedPartMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement child)
        {
            // Presses whose element has a Button as logical or visual parent are ignored, so the
            // button keeps its click.
            if (child.Parent is Button)
            {
                return;
            }
            if (VisualTreeHelper.GetParent(child) is Button)
            {
                return;
            }
        }
        IsMouseDown = true;
        s_dragStarted = false;
        s_originalMouseDownPoint = e.GetPosition(RootVisual);
        s_startMousePoint = e.GetPosition(s_OriginalSource);
        // Every press starts with fresh Options, discarding anything from a previous drag.
        Options = CreateOptions();
        Options.CurrentDragPoint = s_originalMouseDownPoint;
        if (!e.Handled)
        {
            Console.WriteLine("OnTrackedPartMouseLeftButtonDown !e.Handled");
            // A ListBoxItem press is marked handled so the list does not select on press;
            // selection happens on release instead.
            if (s_trackedPart is ListBoxItem)
            {
                e.Handled = true;
            }
        }
        (sender as FrameworkElement).CaptureMouse();
    }

    private static void OnTrackedPartMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // A release that ends a drag is not a click, so only the flag is cleared.
        if (s_dragStarted)
        {
            s_dragStarted = false;
        }
        else if (s_trackedPart is SelectorItem selector)
        {
            SharedHelpers.GetAncestorOfType<ListViewBase>(VisualTreeHelper.GetParent(s_trackedPart))?.HandleItemClicked(selector, MouseButton.Left);
        }
        else if (Keyboard.Modifiers == ModifierKeys.None && s_trackedPart is ListBoxItem listBoxItem)
        {
            // A ListBoxItem without modifier keys is selected by setting its content as the
            // ancestor ListBox's SelectedItem.
            ListBox listBox = SharedHelpers.GetAncestorOfType<ListBox>(VisualTreeHelper.GetParent(s_trackedPart));
            if (listBox != null)
            {
                listBox.SelectedItem = listBoxItem.Content;
            }
        }
        (sender as FrameworkElement).ReleaseMouseCapture();
        IsMouseDown = false;
    }
}

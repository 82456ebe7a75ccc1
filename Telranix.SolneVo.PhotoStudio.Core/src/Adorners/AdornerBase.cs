/*
 * Base class for WPF adorners on a SceneView. It builds a set of shared pens whose thickness is
 * divided by the view's zoom factor, and it re-derives them whenever the view reports a ZoomFactor
 * change through a weak PropertyChanged subscription. Derived classes supply ToolManager and
 * ZoomFactor, and they react to tool switches and zoom through virtual hooks. They either draw
 * with the Draw helpers or return an outline from OnBuildFeedback, which OnRender caches in
 * Feedback and strokes as a white line over a shadow. Elements placed in Children become visual
 * children laid out at the adorner's origin, and Dispose must run to detach the tool-change
 * handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;

namespace Telranix.SolneVo.PhotoStudio.Core.Adorners;

/// <summary>
/// Implements IWeakEventListener so that PropertyChangedEventManager can deliver the View's
/// ZoomFactor changes to ReceiveWeakEvent without the View keeping the adorner alive.
/// </summary>
public abstract class AdornerBase : Adorner, INotifyPropertyChanged, IDisposable, IWeakEventListener {

    #region Initialization

    /// <summary>
    /// ZoomFactor and ToolManager are abstract and are read here, before a derived constructor's
    /// body has run, so their overrides must not depend on fields that constructor sets.
    /// </summary>
    public AdornerBase(SceneView view, UIElement adornedElement)
        : base(adornedElement) {
        View = view;
        // With hit testing off, pointer input passes through the adorner to the scene under it.
        IsHitTestVisible = false;
        SnapsToDevicePixels = true;

        ReparentingDashPen = new Pen {
            Thickness = 5,
            Brush = Brushes.Green,
            DashStyle = new DashStyle(new double[] { 3, 3 }, 0)
        };

        // Each thickness from here on is a multiple of InvZoomFactor, so a stroke magnified by the
        // zoom factor comes out at its base width: at ZoomFactor 2, WhitePen is 0.5 units and the
        // shadow pens are 1.5.
        ActiveContainerPen = new Pen(new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0x00)), 5 * InvZoomFactor);
        var selectionBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x33, 0x99, 0xFF));
        // The selection brush is frozen and shared by four pens, while the pens themselves stay
        // unfrozen so their Thickness can be changed on zoom.
        selectionBrush.Freeze();
        SelectionPen = new Pen(selectionBrush, InvZoomFactor);
        SelectionDashedPen = new Pen(selectionBrush, InvZoomFactor) {
            DashStyle = new DashStyle(new double[] { 6 }, 0)
        };
        PrimarySelectionPen = new Pen(selectionBrush, 3 * InvZoomFactor);

        BoldWhitePen = new Pen(Brushes.White, 2 * InvZoomFactor);
        WhitePen = new Pen(Brushes.White, InvZoomFactor);
        BlackPen = new Pen(Brushes.Black, InvZoomFactor);
        GrayTransparentPen = new Pen(new SolidColorBrush(Color.FromArgb(64, 0, 0, 0)), InvZoomFactor);
        WhitePenShadow = new Pen(new SolidColorBrush(Color.FromArgb(192, 0, 0, 0)), 3 * InvZoomFactor);
        BlackPenShadow = new Pen(new SolidColorBrush(Color.FromArgb(192, 0, 0, 0)), 3 * InvZoomFactor);

        // WPF dash lengths are multiples of pen thickness. WhiteDashedPen's 12 at thickness 1,
        // WhiteDashedPenShadow's 4 at thickness 3 and BoldWhiteDashedPen's 6 at thickness 2 all
        // give 12-unit dashes, so a dashed line and its shadow line up.
        WhiteDashedPen = new Pen(Brushes.White, InvZoomFactor) {
            DashStyle = new DashStyle(new double[] { 12 }, 0)
        };

        BoldWhiteDashedPen = new Pen(Brushes.White, 2 * InvZoomFactor) {
            DashStyle = new DashStyle(new double[] { 6 }, 0)
        };

        WhiteDashedPenShadow = new Pen(new SolidColorBrush(Color.FromArgb(192, 0, 0, 0)), 3 * InvZoomFactor) {
            DashStyle = new DashStyle(new double[] { 4 }, 0)
        };

        // The dot pens use a zero-length dash, so only the dash cap shows. Gaps of 6 at thickness
        // 1, 2 at thickness 3 and 3 at thickness 2 all space the dots 6 units apart.
        WhiteDotPen = new Pen(Brushes.White, InvZoomFactor) {
            DashStyle = new DashStyle(new double[] { 0, 6 }, 0)
        };

        BoldWhiteDotPen = new Pen(Brushes.White, 2 * InvZoomFactor) {
            DashStyle = new DashStyle(new double[] { 0, 3 }, 0)
        };

        WhiteDotPenShadow = new Pen(new SolidColorBrush(Color.FromArgb(192, 0, 0, 0)), 3 * InvZoomFactor) {
            DashStyle = new DashStyle(new double[] { 0, 2 }, 0)
        };

        ShadowBrush = new SolidColorBrush(Color.FromArgb(192, 0, 0, 0));
        RubberBandBrush = new SolidColorBrush(Color.FromArgb(70, 0, 102, 204));

        // The ZoomFactor subscription is weak, but the ActiveToolChanged subscription is a strong
        // one that is removed only in DisposeManagedResources.
        PropertyChangedEventManager.AddListener(View, this, "ZoomFactor");
        ToolManager.ActiveToolChanged += OnToolManagerActiveToolChanged;
    }

    #endregion

    #region Tool

    /// <summary>
    /// A tool that is not a Tool arrives as null in both hooks. The tool hook runs before the
    /// behavior hook, and the behavior is taken from the tool's DataContext.
    /// </summary>
    private void OnToolManagerActiveToolChanged(object sender, ToolEventArgs e) {
        var tool = e.Tool as Tool;
        OnActiveToolChanged(tool);
        OnActiveToolBehaviorChanged((tool?.DataContext) as PhotoStudioToolBehavior);
    }

    /// <summary>
    /// Read from ToolManager on each access rather than cached, so it matches the manager even
    /// between change events.
    /// </summary>
    public Tool? ActiveTool => ToolManager.ActiveTool as Tool;
    public PhotoStudioToolBehavior? ActiveToolBehavior => ActiveTool?.DataContext as PhotoStudioToolBehavior;
    protected virtual void OnActiveToolChanged(Tool? tool) {
    }
    protected virtual void OnActiveToolBehaviorChanged(PhotoStudioToolBehavior? toolBehavior) {
    }

    #endregion

    #region Zoom Factor

    /// <summary>
    /// False unless a derived class sets it; when true, a zoom change makes OnRender run again
    /// after the pens are resized.
    /// </summary>
    public bool InvalidateVisualOnZoomFactorChanged { get; protected set; }

    #endregion

    #region PropertyChanged

    public event PropertyChangedEventHandler? PropertyChanged;
    protected void RaisePropertyChanged(string propertyName) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// Assigns and raises PropertyChanged only when the value differs, and returns whether it did.
    /// Values implementing IEquatable&lt;T&gt; compare through it, other value types (Nullable
    /// included) through object.Equals, and the remaining reference types by reference. So setting
    /// a string field from "a" to another "a" instance raises nothing, while a null value counts as
    /// unchanged only if the field is null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected bool SetAndRaisePropertyChanged<T>(
        ref T propertyDataField, T value, [CallerMemberName] string? propertyName = null) {

        bool equal;

        if (value is IEquatable<T>) {
            equal = ((IEquatable<T>)value).Equals(propertyDataField);
        }
        else if (typeof(T).IsSubclassOf(typeof(ValueType))) {
            equal = Equals(value, propertyDataField);
        }
        else {
            equal = ReferenceEquals(value, propertyDataField);
        }

        if (!equal) {
            propertyDataField = value;
            RaisePropertyChanged(propertyName!);
        }

        return !equal;
    }

    #endregion

    #region Children

    /// <summary>
    /// Created on the first read of Children, so an adorner that never reads it has no visual
    /// children.
    /// </summary>
    private ObservableCollection<UIElement>? _children;

    public ObservableCollection<UIElement> Children {
        get {
            if (_children == null) {
                _children = new ObservableCollection<UIElement>();
                _children.CollectionChanged += OnChildrenChanged;
            }
            return _children;
        }
    }

    /// <summary>
    /// Each added element becomes a visual child and each removed one is detached. A replace
    /// carries both lists and adds the new element before removing the old; a Reset carries neither
    /// list.
    /// </summary>
    private void OnChildrenChanged(object? sender, NotifyCollectionChangedEventArgs args) {
        if (args.NewItems != null) {
            foreach (Visual child in args.NewItems) {
                AddVisualChild(child);
            }
        }
        if (args.OldItems != null) {
            foreach (Visual child in args.OldItems) {
                RemoveVisualChild(child);
            }
        }
    }

    /// <summary>
    /// Zero until Children has been read. WPF asks GetVisualChild only for indices below this
    /// count, which is why the null-forgiving access there holds.
    /// </summary>
    protected override int VisualChildrenCount {
        get {
            if (_children != null) {
                return _children.Count;
            }
            return 0;
        }
    }

    protected override Visual GetVisualChild(int index) {
        return _children![index];
    }

    /// <summary>
    /// Children are measured against the same constraint the adorner receives, but the size
    /// returned comes from the base Adorner, not from the children.
    /// </summary>
    protected override Size MeasureOverride(Size constraint) {
        if (_children != null) {
            _children.ForEach(child => ((UIElement)child).Measure(constraint));
        }
        return base.MeasureOverride(constraint);
    }

    /// <summary>
    /// Each child gets a rectangle at the adorner's origin of exactly its desired size, e.g. a
    /// child wanting 20×10 is arranged at (0,0,20,10), so any offset must come from the child
    /// itself.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize) {
        if (_children != null) {
            _children.ForEach(child => ((UIElement)child).Arrange(new Rect(((UIElement)child).DesiredSize)));
        }
        return base.ArrangeOverride(finalSize);
    }

    #endregion

    #region Dispose

    /// <summary>
    /// The finalizer path releases only unmanaged resources and never raises Disposed.
    /// </summary>
    ~AdornerBase() {
        Dispose(false);
    }

    public event EventHandler? Disposed;
    public void Dispose() {
        try {
            Dispose(true);
        }
        finally {
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// IsDisposing stops a nested Dispose(true), made during DisposeManagedResources, from running
    /// it twice. The finally block marks the adorner disposed and raises Disposed even when a
    /// derived override throws.
    /// </summary>
    private void Dispose(bool disposing) {
        if (IsDisposed) {
            return;
        }

        DisposeUnmanagedResources();

        if (disposing && !IsDisposing) {
            IsDisposing = true;
            try {
                DisposeManagedResources();
            }
            finally {
                IsDisposing = false;
                IsDisposed = true;
                Disposed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    protected virtual void DisposeUnmanagedResources() { }
    /// <summary>
    /// Overrides that skip the base call leave the tool-change handler and the weak listener
    /// attached. View is set to null here, so ViewModel throws a NullReferenceException afterwards,
    /// and the View check keeps a second pass from unsubscribing again.
    /// </summary>
    protected virtual void DisposeManagedResources() {
        if (View != null) {
            ToolManager.ActiveToolChanged -= OnToolManagerActiveToolChanged;
            PropertyChangedEventManager.RemoveListener(View, this, "ZoomFactor");
            View = null!;
        }
        if (_children != null) {
            // The handler is removed before Clear, so clearing does not pass through
            // OnChildrenChanged.
            _children.CollectionChanged -= OnChildrenChanged;
            _children.Clear();
            _children = null;
        }
        _feedback = null;
    }

    /// <summary>
    /// The exception carries the runtime type's name, so it names the derived adorner class.
    /// </summary>
    protected void ThrowIfDisposed() {
        if (IsDisposed) {
            throw new ObjectDisposedException(GetType().Name);
        }
    }

    protected void ThrowIfDisposed(string message) {
        if (IsDisposed) {
            throw new ObjectDisposedException(GetType().Name, message);
        }
    }

    public bool IsDisposing { get; private set; }
    public bool IsDisposed { get; private set; }

    #endregion

    #region IWeakEventListener

    /// <summary>
    /// Only deliveries from PropertyChangedEventManager are handled, and for those the result is
    /// whatever OnReceivePropertyChanged returns.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
        return managerType == typeof(PropertyChangedEventManager)
                   ? OnReceivePropertyChanged(sender, ((PropertyChangedEventArgs)e).PropertyName!)
                   : false;
    }

    #endregion

    #region Observing PropertyChanged

    /// <summary>
    /// Returns true only for ZoomFactor, whose name matches the string registered in the
    /// constructor. Overrides can handle other property names and call this for the rest.
    /// </summary>
    protected virtual bool OnReceivePropertyChanged(object sender, string propertyName) {

        if (propertyName == nameof(ZoomFactor)) {
            // Every shared pen is resized from the new InvZoomFactor before the redraw request,
            // the notification and OnZoomChanged, so all of them see the new thicknesses.
            GrayTransparentPen.Thickness = InvZoomFactor;
            WhitePen.Thickness = InvZoomFactor;
            SelectionPen.Thickness = InvZoomFactor;
            SelectionDashedPen.Thickness = InvZoomFactor;
            ReparentingDashPen.Thickness = 5 * InvZoomFactor;
            ActiveContainerPen.Thickness = 5 * InvZoomFactor;
            PrimarySelectionPen.Thickness = 2 * InvZoomFactor;
            BlackPen.Thickness = InvZoomFactor;
            BoldWhitePen.Thickness = 2 * InvZoomFactor;
            WhitePenShadow.Thickness = 3 * InvZoomFactor;
            BlackPenShadow.Thickness = 3 * InvZoomFactor;
            WhiteDashedPen.Thickness = InvZoomFactor;
            BoldWhiteDashedPen.Thickness = 2 * InvZoomFactor;
            WhiteDashedPenShadow.Thickness = 3 * InvZoomFactor;
            WhiteDotPen.Thickness = InvZoomFactor;
            BoldWhiteDotPen.Thickness = 2 * InvZoomFactor;
            WhiteDotPenShadow.Thickness = 3 * InvZoomFactor;

            if (InvalidateVisualOnZoomFactorChanged) {
                InvalidateVisual();
            }

            // Re-raised as this adorner's own ZoomFactor change, so bindings on the adorner update
            // too.
            RaisePropertyChanged(propertyName);
            OnZoomChanged();
            return true;
        }

        return false;
    }

    #endregion

    #region Shared Resources

    public Brush ShadowBrush { get; private set; } = null!;
    public Brush RubberBandBrush { get; private set; } = null!;
    public Pen GrayTransparentPen { get; private set; } = null!;

    public Pen ActiveContainerPen { get; private set; } = null!;
    public Pen ReparentingDashPen { get; private set; } = null!;

    public Pen SelectionPen { get; private set; } = null!;
    public Pen SelectionDashedPen { get; private set; } = null!;
    public Pen PrimarySelectionPen { get; private set; } = null!;

    public Pen WhitePen { get; private set; } = null!;
    public Pen BlackPen { get; private set; } = null!;
    public Pen BlackPenShadow { get; private set; } = null!;
    public Pen WhitePenShadow { get; private set; } = null!;

    public Pen BoldWhitePen { get; private set; } = null!;
    public Pen BoldWhiteDashedPen { get; private set; } = null!;
    public Pen WhiteDashedPen { get; private set; } = null!;
    public Pen WhiteDashedPenShadow { get; private set; } = null!;
    public Pen BoldWhiteDotPen { get; private set; } = null!;
    public Pen WhiteDotPen { get; private set; } = null!;
    public Pen WhiteDotPenShadow { get; private set; } = null!;

    #endregion

    #region Zoom

    protected virtual void OnZoomChanged() {
    }

    #endregion

    #region View and ViewModel

    /// <summary>
    /// A ZoomFactor of 0.5 gives 2, doubling every pen, and a ZoomFactor of 0 gives positive
    /// infinity.
    /// </summary>
    protected double InvZoomFactor => 1 / ZoomFactor;
    protected SceneView View { get; private set; }
    protected SceneViewModel ViewModel => View.ViewModel;
    protected abstract ToolManager ToolManager { get; }
    protected abstract double ZoomFactor { get; }

    #endregion

    #region Feedback

    private Geometry? _feedback;

    /// <summary>
    /// The setter compares geometries by reference and redraws only when a different instance is
    /// assigned; null means not built yet.
    /// </summary>
    protected Geometry? Feedback {
        get {
            return _feedback;
        }
        set {
            if (_feedback != value) {
                _feedback = value;
                InvalidateVisual();
            }
        }
    }

    /// <summary>
    /// Dropping the cache triggers a redraw in which OnRender calls OnBuildFeedback again.
    /// </summary>
    protected void InvalidateFeedback() {
        Feedback = null;
    }

    protected virtual Geometry OnBuildFeedback() {
        return Geometry.Empty;
    }

    /// <summary>
    /// The shadow pen is three times WhitePen's width, so at any zoom the white stroke sits centred
    /// on a dark band that shows one WhitePen width on each side. If OnBuildFeedback returns null,
    /// Feedback stays null and is rebuilt on every render.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext) {
        Feedback ??= OnBuildFeedback();
        if (Feedback != null && Feedback != Geometry.Empty) {
            drawingContext.DrawGeometry(null, WhitePenShadow, Feedback);
            drawingContext.DrawGeometry(null, WhitePen, Feedback);
        }
    }

    #endregion

    #region Common Drawing Methods

    /// <summary>
    /// Flag values combine, so CheckedMouseOver is 8|1 = 9. The Draw helpers test single bits with
    /// HasFlag, so CheckedPressed still gets the bold pen.
    /// </summary>
    [Flags]
    protected enum CommonStates {
        Normal = 0,
        MouseOver = 1,
        Pressed = 2,
        Disabled = 4,
        Checked = 8,
        CheckedMouseOver = Checked | MouseOver,
        CheckedPressed = Checked | Pressed,
        CheckedDisabled = Checked | Disabled,
        /// <summary>
        /// Names the Edit adorners use: Active is a part being dragged (drawn as Pressed); for a
        /// line drawn while dragging, Showed is the line and Previous its start handle (plain),
        /// Next the handle under the pointer (Pressed).
        /// </summary>
        Active = Pressed,
        Showed = Normal,
        Previous = Normal,
        Next = Pressed
    }

    /// <summary>
    /// WithShadow draws the dark shadow and then the white stroke, ShadowOnly draws only the
    /// shadow, and WithoutShadow only the stroke, which lets a caller put down every shadow before
    /// any stroke.
    /// </summary>
    protected enum CommonParts {
        WithShadow,
        WithoutShadow,
        ShadowOnly,
    }

    /// <summary>
    /// Pressed selects the bold pen, and the shadow keeps the same width in every state.
    /// </summary>
    protected void DrawDashedLine(DrawingContext dc, Point p1, Point p2, CommonStates state, CommonParts parts = CommonParts.WithShadow) {
        var pen = state.HasFlag(CommonStates.Pressed) ? BoldWhiteDashedPen : WhiteDashedPen;
        if (parts == CommonParts.WithShadow || parts == CommonParts.ShadowOnly) {
            dc.DrawLine(WhiteDashedPenShadow, p1, p2);
        }
        if (parts == CommonParts.ShadowOnly) {
            return;
        }
        dc.DrawLine(pen, p1, p2);
    }

    /// <summary>
    /// Same scheme as DrawDashedLine using the dot pens, whose dots are spaced 6 units apart in
    /// both the stroke and its shadow.
    /// </summary>
    protected void DrawDotLine(DrawingContext dc, Point p1, Point p2, CommonStates state, CommonParts parts = CommonParts.WithShadow) {
        var pen = state.HasFlag(CommonStates.Pressed) ? BoldWhiteDotPen : WhiteDotPen;
        if (parts == CommonParts.WithShadow || parts == CommonParts.ShadowOnly) {
            dc.DrawLine(WhiteDotPenShadow, p1, p2);
        }
        if (parts == CommonParts.ShadowOnly) {
            return;
        }
        dc.DrawLine(pen, p1, p2);
    }

    /// <summary>
    /// Solid version of the scheme: Pressed draws 2 units wide over a 3-unit shadow, otherwise 1
    /// unit, all divided by zoom.
    /// </summary>
    protected void DrawLine(DrawingContext dc, Point p1, Point p2, CommonStates state, CommonParts parts = CommonParts.WithShadow) {
        var pen = state.HasFlag(CommonStates.Pressed) ? BoldWhitePen : WhitePen;
        if (parts == CommonParts.WithShadow || parts == CommonParts.ShadowOnly) {
            dc.DrawLine(WhitePenShadow, p1, p2);
        }
        if (parts == CommonParts.ShadowOnly) {
            return;
        }
        dc.DrawLine(pen, p1, p2);
    }

    /// <summary>
    /// Draws the same pens and shadow as DrawLine between the two points.
    /// </summary>
    protected void DrawSegment(DrawingContext dc, Point p1, Point p2, CommonStates state, CommonParts parts = CommonParts.WithShadow) {
        var pen = state.HasFlag(CommonStates.Pressed) ? BoldWhitePen : WhitePen;
        if (parts == CommonParts.WithShadow || parts == CommonParts.ShadowOnly) {
            dc.DrawLine(WhitePenShadow, p1, p2);
        }
        if (parts == CommonParts.ShadowOnly) {
            return;
        }
        dc.DrawLine(pen, p1, p2);
    }

    /// <summary>
    /// The radius grows from 6 to 8 under MouseOver or Pressed and is divided by zoom, so a hovered
    /// handle at ZoomFactor 2 has radius 4. Checked adds a black disc of radius 5 inside the white
    /// fill, leaving a white ring 1 unit wide at rest or 3 when enlarged, before zoom division.
    /// </summary>
    protected void DrawHandle(DrawingContext dc, Point center, CommonStates state, CommonParts parts = CommonParts.WithShadow) {
        var radius = (state.HasFlag(CommonStates.MouseOver) || state.HasFlag(CommonStates.Pressed) ? 8 : 6) * InvZoomFactor;
        var pen = state.HasFlag(CommonStates.Pressed) ? BoldWhitePen : WhitePen;
        if (parts == CommonParts.WithShadow || parts == CommonParts.ShadowOnly) {
            dc.DrawEllipse(null, WhitePenShadow, center, radius, radius);
        }
        if (parts == CommonParts.ShadowOnly) {
            return;
        }
        dc.DrawEllipse(Brushes.White, pen, center, radius, radius);
        if (state.HasFlag(CommonStates.Checked)) {
            dc.DrawEllipse(Brushes.Black, null, center, 5 * InvZoomFactor, 5 * InvZoomFactor);
        }
    }

    #endregion

}

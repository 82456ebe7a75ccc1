using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.DesignSurface.Views;

namespace Telranix.SolneVo.DesignSurface.Tools;

/// <summary>
/// Base of the behaviors that handle a view's input for a tool. The view's EventRouter keeps a
/// stack of behaviors: the top one is attached (or resumed) and receives the Handle* calls, which
/// by default forward to the overridable On* handlers. Positions are in the coordinates of the
/// artboard's content. A handler returns true when it consumed the event.
/// </summary>
public abstract class ToolBehaviorBase : NotificationObject
{
    /// <summary>
    /// Distance, in artboard pixels, from the artboard edge within which a motionless pointer
    /// scrolls the view during a drag.
    /// </summary>
    private const double AutoScrollMargin = 16;

    private readonly ToolBehaviorContext _toolBehaviorContext;
    private SceneEditTransaction _editTransaction;
    private Cursor _cursor;
    private DispatcherTimer _autoScrollTimer;
    private Point _autoScrollStart;
    private Point _autoScrollCurrent;

    protected ToolBehaviorBase(ToolBehaviorContext toolContext)
    {
        _toolBehaviorContext = toolContext;
    }

    #region Context

    public ToolBehaviorContext ToolBehaviorContext => _toolBehaviorContext;

    public ToolContext ToolContext => _toolBehaviorContext.ToolContext;

    public SceneView ActiveView => _toolBehaviorContext.ActiveView;

    public SceneViewModel ActiveViewModel => ActiveView?.ViewModel;

    public SceneDocument ActiveDocument => ActiveViewModel?.Document;

    protected EventRouter EventRouter => ActiveView?.EventRouter;

    #endregion

    #region State

    /// <summary>
    /// True while this behavior is on the router's stack.
    /// </summary>
    public bool IsAttached { get; private set; }

    /// <summary>
    /// True while another behavior is pushed above this one.
    /// </summary>
    public bool IsSuspended { get; private set; }

    public bool IsDragging => EventRouter != null && EventRouter.IsDragging;

    public bool IsButtonDown => EventRouter != null && EventRouter.IsButtonDown;

    public bool IsAltDown => (Keyboard.Modifiers & ModifierKeys.Alt) != 0;

    public bool IsShiftDown => (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

    public bool IsControlDown => (Keyboard.Modifiers & ModifierKeys.Control) != 0;

    public bool IsSpaceDown => Keyboard.IsKeyDown(Key.Space);

    /// <summary>
    /// Whether the pointer moved since the last left button press.
    /// </summary>
    public bool HasMouseMovedAfterDown { get; set; }

    /// <summary>
    /// Minimum time in milliseconds between two drag notifications.
    /// </summary>
    public virtual double MouseMoveInterval => 0;

    /// <summary>
    /// Cursor shown over the view while this behavior is active.
    /// </summary>
    public Cursor Cursor
    {
        get => _cursor;
        set
        {
            _cursor = value;
            if (IsAttached && !IsSuspended && ActiveView != null)
                ActiveView.SetCursor(value);
        }
    }

    #endregion

    #region Behavior stack

    /// <summary>
    /// Puts a behavior on top of the view's stack; this one is suspended until it is popped.
    /// </summary>
    protected void PushBehavior(ToolBehaviorBase behavior)
    {
        EventRouter?.PushBehavior(behavior);
    }

    /// <summary>
    /// Takes this behavior off the view's stack when it is the top one.
    /// </summary>
    protected void PopSelf()
    {
        if (EventRouter != null && EventRouter.ActiveBehavior == this)
            EventRouter.PopBehavior();
    }

    #endregion

    #region Life cycle (called by the EventRouter)

    public void Attach()
    {
        IsAttached = true;
        IsSuspended = false;
        OnAttach();
        if (_cursor != null)
            ActiveView?.SetCursor(_cursor);
    }

    public void Detach()
    {
        StopMotionlessAutoScroll();
        OnDetach();
        IsAttached = false;
    }

    public void Suspend()
    {
        StopMotionlessAutoScroll();
        IsSuspended = true;
        OnSuspend();
    }

    public void Resume()
    {
        IsSuspended = false;
        OnResume();
        if (_cursor != null)
            ActiveView?.SetCursor(_cursor);
    }

    protected virtual void OnAttach()
    {
    }

    protected virtual void OnDetach()
    {
    }

    protected virtual void OnSuspend()
    {
    }

    protected virtual void OnResume()
    {
    }

    #endregion

    #region Input (called by the EventRouter)

    public virtual bool HandleLeftButtonDown(Point position)
    {
        HasMouseMovedAfterDown = false;
        return OnButtonDown(position);
    }

    public virtual bool HandleLeftButtonDown(Point position, int clickCount)
    {
        return HandleLeftButtonDown(position);
    }

    /// <summary>
    /// While the pointer rests near the artboard edge, the view scrolls by itself instead.
    /// </summary>
    public virtual bool HandleDrag(Point dragStartPosition, Point dragCurrentPosition)
    {
        if (HasMouseMovedAfterDown && ShouldMotionlessAutoScroll())
        {
            StartMotionlessAutoScroll(dragStartPosition, dragCurrentPosition);
            return true;
        }
        StopMotionlessAutoScroll();
        try
        {
            IsDraggingChanged();
            return OnDrag(dragStartPosition, dragCurrentPosition, false);
        }
        finally
        {
            HasMouseMovedAfterDown = true;
        }
    }

    public virtual bool HandleDragEnd(Point dragStartPosition, Point dragEndPosition)
    {
        StopMotionlessAutoScroll();
        IsDraggingChanged();
        return OnDragEnd(dragStartPosition, dragEndPosition);
    }

    public virtual bool HandleClickEnd(Point position, int clickCount)
    {
        return OnClickEnd(position, clickCount);
    }

    public virtual bool HandleHover(Point position)
    {
        return OnHover(position);
    }

    public virtual bool HandleHoverExit()
    {
        return OnHoverExit();
    }

    public virtual bool HandleMouseWheel(Point position, int delta)
    {
        return OnMouseWheel(position, delta);
    }

    public virtual bool HandleRightButtonDown(Point position)
    {
        return OnRightButtonDown(position);
    }

    public virtual bool HandleRightButtonUp(Point position)
    {
        return OnRightButtonUp(position);
    }

    public virtual bool HandleKey(KeyEventArgs args)
    {
        return OnKey(args);
    }

    public virtual Cursor HandleQueryCursor(Point position)
    {
        return OnQueryCursor(position);
    }

    public virtual void HandleZoomChanged()
    {
        OnZoomChanged();
    }

    public virtual bool HandleArtboardLeftButtonDown(Point position, int clickCount) => false;

    public virtual bool HandleArtboardRightButtonDown(Point position) => false;

    public virtual bool HandleArtboardClickEnd(Point position, int clickCount) => false;

    public virtual bool HandleArtboardMouseWheel(Point position, int delta) => false;

    public virtual bool HandleArtboardDrag(Point dragStartPosition, Point dragCurrentPosition) => false;

    public virtual bool HandleArtboardDragEnd(Point dragStartPosition, Point dragEndPosition) => false;

    public virtual bool HandleArtboardHover(Point position) => false;

    public virtual void IsDraggingChanged()
    {
        RaisePropertyChanged(nameof(IsDragging));
    }

    protected virtual bool OnButtonDown(Point pointerPosition) => false;

    /// <summary>
    /// scrollNow is true when the call comes from motionless auto-scroll.
    /// </summary>
    protected virtual bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow) => false;

    protected virtual bool OnDragEnd(Point dragStartPosition, Point dragEndPosition) => false;

    protected virtual bool OnClickEnd(Point pointerPosition, int clickCount) => false;

    protected virtual bool OnHover(Point pointerPosition) => false;

    protected virtual bool OnHoverExit() => false;

    protected virtual bool OnMouseWheel(Point pointerPosition, int delta) => false;

    protected virtual bool OnRightButtonDown(Point pointerPosition) => false;

    protected virtual bool OnRightButtonUp(Point pointerPosition) => false;

    protected virtual bool OnKey(KeyEventArgs args) => false;

    protected virtual Cursor OnQueryCursor(Point position) => Cursor;

    /// <summary>
    /// Asks this behavior for the cursor at the pointer's current position and shows it.
    /// </summary>
    protected void UpdateCursor()
    {
        var root = ActiveView?.ViewRootContainer;
        if (IsAttached && !IsSuspended && root != null)
            Cursor = HandleQueryCursor(Mouse.GetPosition(root));
    }

    protected virtual void OnZoomChanged()
    {
    }

    #endregion

    #region Motionless auto-scroll

    /// <summary>
    /// True when the pointer is outside the artboard's inner area (its bounds less a margin).
    /// </summary>
    public virtual bool ShouldMotionlessAutoScroll(Point mousePoint, Rect artboardBoundary)
    {
        var inner = artboardBoundary;
        inner.Inflate(-AutoScrollMargin, -AutoScrollMargin);
        return !inner.IsEmpty && !inner.Contains(mousePoint);
    }

    protected bool ShouldMotionlessAutoScroll()
    {
        var artboard = ActiveView?.Artboard;
        if (artboard == null)
            return false;
        return ShouldMotionlessAutoScroll(Mouse.GetPosition(artboard), new Rect(0, 0, artboard.ActualWidth, artboard.ActualHeight));
    }

    /// <summary>
    /// Scrolls the artboard towards the pointer on a timer, calling OnDrag with scrollNow true
    /// after each step, until StopMotionlessAutoScroll.
    /// </summary>
    protected void StartMotionlessAutoScroll(Point dragStartPosition, Point dragCurrentPosition)
    {
        _autoScrollStart = dragStartPosition;
        _autoScrollCurrent = dragCurrentPosition;
        if (_autoScrollTimer != null)
            return;
        _autoScrollTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(30) };
        _autoScrollTimer.Tick += OnAutoScrollTick;
        _autoScrollTimer.Start();
    }

    protected void StopMotionlessAutoScroll()
    {
        if (_autoScrollTimer == null)
            return;
        _autoScrollTimer.Stop();
        _autoScrollTimer.Tick -= OnAutoScrollTick;
        _autoScrollTimer = null;
    }

    private void OnAutoScrollTick(object sender, EventArgs e)
    {
        var artboard = ActiveView?.Artboard;
        if (artboard == null || !ShouldMotionlessAutoScroll())
        {
            StopMotionlessAutoScroll();
            return;
        }
        var mouse = Mouse.GetPosition(artboard);
        double dx = mouse.X < AutoScrollMargin ? -AutoScrollMargin : mouse.X > artboard.ActualWidth - AutoScrollMargin ? AutoScrollMargin : 0;
        double dy = mouse.Y < AutoScrollMargin ? -AutoScrollMargin : mouse.Y > artboard.ActualHeight - AutoScrollMargin ? AutoScrollMargin : 0;
        artboard.ChangeView(artboard.HorizontalOffset + dx, artboard.VerticalOffset + dy, null);
        var matrix = TransformToArtboard();
        if (matrix.HasInverse)
        {
            matrix.Invert();
            _autoScrollCurrent = mouse * matrix;
        }
        OnDrag(_autoScrollStart, _autoScrollCurrent, true);
    }

    #endregion

    #region Coordinates

    /// <summary>
    /// Transform from the artboard's content (the coordinates handlers receive) to the artboard.
    /// </summary>
    public Matrix TransformToArtboard()
    {
        var root = ActiveView?.ViewRootContainer;
        var artboard = ActiveView?.Artboard;
        if (root == null || artboard == null || !root.IsDescendantOf(artboard))
            return Matrix.Identity;
        return root.TransformToAncestor(artboard) is MatrixTransform transform ? transform.Matrix : Matrix.Identity;
    }

    #endregion

    #region Edit transaction

    /// <summary>
    /// Description of the undo step made by this behavior's edit transaction.
    /// </summary>
    protected virtual string UndoDescription => GetType().Name;

    public SceneEditTransaction EditTransaction => _editTransaction;

    public bool IsEditTransactionOpen => _editTransaction != null;

    protected void EnsureEditTransaction()
    {
        EnsureEditTransaction(UndoDescription);
    }

    protected void EnsureEditTransaction(string description)
    {
        EnsureEditTransaction(description, false);
    }

    /// <summary>
    /// Opens a transaction with this undo description unless one is already open.
    /// </summary>
    protected void EnsureEditTransaction(string description, bool hidden)
    {
        if (_editTransaction == null && ActiveDocument != null)
            _editTransaction = ActiveDocument.CreateEditTransaction(description, hidden);
    }

    protected void UpdateEditTransaction()
    {
        _editTransaction?.Update();
    }

    protected void CommitEditTransaction()
    {
        var transaction = _editTransaction;
        _editTransaction = null;
        if (transaction != null)
        {
            transaction.Commit();
            transaction.Dispose();
        }
    }

    protected void CancelEditTransaction()
    {
        var transaction = _editTransaction;
        _editTransaction = null;
        if (transaction != null)
        {
            transaction.Cancel();
            transaction.Dispose();
        }
    }

    #endregion
}

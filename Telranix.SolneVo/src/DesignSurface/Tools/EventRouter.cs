/*
 * Routes mouse input from the scope elements and key input from the artboard's window to the
 * behavior on top of a behavior stack. Left button down records the press and captures the mouse.
 * Moves become drags once they pass the system drag distance, and otherwise, with no press active,
 * become hovers. Button up or lost capture ends the press through EndButtonDown. Key events and
 * the end of a press both go to UpdateModifierKeyBehavior, which pushes or pops the behavior of a
 * modifier-key factory to match the keys held. PushBehavior replays a press in progress to the new
 * top behavior, using the stored start position and click count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface.Views;

namespace Telranix.SolneVo.DesignSurface.Tools;

/// <summary>
/// Turns the mouse and keyboard input of a view's scope elements (its artboards) into calls on
/// the active tool behavior: button down, drag (once the pointer moved past the system drag
/// distance), drag end or click end, hover, wheel and keys. Positions are taken relative to the
/// scope element's content. While a modifier key combination matches a modifier-key factory
/// (space bar: pan), the factory's behavior is pushed on top of the stack until the keys are
/// released.
/// </summary>
public class EventRouter : IEventRouter
{
    private readonly SceneView _view;
    private readonly List<FrameworkElement> _scopeElements = new List<FrameworkElement>();
    private readonly Stack<ToolBehaviorBase> _behaviors = new Stack<ToolBehaviorBase>();
    /// <summary>
    /// Only the pan factory is registered. FirstOrDefault picks the first matching factory, so the
    /// order of this list decides which factory wins when several match.
    /// </summary>
    private readonly List<IModifierKeyBehaviorFactory> _modifierKeyFactories = new List<IModifierKeyBehaviorFactory> { new PanToolModifierKeyBehaviorFactory() };
    private IDesignerContext _designerContext;
    private Window _keyboardWindow;
    /// <summary>
    /// Holds the behavior pushed because of modifier keys, so it can be popped when the keys are
    /// released. PopBehavior clears it when that behavior is popped some other way.
    /// </summary>
    private ToolBehaviorBase _modifierKeyBehavior;
    /// <summary>
    /// Only the scope element that got the button down may drive drags and end the press, so moves
    /// and button ups from other scope elements are ignored while a press is active.
    /// </summary>
    private FrameworkElement _buttonDownScope;
    private Point _dragStartPosition;
    private int _clickCount;
    /// <summary>
    /// Starts at DateTime.MinValue, so the first drag is never throttled.
    /// </summary>
    private DateTime _lastDragTime;

    public EventRouter(SceneView view)
        : this(view, new FrameworkElement[] { view.Artboard })
    {
    }

    public EventRouter(SceneView view, FrameworkElement[] scopeElements)
    {
        _view = view;
        foreach (var element in scopeElements)
            AddScopeElement(element);
        // Zoom changes are followed only on the view's artboard, not on the other scope elements.
        if (view.Artboard != null)
            view.Artboard.ZoomFactorChanged += OnZoomFactorChanged;
    }

    #region IEventRouter

    public int BehaviorStackCount => _behaviors.Count;

    public ToolBehaviorBase ActiveBehavior => _behaviors.Count > 0 ? _behaviors.Peek() : null;

    public bool IsDragging { get; private set; }

    public bool IsButtonDown { get; private set; }

    public bool IsAltDown => (Keyboard.Modifiers & ModifierKeys.Alt) != 0;

    public bool IsShiftDown => (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

    public bool IsControlDown => (Keyboard.Modifiers & ModifierKeys.Control) != 0;

    public bool IsSpaceDown => Keyboard.IsKeyDown(Key.Space);

    /// <summary>
    /// The behavior below is suspended while the new one is on top. A behavior pushed while the
    /// button is down takes over the press in progress.
    /// </summary>
    public void PushBehavior(ToolBehaviorBase behavior)
    {
        // The current top behavior is suspended before the new one is attached. PopBehavior
        // resumes it when the new one is removed.
        ActiveBehavior?.Suspend();
        _behaviors.Push(behavior);
        behavior.Attach();
        if (IsButtonDown)
            behavior.HandleLeftButtonDown(_dragStartPosition, _clickCount);
    }

    /// <summary>
    /// The behavior below, if any, resumes.
    /// </summary>
    public void PopBehavior()
    {
        // Stack.Pop throws InvalidOperationException on an empty stack, so the caller must ensure
        // a behavior is present before calling.
        var behavior = _behaviors.Pop();
        if (behavior == _modifierKeyBehavior)
            _modifierKeyBehavior = null;
        behavior.Detach();
        ActiveBehavior?.Resume();
    }

    public void PopAllBehaviors()
    {
        // The behaviors are detached from top to bottom, and none is resumed.
        while (_behaviors.Count > 0)
        {
            var behavior = _behaviors.Pop();
            behavior.Detach();
        }
        _modifierKeyBehavior = null;
    }

    #endregion

    #region Scope elements

    public void AddScopeElement(FrameworkElement element)
    {
        // The duplicate check keeps an element from being subscribed twice, which would deliver
        // each event twice.
        if (element == null || _scopeElements.Contains(element))
            return;
        _scopeElements.Add(element);
        // Preview events tunnel, so the router sees input on a scope element before the elements
        // inside it do.
        element.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
        element.PreviewMouseMove += OnMouseMove;
        element.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
        element.PreviewMouseRightButtonDown += OnMouseRightButtonDown;
        element.PreviewMouseRightButtonUp += OnMouseRightButtonUp;
        element.PreviewMouseWheel += OnMouseWheel;
        element.MouseLeave += OnMouseLeave;
        element.LostMouseCapture += OnLostMouseCapture;
    }

    public void RemoveScopeElement(FrameworkElement element)
    {
        if (element == null || !_scopeElements.Remove(element))
            return;
        element.PreviewMouseLeftButtonDown -= OnMouseLeftButtonDown;
        element.PreviewMouseMove -= OnMouseMove;
        element.PreviewMouseLeftButtonUp -= OnMouseLeftButtonUp;
        element.PreviewMouseRightButtonDown -= OnMouseRightButtonDown;
        element.PreviewMouseRightButtonUp -= OnMouseRightButtonUp;
        element.PreviewMouseWheel -= OnMouseWheel;
        element.MouseLeave -= OnMouseLeave;
        element.LostMouseCapture -= OnLostMouseCapture;
    }

    private static Point GetPosition(MouseEventArgs e, object scope)
    {
        // The position is taken relative to the scope's content when the scope is a ContentControl
        // whose content is an input element. Otherwise it is relative to the scope element itself.
        var target = (scope as ContentControl)?.Content as IInputElement ?? scope as IInputElement;
        return e.GetPosition(target);
    }

    #endregion

    #region Mouse

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var behavior = ActiveBehavior;
        // With no behavior, the press is not recorded and the mouse is not captured.
        if (behavior == null)
            return;
        var scope = (FrameworkElement)sender;
        _buttonDownScope = scope;
        _dragStartPosition = GetPosition(e, scope);
        _clickCount = e.ClickCount;
        IsButtonDown = true;
        IsDragging = false;
        // Capture keeps move and button-up events coming to this scope even when the pointer
        // leaves it.
        scope.CaptureMouse();
        e.Handled = behavior.HandleLeftButtonDown(_dragStartPosition, _clickCount);
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        var behavior = ActiveBehavior;
        if (behavior == null)
            return;
        if (IsButtonDown && sender == _buttonDownScope)
        {
            var position = GetPosition(e, sender);
            if (!IsDragging)
            {
                // The drag threshold is checked only until a drag starts. Example: with both
                // minimums at 4, a move of (3, 3) is still a press, while (5, 0) starts a drag.
                var distance = position - _dragStartPosition;
                if (Math.Abs(distance.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(distance.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                IsDragging = true;
            }
            // Drag notifications closer together than the behavior's interval are dropped.
            var now = DateTime.UtcNow;
            // Example: with MouseMoveInterval at 20, a move 12 ms after the last delivered drag is
            // dropped, and one 25 ms after it is delivered.
            if ((now - _lastDragTime).TotalMilliseconds < behavior.MouseMoveInterval)
                return;
            _lastDragTime = now;
            e.Handled = behavior.HandleDrag(_dragStartPosition, position);
        }
        else if (!IsButtonDown)
        {
            // Hover is reported only when no press is active. Moves over another scope element
            // during a press go nowhere.
            e.Handled = behavior.HandleHover(GetPosition(e, sender));
        }
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (!IsButtonDown || sender != _buttonDownScope)
            return;
        var position = GetPosition(e, sender);
        // The press is ended before capture is released. Releasing capture raises
        // LostMouseCapture, which then finds IsButtonDown false and does nothing, so the press
        // ends only once.
        bool handled = EndButtonDown(position);
        _buttonDownScope?.ReleaseMouseCapture();
        e.Handled = handled;
    }

    /// <summary>
    /// Ends a press with a drag end or a click end, then pops a modifier-key behavior whose keys
    /// were released during the drag.
    /// </summary>
    private bool EndButtonDown(Point position)
    {
        var behavior = ActiveBehavior;
        bool wasDragging = IsDragging;
        IsButtonDown = false;
        IsDragging = false;
        bool handled = false;
        if (behavior != null)
            handled = wasDragging ? behavior.HandleDragEnd(_dragStartPosition, position) : behavior.HandleClickEnd(position, _clickCount);
        // Modifier changes are blocked during a press, so keys released mid-drag take effect here.
        UpdateModifierKeyBehavior();
        return handled;
    }

    private void OnLostMouseCapture(object sender, MouseEventArgs e)
    {
        // Covers capture being taken away without a button up, so the press still ends with a drag
        // end or a click end.
        if (IsButtonDown && sender == _buttonDownScope)
            EndButtonDown(GetPosition(e, sender));
    }

    private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        var behavior = ActiveBehavior;
        if (behavior != null)
            e.Handled = behavior.HandleRightButtonDown(GetPosition(e, sender));
    }

    private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        var behavior = ActiveBehavior;
        if (behavior != null)
            e.Handled = behavior.HandleRightButtonUp(GetPosition(e, sender));
    }

    private void OnMouseWheel(object sender, MouseWheelEventArgs e)
    {
        var behavior = ActiveBehavior;
        if (behavior != null)
            e.Handled = behavior.HandleMouseWheel(GetPosition(e, sender), e.Delta);
    }

    private void OnMouseLeave(object sender, MouseEventArgs e)
    {
        // A leave during a press is ignored, since capture keeps the pointer tied to the scope.
        if (!IsButtonDown)
            ActiveBehavior?.HandleHoverExit();
    }

    private void OnZoomFactorChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        ActiveBehavior?.HandleZoomChanged();
    }

    #endregion

    #region Keyboard

    /// <summary>
    /// Listens to the keys of the window that holds the view's artboard, once it is loaded.
    /// </summary>
    public void InitializeKeyboardHook(IDesignerContext designerContext)
    {
        // The context is required later: UpdateModifierKeyBehavior creates no modifier behavior
        // while it is null.
        _designerContext = designerContext;
        var artboard = _view.Artboard;
        if (artboard == null)
            return;
        // Window.GetWindow needs the artboard to be in a window, so hooking waits for Loaded when
        // necessary.
        if (artboard.IsLoaded)
            HookWindow(artboard);
        else
            artboard.Loaded += OnArtboardLoaded;
    }

    private void OnArtboardLoaded(object sender, RoutedEventArgs e)
    {
        var artboard = (FrameworkElement)sender;
        // Unsubscribing here makes the handler run only once.
        artboard.Loaded -= OnArtboardLoaded;
        HookWindow(artboard);
    }

    private void HookWindow(FrameworkElement artboard)
    {
        // The previous window is unhooked first, so a repeated call never handles each key twice.
        if (_keyboardWindow != null)
        {
            _keyboardWindow.PreviewKeyDown -= OnKey;
            _keyboardWindow.PreviewKeyUp -= OnKey;
        }
        _keyboardWindow = Window.GetWindow(artboard);
        if (_keyboardWindow != null)
        {
            // Both key down and key up go to OnKey, because the modifier state is read fresh from
            // the keyboard each time.
            _keyboardWindow.PreviewKeyDown += OnKey;
            _keyboardWindow.PreviewKeyUp += OnKey;
        }
    }

    private void OnKey(object sender, KeyEventArgs e)
    {
        // Keys typed into a text box belong to the text box.
        if (e.OriginalSource is TextBoxBase)
            return;
        // Auto-repeat of a held space bar does not re-run the update or reach the behavior. It is
        // marked handled only while a modifier behavior is active.
        if (e.Key == Key.Space && e.IsRepeat)
        {
            e.Handled = _modifierKeyBehavior != null;
            return;
        }
        // A key that pushes or pops the modifier behavior is used up and is not passed to the
        // behavior.
        if (UpdateModifierKeyBehavior())
        {
            e.Handled = true;
            return;
        }
        var behavior = ActiveBehavior;
        if (behavior != null && behavior.HandleKey(e))
            e.Handled = true;
    }

    private static ExtendedModifierKeys CurrentModifiers()
    {
        var modifiers = ExtendedModifierKeys.None;
        var keys = Keyboard.Modifiers;
        if ((keys & ModifierKeys.Alt) != 0) modifiers |= ExtendedModifierKeys.Alt;
        if ((keys & ModifierKeys.Control) != 0) modifiers |= ExtendedModifierKeys.Control;
        if ((keys & ModifierKeys.Shift) != 0) modifiers |= ExtendedModifierKeys.Shift;
        if ((keys & ModifierKeys.Windows) != 0) modifiers |= ExtendedModifierKeys.Windows;
        // Keyboard.Modifiers has no flag for space, so the space key is read on its own.
        if (Keyboard.IsKeyDown(Key.Space)) modifiers |= ExtendedModifierKeys.Space;
        return modifiers;
    }

    /// <summary>
    /// Pushes or pops the modifier-key behavior to match the keys held; nothing changes while a
    /// button is down. Returns whether the stack changed.
    /// </summary>
    private bool UpdateModifierKeyBehavior()
    {
        // With no base behavior there is nothing to stack a modifier behavior on.
        if (IsButtonDown || _behaviors.Count == 0)
            return false;
        var modifiers = CurrentModifiers();
        if (_modifierKeyBehavior != null)
        {
            // The current modifier behavior stays while any factory still matches. For example,
            // pressing Shift while holding space leaves the pan behavior in place.
            if (_modifierKeyFactories.Any(f => f.ShouldActivate(modifiers)))
                return false;
            // The behavior is popped only if it is still on top. The field is cleared in either
            // case.
            if (ActiveBehavior == _modifierKeyBehavior)
                PopBehavior();
            _modifierKeyBehavior = null;
            return true;
        }
        var factory = _modifierKeyFactories.FirstOrDefault(f => f.ShouldActivate(modifiers));
        if (factory == null || _designerContext == null)
            return false;
        // The active tool may be null when the designer context has no tool manager or no active
        // tool.
        var context = new ToolBehaviorContext(new ToolContext(_designerContext), _designerContext.ToolManager?.ActiveTool, _view);
        _modifierKeyBehavior = factory.CreateInstance(context);
        PushBehavior(_modifierKeyBehavior);
        return true;
    }

    #endregion
}

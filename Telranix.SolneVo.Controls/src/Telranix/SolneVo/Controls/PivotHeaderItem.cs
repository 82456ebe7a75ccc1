/*
 * Implements a header control that works out its own pressed state from mouse input and maps the
 * enabled, locked, selected, pressed and hover flags onto named visual states. Mouse enter, move
 * and leave events, and resizes while the mouse is captured, recompute IsPressed through
 * UpdateIsPressed, which then refreshes the visual state. Changes to IsLocked and IsSelected
 * refresh the visual state through their changed handlers. Visual-state updates are turned off
 * from construction until the template is first applied. A left-button press captures the mouse,
 * and releasing the button or losing capture clears IsPressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;

public class PivotHeaderItem : ContentControl
{
	/// <summary>
	/// Set to true by the constructor and cleared by OnApplyTemplate, so property changes made
	/// before the template exists do not call VisualStateManager.
	/// </summary>
	private bool _skipVisualState;

	public static readonly DependencyProperty InfoBadgeProperty = DependencyProperty.Register("InfoBadge", typeof(InfoBadge), typeof(PivotHeaderItem), new PropertyMetadata(null));

	public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(bool), typeof(PivotHeaderItem), new PropertyMetadata(false, delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
	{
		((PivotHeaderItem)s).OnIsLockedChanged((bool)e.OldValue, (bool)e.NewValue);
	}));

	public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(PivotHeaderItem), new PropertyMetadata(false, delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
	{
		((PivotHeaderItem)s).OnIsSelectedChanged((bool)e.OldValue, (bool)e.NewValue);
	}));

	public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(IconElement), typeof(PivotHeaderItem), new PropertyMetadata(null));

	public static readonly DependencyProperty LabelPositionProperty = DependencyProperty.Register("LabelPosition", typeof(PivotHeaderLabelPosition), typeof(PivotHeaderItem), new PropertyMetadata(PivotHeaderLabelPosition.Default));

	/// <summary>
	/// Read-only dependency property: only this class, through the key in the private IsPressed
	/// setter, can change it, while outside code reads or binds to IsPressedProperty.
	/// </summary>
	private static readonly DependencyPropertyKey IsPressedPropertyKey = DependencyProperty.RegisterReadOnly("IsPressed", typeof(bool), typeof(PivotHeaderItem), new PropertyMetadata(false));

	public static readonly DependencyProperty IsPressedProperty = IsPressedPropertyKey.DependencyProperty;

	private bool _wasSelectedOnMouseLeftButtonDown;

	private EventHandler? _eventHandlerClicked;

	public InfoBadge? InfoBadge
	{
		get
		{
			return (InfoBadge?)GetValue(InfoBadgeProperty);
		}
		set
		{
			SetValue(InfoBadgeProperty, value);
		}
	}

	static PivotHeaderItem()
	{
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PivotHeaderItem), new FrameworkPropertyMetadata(typeof(PivotHeaderItem)));
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		// The flag is cleared first so the following call reaches ChangeVisualState. That call
		// jumps to the current state without transitions.
		_skipVisualState = false;
		UpdateVisualState(useTransitions: false);
	}

	protected void UpdateVisualState(bool useTransitions = true)
	{
		if (!_skipVisualState)
		{
			ChangeVisualState(useTransitions);
		}
	}

	protected static void OnUpdateVisualState(DependencyObject d, DependencyPropertyChangedEventArgs? e)
	{
		((PivotHeaderItem)d).UpdateVisualState();
	}

	/// <summary>
	/// Picks one state in priority order: disabled, then locked but unselected, then pressed, then
	/// pointer over, then plain selected or unselected. For example, a pressed header that is
	/// locked and selected goes to SelectedPressed, because the locked state applies only while
	/// unselected.
	/// </summary>
	protected virtual void ChangeVisualState(bool useTransitions)
	{
		if (!base.IsEnabled)
		{
			VisualStateManager.GoToState(this, "IsDisabled", useTransitions);
		}
		else if (IsLocked && !IsSelected)
		{
			VisualStateManager.GoToState(this, "UnselectedLocked", useTransitions);
		}
		else if (IsPressed)
		{
			VisualStateManager.GoToState(this, IsSelected ? "SelectedPressed" : "UnselectedPressed", useTransitions);
		}
		else if (base.IsMouseOver)
		{
			VisualStateManager.GoToState(this, IsSelected ? "SelectedPointerOver" : "UnselectedPointerOver", useTransitions);
		}
		else
		{
			VisualStateManager.GoToState(this, IsSelected ? "Selected" : "Unselected", useTransitions);
		}
	}

	public bool IsLocked
	{
		get
		{
			return (bool)GetValue(IsLockedProperty);
		}
		set
		{
			SetValue(IsLockedProperty, value);
		}
	}

	protected virtual void OnIsLockedChanged(bool oldValue, bool newValue)
	{
		UpdateVisualState();
	}

	public bool IsSelected
	{
		get
		{
			return (bool)GetValue(IsSelectedProperty);
		}
		set
		{
			SetValue(IsSelectedProperty, value);
		}
	}

	protected virtual void OnIsSelectedChanged(bool oldValue, bool newValue)
	{
		UpdateVisualState();
	}

	public IconElement? Icon
	{
		get
		{
			return (IconElement?)GetValue(IconProperty);
		}
		set
		{
			SetValue(IconProperty, value);
		}
	}

	public PivotHeaderLabelPosition LabelPosition
	{
		get
		{
			return (PivotHeaderLabelPosition)GetValue(LabelPositionProperty);
		}
		set
		{
			SetValue(LabelPositionProperty, value);
		}
	}

	public bool IsPressed
	{
		get
		{
			return (bool)GetValue(IsPressedProperty);
		}
		private set
		{
			SetValue(IsPressedPropertyKey, value);
		}
	}

	protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
	{
		base.OnRenderSizeChanged(sizeInfo);
		// A resize while the button is held under capture can move the bounds relative to the
		// pointer, so the pressed state is worked out again.
		if (base.IsMouseCaptured && Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
		{
			UpdateIsPressed();
		}
	}

	private bool IsInMainFocusScope()
	{
		Visual? visual = FocusManager.GetFocusScope(this) as Visual;
		// Counts as the main scope when there is no focus scope, or when the scope has no visual
		// parent.
		return visual == null || VisualTreeHelper.GetParent(visual) == null;
	}

	protected override void OnLostMouseCapture(MouseEventArgs e)
	{
		base.OnLostMouseCapture(e);
		if (e.OriginalSource == this)
		{
			// When this control loses its own capture while it holds keyboard focus inside a
			// nested focus scope, keyboard focus is cleared.
			if (base.IsKeyboardFocused && !IsInMainFocusScope())
			{
				Keyboard.Focus(null);
			}
			IsPressed = false;
		}
	}

	protected virtual void UpdateIsPressed()
	{
		// Bounds start at the control's own origin. With a RenderSize of 80x32, a pointer at (90,
		// 10) falls outside, so IsPressed becomes false even while the button is still down.
		Rect rect = new Rect(default(Point), base.RenderSize);
		if (Mouse.LeftButton == MouseButtonState.Pressed && base.IsMouseOver && rect.Contains(Mouse.GetPosition(this)))
		{
			if (!IsPressed)
			{
				IsPressed = true;
			}
		}
		else
		{
			IsPressed = false;
		}
		UpdateVisualState();
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		_wasSelectedOnMouseLeftButtonDown = IsSelected;
		if (!e.Handled)
		{
			// Marking a press on an already selected header as handled hides it from ancestors
			// that listen without handledEventsToo. A press on an unselected header continues
			// upward.
			if (_wasSelectedOnMouseLeftButtonDown)
			{
				e.Handled = true;
			}
			Focus();
			if (e.ButtonState == MouseButtonState.Pressed)
			{
				// Capture keeps move and button-up events arriving here after the pointer leaves,
				// so UpdateIsPressed can drop the pressed look.
				CaptureMouse();
				if (base.IsMouseCaptured)
				{
					if (e.ButtonState == MouseButtonState.Pressed)
					{
						if (!IsPressed)
						{
							IsPressed = true;
						}
					}
					else
					{
						ReleaseMouseCapture();
					}
				}
			}
		}
		base.OnMouseLeftButtonDown(e);
	}

	protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonUp(e);
		if (!e.Handled)
		{
			// Releasing capture raises the lost-capture handler, which is where IsPressed goes
			// back to false.
			e.Handled = true;
			if (base.IsMouseCaptured)
			{
				ReleaseMouseCapture();
			}
		}
	}

	public event EventHandler? Clicked
	{
		add
		{
			// Lock-free add: the handler is combined with a snapshot and stored only if the field
			// still holds that snapshot. Otherwise the loop retries with the value another thread
			// stored.
			EventHandler? handler = _eventHandlerClicked;
			EventHandler? previous;
			do
			{
				previous = handler;
				EventHandler? updated = (EventHandler?)Delegate.Combine(previous, value);
				handler = System.Threading.Interlocked.CompareExchange(ref _eventHandlerClicked, updated, previous);
			}
			while (handler != previous);
		}
		remove
		{
			// Same retry loop for removal. Delegate.Remove returns the list unchanged when the
			// handler is not in it.
			EventHandler? handler = _eventHandlerClicked;
			EventHandler? previous;
			do
			{
				previous = handler;
				EventHandler? updated = (EventHandler?)Delegate.Remove(previous, value);
				handler = System.Threading.Interlocked.CompareExchange(ref _eventHandlerClicked, updated, previous);
			}
			while (handler != previous);
		}
	}

	protected override void OnMouseLeave(MouseEventArgs e)
	{
		base.OnMouseLeave(e);
		UpdateIsPressed();
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		UpdateIsPressed();
	}

	protected override void OnMouseEnter(MouseEventArgs e)
	{
		base.OnMouseEnter(e);
		UpdateIsPressed();
	}

	public PivotHeaderItem()
	{
		_skipVisualState = true;
	}
}

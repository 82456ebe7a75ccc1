namespace Telranix.SolneVo.Controls.Helpers;

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

/// <summary>
/// Class that provides helpers for implementing common states (mouse over, pressed)
/// </summary>
public class CommonStatesHelper
{
	/// <summary>
	/// Optional: Specifies which UIElement receives the mouse events used to calculate
	/// the visual states (IsMouseOver, IsPressed). If this attached property is not set,
	/// this class uses the UIElement the mouse events are attached to.
	/// </summary>
	public static readonly DependencyProperty ClickTargetProperty =
		DependencyProperty.RegisterAttached(
			"ClickTarget",
			typeof(UIElement),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				null,
				(obj, args) => { }
			));

	/// <summary>
	/// Specifies whether this CommonStatesHelper belongs to a template.
	/// </summary>
	public static readonly DependencyProperty IsTemplateClickTargetProperty =
		DependencyProperty.RegisterAttached(
			"IsTemplateClickTarget",
			typeof(bool),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				false,
				OnIsTemplateClickTargetChanged
			));

	/// <summary>
	/// Specifies whether this CommonStatesHelper is attached and detached from the element it is attached to.
	/// </summary>
	public static readonly DependencyProperty AttachProperty =
		DependencyProperty.RegisterAttached(
			"Attach",
			typeof(bool),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				false,
				OnAttachChanged
			));

	/// <summary>
	/// Reports the state of the mouse: whether the mouse cursor is over the element.
	/// </summary>
	public static readonly DependencyProperty IsMouseOverProperty =
		DependencyProperty.RegisterAttached(
			"IsMouseOver",
			typeof(bool),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				false,
				OnIsMouseOverChanged
			));

	/// <summary>
	/// Reports the state of the mouse: whether a mouse button is currently pressed on the element.
	/// </summary>
	public static readonly DependencyProperty IsPressedProperty =
		DependencyProperty.RegisterAttached(
			"IsPressed",
			typeof(bool),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				false,
				OnIsPressedChanged
			));

	/// <summary>
	/// Reports whether the user is (or marked as) holding down the space key.
	/// </summary>
	public static readonly DependencyProperty IsSpaceKeyDownProperty =
		DependencyProperty.RegisterAttached(
			"IsSpaceKeyDown",
			typeof(bool),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				false
			));

	/// <summary>
	/// Specifies the behavior of the UIElement when being clicked.
	/// </summary>
	public static readonly DependencyProperty ClickModeProperty =
		DependencyProperty.RegisterAttached(
			"ClickMode",
			typeof(ClickMode),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				ClickMode.Release
			));

	/// <summary>
	/// Specifies an action that should run when the UIElement is clicked.
	/// </summary>
	/// <remarks>
	/// The UIElement must implement the IClickable interface if you use this property.
	/// </remarks>
	public static readonly DependencyProperty ClickActionProperty =
		DependencyProperty.RegisterAttached(
			"ClickAction",
			typeof(Func<UIElement, bool>),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				null
			));

	/// <summary>
	/// Specifies an ICommand that should run when the UIElement is clicked.
	/// </summary>
	/// <remarks>
	/// The UIElement doesn't need to be an ICommandSource if you use this property.
	/// </remarks>
	public static readonly DependencyProperty ClickCommandProperty =
		DependencyProperty.RegisterAttached(
			"ClickCommand",
			typeof(ICommand),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				null
			));

	/// <summary>
	/// Specifies an Action that should be triggered when IsPressed has changed.
	/// </summary>
	public static readonly DependencyProperty IsPressedChangeActionProperty =
		DependencyProperty.RegisterAttached(
			"IsPressedChangeAction",
			typeof(Action<UIElement,bool>),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				null
			));

	/// <summary>
	/// Specifies an Action that should be triggered when IsMouseOver has changed.
	/// </summary>
	public static readonly DependencyProperty IsMouseOverChangeActionProperty =
		DependencyProperty.RegisterAttached(
			"IsMouseOverChangeAction",
			typeof(Action<UIElement,bool>),
			typeof(CommonStatesHelper),
			new UIPropertyMetadata(
				null
			));

	/// <summary>
	/// Gets the ClickTarget property on a DependencyObject.
	/// </summary>
	public static UIElement GetClickTarget(DependencyObject obj)
	{
		return (UIElement)obj.GetValue(ClickTargetProperty);
	}

	/// <summary>
	/// Sets the ClickTarget property on a DependencyObject.
	/// </summary>
	public static void SetClickTarget(DependencyObject obj, UIElement value)
	{
		obj.SetValue(ClickTargetProperty, value);
	}

	/// <summary>
	/// Gets the IsTemplateClickTarget property on a DependencyObject.
	/// </summary>
	public static bool GetIsTemplateClickTarget(DependencyObject obj)
	{
		return (bool)obj.GetValue(IsTemplateClickTargetProperty);
	}

	/// <summary>
	/// Sets the IsTemplateClickTarget property on a DependencyObject.
	/// </summary>
	public static void SetIsTemplateClickTarget(DependencyObject obj, bool value)
	{
		obj.SetValue(IsTemplateClickTargetProperty, value);
	}
        
	/// <summary>
	/// Handles the IsTemplateClickTarget attached Property being changed.
	/// </summary>
	private static void OnIsTemplateClickTargetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
	{
		if (sender is FrameworkElement element)
		{
			// TemplatedParent is read once the element has loaded, so a change made before loading
			// waits for the Loaded event.
			if (element.IsLoaded)
			{
				if (element.TemplatedParent is UIElement parent)
				{
					// The templated parent then measures hit tests against this element instead of
					// against itself.
					SetClickTarget(parent, element);
				}
			}
			else
			{
				RoutedEventHandler element_OnLoadedHandler = null;
				element_OnLoadedHandler = (sender, e) =>
				{
					// The handler removes itself on the first Loaded event, so the ClickTarget is
					// set only once.
					element.Loaded -= element_OnLoadedHandler;

					if (element.TemplatedParent is UIElement parent)
					{
						SetClickTarget(parent, element);
					}
				};

				element.Loaded += element_OnLoadedHandler;
			}
		}
	}

	/// <summary>
	/// Gets the Attach property on a DependencyObject.
	/// </summary>
	public static bool GetAttach(DependencyObject obj)
	{
		return (bool)obj.GetValue(AttachProperty);
	}

	/// <summary>
	/// Sets the Attach property on a DependencyObject.
	/// </summary>
	public static void SetAttach(DependencyObject obj, bool value)
	{
		obj.SetValue(AttachProperty, value);
	}

	/// <summary>
	/// Removes event handlers for the CommonStatesHelper.
	/// </summary>
	private static void DetachHelper(FrameworkElement element)
	{
		element.MouseEnter -= element_OnMouseEnter;
		element.MouseLeave -= element_OnMouseLeave;
		element.MouseMove -= element_OnMouseMove;
		element.MouseLeftButtonDown -= element_OnMouseLeftButtonDown;
		element.MouseLeftButtonUp -= element_OnMouseLeftButtonUp;
		element.SizeChanged -= element_OnSizeChanged;
		element.LostMouseCapture -= element_OnLostMouseCapture;
		element.LostKeyboardFocus -= element_OnLostKeyboardFocus;
		element.KeyUp -= element_OnKeyUp;
		element.KeyDown -= element_OnKeyDown;
	}

	/// <summary>
	/// Sets event handlers for the CommonStatesHelper.
	/// </summary>
	private static void AttachHelper(FrameworkElement element)
	{
		element.MouseEnter += element_OnMouseEnter;
		element.MouseLeave += element_OnMouseLeave;
		element.MouseMove += element_OnMouseMove;
		element.MouseLeftButtonDown += element_OnMouseLeftButtonDown;
		element.MouseLeftButtonUp += element_OnMouseLeftButtonUp;
		element.SizeChanged += element_OnSizeChanged;
		element.LostMouseCapture += element_OnLostMouseCapture;
		element.LostKeyboardFocus += element_OnLostKeyboardFocus;
		element.KeyUp += element_OnKeyUp;
		element.KeyDown += element_OnKeyDown;
	}

	/// <summary>
	/// Handles the Loaded event of the element by attaching the event handlers once.
	/// </summary>
	private static void element_OnLoadedAttach(object sender, RoutedEventArgs args)
	{
		var element = (FrameworkElement)sender;

		element.Loaded -= element_OnLoadedAttach;
		AttachHelper(element);
	}

	/// <summary>
	/// Handles the Attach attached Property being changed.
	/// </summary>
	private static void OnAttachChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
	{
		if (sender is FrameworkElement element)
		{
			if ((bool)args.NewValue)
			{
				// Setting Attach to true twice adds the handlers twice, so each event would fire
				// twice per element.
				AttachHelper(element);
			}
			else
			{
				DetachHelper(element);
			}
		}
	}

	/// <summary>
	/// Gets the IsMouseOver property on a DependencyObject.
	/// </summary>
	public static bool GetIsMouseOver(DependencyObject obj)
	{
		return (bool)obj.GetValue(IsMouseOverProperty);
	}

	/// <summary>
	/// Sets the IsMouseOver property on a DependencyObject.
	/// </summary>
	public static void SetIsMouseOver(DependencyObject obj, bool value)
	{
		obj.SetValue(IsMouseOverProperty, value);
	}

	/// <summary>
	/// Handles the IsMouseOver attached Property being changed.
	/// </summary>
	private static void OnIsMouseOverChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
	{
		if (sender is UIElement element)
		{
			Action<UIElement,bool> action = GetIsMouseOverChangeAction(element);
			if (action != null)
			{
				action(element, (bool)args.NewValue);
			}
		}
	}

	/// <summary>
	/// Updates the MouseOver state of the CommonStatesHelper.
	/// </summary>
	private static void UpdateMouseOver(UIElement element)
	{
		// Use ClickTarget if it exists, otherwise fall back on "element".
		var target = GetClickTarget(element) ?? element;
		// GetPosition returns coordinates relative to the target. The range test below checks the
		// target's own bounds, with the edges counted as inside.
		Point p = Mouse.PrimaryDevice.GetPosition(target);

		if ((p.X >= 0) &&
		    (p.X <= target.RenderSize.Width) &&
		    (p.Y >= 0) &&
		    (p.Y <= target.RenderSize.Height))
		{
			if (GetIsMouseOver(element) == false)
			{
				SetIsMouseOver(element, true);
				Debug.Print("IsMouseOver set to true explicitly.");
			}
		}
		else
		{
			// ClearValue is used instead of setting false, so a value from a style or an
			// inheritance source can apply again.
			element.ClearValue(IsMouseOverProperty);
			Debug.Print("IsMouseOver cleared / inherited again from other element.");
		}
	}

	/// <summary>
	/// Updates the Pressed state of the CommonStatesHelper.
	/// </summary>
	private static void UpdatePressed(UIElement element)
	{
		// Use ClickTarget if it exists, otherwise fall back on "element".
		var target = GetClickTarget(element) ?? element;
		var p = Mouse.PrimaryDevice.GetPosition(target);

		if ((p.X >= 0) &&
		    (p.X <= target.RenderSize.Width) &&
		    (p.Y >= 0) &&
		    (p.Y <= target.RenderSize.Height))
		{
			if (GetIsPressed(element) == false)
			{
				SetIsPressed(element, true);
				Debug.Print("IsPressed set to true explicitly.");
			}
		}
		else
		{
			element.ClearValue(IsPressedProperty);
			Debug.Print("IsPressed cleared / inherited again from other element.");
		}
	}

	/// <summary>
	/// Handles the SizeChanged event of the element.
	/// </summary>
	private static void element_OnSizeChanged(object sender, SizeChangedEventArgs args)
	{
		var element = (UIElement)sender;

		if (element.IsMouseCaptured)
		{
			// The pressed state follows the cursor only while this element holds capture with the
			// left button down. A press made with the space key is left alone.
			if ((Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed) &&
			    !GetIsSpaceKeyDown(element))
			{
				// Update the value of IsPressed.
				UpdatePressed(element);
			}
		}
	}

	/// <summary>
	/// Handles the MouseMove event of the element.
	/// </summary>
	private static void element_OnMouseMove(object sender, MouseEventArgs args)
	{
		var element = (UIElement)sender;

		if ((GetClickMode(element) != ClickMode.Hover) &&
		    element.IsMouseCaptured)
		{
			if ((Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed) &&
			    !GetIsSpaceKeyDown(element))
			{
				// Update the value of IsPressed.
				UpdatePressed(element);
			}
		}

		// Update the value of IsMouseOver.
		UpdateMouseOver(element);
	}

	/// <summary>
	/// Handles the MouseLeftButtonDown event of the element.
	/// </summary>
	private static void element_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
	{
		var element = (UIElement)sender;

		if (GetClickMode(element) != ClickMode.Hover)
		{
			// The element takes focus first, so the key handlers and LostKeyboardFocus act on it
			// during the press.
			element.Focus();

			if (args.ButtonState == MouseButtonState.Pressed)
			{
				element.CaptureMouse();

				if (element.IsMouseCaptured)
				{
					if (args.ButtonState == MouseButtonState.Pressed)
					{
						// Only update the value of IsPressed if it is currently false.
						if (!GetIsPressed(element))
						{
							// Update the value of IsPressed.
							SetIsPressed(element, true);
							Debug.Print("IsPressed set to true explicitly.");
						}
					}
					else
					{
						element.ReleaseMouseCapture();
					}
				}
			}

			// In Press mode the click runs on button down. If it throws, the pressed state and the
			// mouse capture are undone before the exception spreads.
			if (GetClickMode(element) == ClickMode.Press)
			{
				var mouseButtonDown = true;
				try
				{
					ExecuteButtonClick(element);

					mouseButtonDown = false;
				}
				finally
				{
					if (mouseButtonDown)
					{
						SetIsPressed(element, false);
						element.ReleaseMouseCapture();
					}
				}
			}
		}
	}

	/// <summary>
	/// Handles the MouseLeftButtonUp event of the element.
	/// </summary>
	private static void element_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
	{
		var element = (UIElement)sender;

		if (GetClickMode(element) != ClickMode.Hover)
		{
			// This is computed before the capture is released, because releasing it raises
			// LostMouseCapture, which clears IsPressed.
			var fireClickHandler =
				(!GetIsSpaceKeyDown(element) && GetIsPressed(element) && (GetClickMode(element) == ClickMode.Release));

			if (element.IsMouseCaptured && !GetIsSpaceKeyDown(element))
			{
				// Release the mouse capture (which triggers another MouseUp internally)
				element.ReleaseMouseCapture();
			}

			if (fireClickHandler)
			{
				ExecuteButtonClick(element);
			}
		}
	}

	/// <summary>
	/// Handles the LostMouseCapture event of the element.
	/// </summary>
	private static void element_OnLostMouseCapture(object sender, MouseEventArgs args)
	{
		var element = (UIElement)sender;

		// The check on OriginalSource ignores capture changes that bubble up from child elements.
		var handleIsPressed = ReferenceEquals(args.OriginalSource, element) && (GetClickMode(element) != ClickMode.Hover) && !GetIsSpaceKeyDown(element);

		if (handleIsPressed)
		{
			// Remove the IsKeyboardFocused bit when the button loses mouse capture and keyboard focus isn't in its template.
			if (element.IsKeyboardFocused && !IsFocusInsideButtonTemplate(element))
			{
				// Try to force focus away from the visual and to our FocusScope if the Window has focus.
				Keyboard.Focus(null);
			}

			SetIsPressed(element, false);
		}
	}

	/// <summary>
	/// Handles the MouseEnter event of the element.
	/// </summary>
	private static void element_OnMouseEnter(object sender, MouseEventArgs args)
	{
		var element = (UIElement)sender;

		GoMouseOverAnimation(element);

		// Update the value of IsMouseOver.
		UpdateMouseOver(element);
	}

	/// <summary>
	/// Handles the MouseLeave event of the element.
	/// </summary>
	private static void element_OnMouseLeave(object sender, MouseEventArgs args)
	{
		var element = (UIElement)sender;

		GoMouseOverAnimation(element);

		// Update the value of IsMouseOver.
		UpdateMouseOver(element);
	}

	/// <summary>
	/// Send IsMouseOver to the visual states.
	/// </summary>
	private static bool GoMouseOverAnimation(UIElement element)
	{
		// In Hover mode, entering the element both presses and clicks it, and leaving releases it.
		// The return value reports whether Hover mode applied.
		if (GetClickMode(element) == ClickMode.Hover)
		{
			if (element.IsMouseOver)
			{
				// if we're hovering, act as if we're pressed too
				SetIsPressed(element, true);

				ExecuteButtonClick(element);
			}
			else
			{
				SetIsPressed(element, false);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Handles the KeyDown event of the element.
	/// </summary>
	private static void element_OnKeyDown(object sender, KeyEventArgs args)
	{
		var element = (UIElement)sender;

		if (GetClickMode(element) == ClickMode.Hover)
		{
			return;
		}

		// These are modified versions of the underlying methods from PresentationFramework.
		// The default implementation only considers OriginalSource, which prevents firing
		// input events if the button content isn't focusable internally (such as static / disabled controls).
		if (args.Key == Key.Space)
		{
			// A space key pressed together with Alt alone is ignored. Space is also ignored while
			// the mouse already holds capture or the key event came from a child.
			if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt &&
			    !element.IsMouseCaptured &&
			    ReferenceEquals(args.OriginalSource, element))
			{
				SetIsSpaceKeyDown(element, true);
				SetIsPressed(element, true);

				element.CaptureMouse();

				if (GetClickMode(element) == ClickMode.Press)
				{
					ExecuteButtonClick(element);
				}
			}
		}
		else if (args.Key == Key.Return &&
		         (bool)element.GetValue(KeyboardNavigation.AcceptsReturnProperty)) // use KeyboardNavigation.AcceptsReturnProperty instead of Button.IsCancelProperty because we need the original property type
		{
			if (ReferenceEquals(args.OriginalSource, element))
			{
				SetIsSpaceKeyDown(element, false);
				SetIsPressed(element, false);

				if (element.IsMouseCaptured)
				{
					element.ReleaseMouseCapture();
				}

				ExecuteButtonClick(element);
			}
		}
		else
		{
			// If the space key is down and some other key is pressed, stop tracking IsSpaceKeyDown.
			if (GetIsSpaceKeyDown(element))
			{
				SetIsPressed(element, false);
				SetIsSpaceKeyDown(element, false);

				if (element.IsMouseCaptured)
				{
					element.ReleaseMouseCapture();
				}
			}
		}
	}

	private static bool IsMouseButtonUp()
	{
		return InputManager.Current.PrimaryMouseDevice.LeftButton == MouseButtonState.Released;
	}

	/// <summary>
	/// Handles the KeyUp event of the element.
	/// </summary>
	private static void element_OnKeyUp(object sender, KeyEventArgs args)
	{
		var element = (UIElement)sender;

		if (GetClickMode(element) == ClickMode.Hover)
		{
			return;
		}

		if ((args.Key != Key.Space) ||
		    !GetIsSpaceKeyDown(element) ||
		    ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == ModifierKeys.Alt))
		{
			return;
		}

		SetIsSpaceKeyDown(element, false);

		// "The user released the space key, but the left mouse button is still being held.
		// Perform like a normal mouse up as long as the cursor is over the target element.
		if (IsMouseButtonUp())
		{
			// See if the mouse click should still be processed.
			bool fireClickHandler = (GetIsPressed(element) && (GetClickMode(element) == ClickMode.Release));

			if (element.IsMouseCaptured)
			{
				// Release the mouse capture (which triggers another MouseUp internally)
				element.ReleaseMouseCapture();
			}

			if (fireClickHandler)
			{
				ExecuteButtonClick(element);
			}
		}
		else if (element.IsMouseCaptured)
		{
			// Update the value of IsPressed.
			UpdatePressed(element);
		}
	}

	/// <summary>
	/// Handles the LostKeyboardFocus event of the element.
	/// </summary>
	private static void element_OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs args)
	{
		var element = (UIElement)sender;

		if ((GetClickMode(element) != ClickMode.Hover) &&
		    ReferenceEquals(args.OriginalSource, element))
		{
			// Clear the IsPressed property if it is true.
			// This implements the case for space or enter key.
			if (GetIsPressed(element))
			{
				SetIsPressed(element, false);
			}

			if (element.IsMouseCaptured)
			{
				element.ReleaseMouseCapture();
			}

			SetIsSpaceKeyDown(element, false);
		}
	}

	/// <summary>
	/// Gets the IsPressed attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static bool GetIsPressed(DependencyObject obj)
	{
		return (bool)obj.GetValue(IsPressedProperty);
	}

	/// <summary>
	/// Sets the IsPressed attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static void SetIsPressed(DependencyObject element, bool pressed)
	{
		// Passing false clears the local value instead of storing false, which matches how
		// UpdatePressed resets the state.
		if (pressed)
		{
			element.SetValue(IsPressedProperty, true);
		}
		else
		{
			element.ClearValue(IsPressedProperty);
		}
	}

	/// <summary>
	/// Handles the IsPressed attached Property being changed.
	/// </summary>
	private static void OnIsPressedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
	{
		if (sender is UIElement element)
		{
			Action<UIElement,bool> action = GetIsPressedChangeAction(element);
			if (action != null)
			{
				action(element, (bool)args.NewValue);
			}
		}
	}

	/// <summary>
	/// Gets the IsSpaceKeyDown attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static bool GetIsSpaceKeyDown(DependencyObject element)
	{
		return (bool)element.GetValue(IsSpaceKeyDownProperty);
	}

	/// <summary>
	/// Sets the IsSpaceKeyDown attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static void SetIsSpaceKeyDown(DependencyObject element, bool value)
	{
		element.SetValue(IsSpaceKeyDownProperty, value);
	}

	/// <summary>
	/// Gets the ClickMode attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static ClickMode GetClickMode(DependencyObject element)
	{
		return (ClickMode)element.GetValue(ClickModeProperty);
	}

	/// <summary>
	/// Sets the ClickMode attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static void SetClickMode(DependencyObject element, ClickMode value)
	{
		element.SetValue(ClickModeProperty, value);
	}

	/// <summary>
	/// Gets the Func<UIElement,bool> attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static Func<UIElement,bool> GetClickAction(DependencyObject element)
	{
		return (Func<UIElement,bool>)element.GetValue(ClickActionProperty);
	}

	/// <summary>
	/// Sets the Func<UIElement,bool> attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static void SetClickAction(DependencyObject element, Func<UIElement,bool> value)
	{
		element.SetValue(ClickActionProperty, value);
	}

	/// <summary>
	/// Gets the ICommand attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static ICommand GetClickCommand(DependencyObject element)
	{
		return (ICommand)element.GetValue(ClickCommandProperty);
	}

	/// <summary>
	/// Sets the ICommand attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static void SetClickCommand(DependencyObject element, ICommand value)
	{
		element.SetValue(ClickCommandProperty, value);
	}


	/// <summary>
	/// Gets the Action<UIElement,bool> attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static Action<UIElement,bool> GetIsPressedChangeAction(DependencyObject element)
	{
		return (Action<UIElement,bool>)element.GetValue(IsPressedChangeActionProperty);
	}

	/// <summary>
	/// Sets the Action attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static void SetIsPressedChangeAction(DependencyObject element, Action<UIElement,bool> value)
	{
		element.SetValue(IsPressedChangeActionProperty, value);
	}

	/// <summary>
	/// Gets the Action<UIElement,bool> attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static Action<UIElement,bool> GetIsMouseOverChangeAction(DependencyObject element)
	{
		return (Action<UIElement,bool>)element.GetValue(IsMouseOverChangeActionProperty);
	}

	/// <summary>
	/// Sets the Action<UIElement,bool> attached property on the given element.
	/// Implemented as a dependency property in order to support binding.
	/// </summary>
	public static void SetIsMouseOverChangeAction(DependencyObject element, Action<UIElement,bool> value)
	{
		element.SetValue(IsMouseOverChangeActionProperty, value);
	}

	/// <summary>
	/// Executes a "click" on the element based on its ClickMode.
	/// </summary>
	private static void ExecuteButtonClick(UIElement element)
	{
		// ClickAction and ClickCommand both run when both are set. IClickable or ICommandSource is
		// used only when neither handles the click.
		var processed = false;

		var action = GetClickAction(element);
		if (action != null)
		{
			processed = action(element);
		}

		var command = GetClickCommand(element);
		if (command != null)
		{
			if (command.CanExecute(element))
			{
				command.Execute(element);
			}

			// A command counts as handled even when CanExecute returns false.
			processed = true;
		}

		if (!processed)
		{
			if (element is IClickable clickable)
			{
				clickable.OnClick();
			}
			else if (element is ICommandSource commandSource)
			{
				CommandHelpers.ExecuteCommandSource(commandSource);
			}
		}
	}

	/// <summary>
	/// Determines whether the element's focus scope is missing or has no visual parent.
	/// </summary>
	private static bool IsFocusInsideButtonTemplate(UIElement element)
	{
		// This returns true when the focus scope is missing, is not a Visual, or has no visual
		// parent.
		return !(FocusManager.GetFocusScope(element) is Visual focusScope) || (VisualTreeHelper.GetParent(focusScope) == null);
	}
}

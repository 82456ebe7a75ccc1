/*
 * A custom window title bar that takes over the window's caption, drag, double-click, system menu
 * and caption-button behaviour for the window that hosts it. Its look comes from a default style
 * keyed to its own type. OnApplyTemplate finds named parts in that template and wires their events
 * to private handlers. Those handlers find the host window with Window.GetWindow at the time each
 * event fires. Dragging uses the Win32 caption-drag loop rather than moving the window itself, and
 * the nested DragContext carries the state needed to pick the drag back up after a maximized
 * window is restored.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using App.Metadata;
using Microsoft.Xaml.Behaviors;
using WindowState = System.Windows.WindowState;

namespace Telranix.SolneVo.Controls;

public sealed class WindowTitleBar : ContentControl
{
	/// <summary>
	/// Template parts are kept in fields so the next OnApplyTemplate can detach handlers from the
	/// old parts before it looks up the new ones.
	/// </summary>
	private Thumb thumb;

	private ButtonBase backButton;

	private ButtonBase restoreButton;

	private ButtonBase minimizeButton;

	private ButtonBase maximizeButton;

	private ButtonBase closeButton;

	private ButtonBase darkButton;

	private ButtonBase lightButton;

	private ButtonBase fullScreenButton;

	private ButtonBase backToWindowButton;

	private ButtonBase switchButton;

	public static readonly DependencyProperty CaptionHeightProperty;

	public static readonly DependencyProperty HandlesChromeProperty;

	public static readonly DependencyProperty WindowMinWidthProperty;

	public static readonly DependencyProperty WindowMinHeightProperty;

	public static readonly DependencyProperty TitleProperty;

	public static readonly DependencyProperty TitleTemplateProperty;

	public static readonly DependencyProperty IsActiveProperty;

	public static readonly DependencyProperty IsBackButtonVisibleProperty;

	public static readonly DependencyProperty InactiveForegroundProperty;

	public static readonly DependencyProperty InactiveBackgroundProperty;

	public static readonly DependencyProperty IsToggleThemeButtonVisibleProperty;

	public static readonly DependencyProperty CurrentThemeProperty;

	public static readonly DependencyProperty LeftContentProperty;

	public static readonly DependencyProperty RightContentProperty;

	public static readonly DependencyProperty IconProperty;

	public static readonly DependencyProperty AreChromeButtonsVisibleProperty;

	public static readonly DependencyProperty ShowSystemMenuOnRightClickProperty;

	public double CaptionHeight
	{
		get
		{
			return (double)GetValue(CaptionHeightProperty);
		}
		set
		{
			SetValue(CaptionHeightProperty, value);
		}
	}

	static WindowTitleBar()
	{
		// Defaults: a 32-pixel caption, minimum window size 330 by 330, Light theme, and chrome
		// handling, chrome buttons and the right-click system menu all on. WindowMinWidth and
		// WindowMinHeight are registered as int, so bindings must supply whole numbers.
		CaptionHeightProperty = DependencyProperty.Register("CaptionHeight", typeof(double), typeof(WindowTitleBar), new PropertyMetadata(32.0));
		HandlesChromeProperty = DependencyProperty.Register("HandlesChrome", typeof(bool), typeof(WindowTitleBar), new PropertyMetadata(true));
		WindowMinWidthProperty = DependencyProperty.Register("WindowMinWidth", typeof(int), typeof(WindowTitleBar), new PropertyMetadata(330));
		WindowMinHeightProperty = DependencyProperty.Register("WindowMinHeight", typeof(int), typeof(WindowTitleBar), new PropertyMetadata(330));
		TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(WindowTitleBar), new PropertyMetadata((object)null));
		TitleTemplateProperty = DependencyProperty.Register("TitleTemplate", typeof(DataTemplate), typeof(WindowTitleBar), new PropertyMetadata((object)null));
		IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(WindowTitleBar), new PropertyMetadata(false));
		IsBackButtonVisibleProperty = DependencyProperty.Register("IsBackButtonVisible", typeof(bool), typeof(WindowTitleBar), new PropertyMetadata(false));
		InactiveForegroundProperty = DependencyProperty.Register("InactiveForeground", typeof(Brush), typeof(WindowTitleBar), new PropertyMetadata((object)null));
		InactiveBackgroundProperty = DependencyProperty.Register("InactiveBackground", typeof(Brush), typeof(WindowTitleBar), new PropertyMetadata((object)null));
		IsToggleThemeButtonVisibleProperty = DependencyProperty.Register("IsToggleThemeButtonVisible", typeof(bool), typeof(WindowTitleBar), new PropertyMetadata(false));
		CurrentThemeProperty = DependencyProperty.Register("CurrentTheme", typeof(ApplicationTheme), typeof(WindowTitleBar), new PropertyMetadata(ApplicationTheme.Light));
		LeftContentProperty = DependencyProperty.Register("LeftContent", typeof(object), typeof(WindowTitleBar), new PropertyMetadata((object)null));
		RightContentProperty = DependencyProperty.Register("RightContent", typeof(object), typeof(WindowTitleBar), new PropertyMetadata((object)null));
		IconProperty = DependencyProperty.Register("Icon", typeof(IconElement), typeof(WindowTitleBar), new PropertyMetadata((object)null));
		AreChromeButtonsVisibleProperty = DependencyProperty.Register("AreChromeButtonsVisible", typeof(bool), typeof(WindowTitleBar), new PropertyMetadata(true));
		ShowSystemMenuOnRightClickProperty = DependencyProperty.Register("ShowSystemMenuOnRightClick", typeof(bool), typeof(WindowTitleBar), new PropertyMetadata(true));
		// Overriding DefaultStyleKey makes WPF look up this control's style by its own type
		// instead of ContentControl's, which is where the PART_Thumb and button template children
		// come from.
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowTitleBar), new FrameworkPropertyMetadata(typeof(WindowTitleBar)));
	}

	public override void OnApplyTemplate()
	{
		// Handlers are removed from the previously found parts first, so re-templating never
		// leaves a part wired twice or an old part still raising clicks.
		if (backButton != null)
		{
			backButton.Click -= OnBackButtonClick;
		}
		if (closeButton != null)
		{
			closeButton.Click -= OnCloseButtonClick;
		}
		if (restoreButton != null)
		{
			restoreButton.Click -= OnRestoreButtonClick;
		}
		if (minimizeButton != null)
		{
			minimizeButton.Click -= OnMinimizeButtonClick;
		}
		if (maximizeButton != null)
		{
			maximizeButton.Click -= OnMaximizeButtonClick;
		}
		if (darkButton != null)
		{
			darkButton.Click -= OnThemeButtonClick;
		}
		if (lightButton != null)
		{
			lightButton.Click -= OnThemeButtonClick;
		}
		if (thumb != null)
		{
			thumb.DragDelta -= OnThumbDragDelta;
			thumb.MouseDoubleClick -= OnThumbMouseDoubleClick;
			thumb.PreviewMouseLeftButtonUp -= OnThumbPreviewMouseLeftButtonUp;
			thumb.MouseRightButtonUp -= OnThumbMouseRightButtonUp;
		}
		base.OnApplyTemplate();
		// A WindowChromeBehavior2 is added when the template is applied while HandlesChrome is
		// true and the window has none yet. When the control is not yet in a window, nothing is added.
		if (HandlesChrome)
		{
			Window window = Window.GetWindow(this);
			if (window != null && !Interaction.GetBehaviors(window).OfType<WindowChromeBehavior2>().Any())
			{
				((FreezableCollection<Behavior>)Interaction.GetBehaviors(window)).Add((Behavior)new WindowChromeBehavior2());
			}
		}
		// Each lookup uses "as", so a template that lacks a part leaves that field null and the
		// matching handler is simply not attached.
		thumb = base.GetTemplateChild("PART_Thumb") as Thumb;
		if (thumb != null)
		{
			thumb.DragDelta += OnThumbDragDelta;
			thumb.MouseDoubleClick += OnThumbMouseDoubleClick;
			thumb.PreviewMouseLeftButtonUp += OnThumbPreviewMouseLeftButtonUp;
			thumb.MouseRightButtonUp += OnThumbMouseRightButtonUp;
		}
		backButton = base.GetTemplateChild("BackButton") as ButtonBase;
		restoreButton = base.GetTemplateChild("RestoreButton") as ButtonBase;
		minimizeButton = base.GetTemplateChild("MinimizeButton") as ButtonBase;
		maximizeButton = base.GetTemplateChild("MaximizeButton") as ButtonBase;
		closeButton = base.GetTemplateChild("CloseButton") as ButtonBase;
		fullScreenButton = base.GetTemplateChild("FullScreenButton") as ButtonBase;
		backToWindowButton = base.GetTemplateChild("BackToWindowButton") as ButtonBase;
		switchButton = base.GetTemplateChild("SwitchButton") as ButtonBase;
		darkButton = base.GetTemplateChild("DarkButton") as ButtonBase;
		lightButton = base.GetTemplateChild("LightButton") as ButtonBase;
		if (backButton != null)
		{
			backButton.Click += OnBackButtonClick;
		}
		if (closeButton != null)
		{
			closeButton.Click += OnCloseButtonClick;
		}
		if (restoreButton != null)
		{
			restoreButton.Click += OnRestoreButtonClick;
		}
		if (minimizeButton != null)
		{
			minimizeButton.Click += OnMinimizeButtonClick;
		}
		if (maximizeButton != null)
		{
			maximizeButton.Click += OnMaximizeButtonClick;
		}
		if (darkButton != null)
		{
			darkButton.Click += OnThemeButtonClick;
		}
		if (lightButton != null)
		{
			lightButton.Click += OnThemeButtonClick;
		}
	}

	public bool HandlesChrome
	{
		get
		{
			return (bool)GetValue(HandlesChromeProperty);
		}
		set
		{
			SetValue(HandlesChromeProperty, value);
		}
	}

	/// <summary>
	/// All four caption buttons act on whichever window holds the control at click time, not on a
	/// window captured earlier.
	/// </summary>
	private void OnCloseButtonClick(object sender, RoutedEventArgs e)
	{
		SystemCommands.CloseWindow(Window.GetWindow(this));
	}

	private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
	{
		SystemCommands.MinimizeWindow(Window.GetWindow(this));
	}

	private void OnMaximizeButtonClick(object sender, RoutedEventArgs e)
	{
		SystemCommands.MaximizeWindow(Window.GetWindow(this));
	}

	private void OnRestoreButtonClick(object sender, RoutedEventArgs e)
	{
		SystemCommands.RestoreWindow(Window.GetWindow(this));
	}

	/// <summary>
	/// Every click raises BackButtonClick with a fresh CancelEventArgs, so a handler that sets
	/// Cancel affects only that one click.
	/// </summary>
	private void OnBackButtonClick(object sender, RoutedEventArgs e)
	{
		CancelEventArgs cancelEventArgs = new CancelEventArgs();
		BackButtonClick?.Invoke(this, cancelEventArgs);
		_ = cancelEventArgs.Cancel;
	}

	/// <summary>
	/// The dark and light buttons share this handler, so each one toggles the theme: Dark becomes
	/// Light, and any other value becomes Dark.
	/// </summary>
	private void OnThemeButtonClick(object sender, RoutedEventArgs e)
	{
		CurrentTheme = ((CurrentTheme != ApplicationTheme.Dark) ? ApplicationTheme.Dark : ApplicationTheme.Light);
	}

	/// <summary>
	/// Raised only from the template's BackButton part, with this title bar as the sender.
	/// </summary>
	public event TypedEventHandler<WindowTitleBar, CancelEventArgs> BackButtonClick;

	public int WindowMinWidth
	{
		get
		{
			return (int)GetValue(WindowMinWidthProperty);
		}
		set
		{
			SetValue(WindowMinWidthProperty, value);
		}
	}

	public int WindowMinHeight
	{
		get
		{
			return (int)GetValue(WindowMinHeightProperty);
		}
		set
		{
			SetValue(WindowMinHeightProperty, value);
		}
	}

	public object Title
	{
		get
		{
			return GetValue(TitleProperty);
		}
		set
		{
			SetValue(TitleProperty, value);
		}
	}

	public DataTemplate TitleTemplate
	{
		get
		{
			return (DataTemplate)GetValue(TitleTemplateProperty);
		}
		set
		{
			SetValue(TitleTemplateProperty, value);
		}
	}

	public bool IsActive
	{
		get
		{
			return (bool)GetValue(IsActiveProperty);
		}
		set
		{
			SetValue(IsActiveProperty, value);
		}
	}

	public bool IsBackButtonVisible
	{
		get
		{
			return (bool)GetValue(IsBackButtonVisibleProperty);
		}
		set
		{
			SetValue(IsBackButtonVisibleProperty, value);
		}
	}

	public Brush InactiveForeground
	{
		get
		{
			return (Brush)GetValue(InactiveForegroundProperty);
		}
		set
		{
			SetValue(InactiveForegroundProperty, value);
		}
	}

	public Brush InactiveBackground
	{
		get
		{
			return (Brush)GetValue(InactiveBackgroundProperty);
		}
		set
		{
			SetValue(InactiveBackgroundProperty, value);
		}
	}

	public bool IsToggleThemeButtonVisible
	{
		get
		{
			return (bool)GetValue(IsToggleThemeButtonVisibleProperty);
		}
		set
		{
			SetValue(IsToggleThemeButtonVisibleProperty, value);
		}
	}

	public ApplicationTheme CurrentTheme
	{
		get
		{
			return (ApplicationTheme)GetValue(CurrentThemeProperty);
		}
		set
		{
			SetValue(CurrentThemeProperty, value);
		}
	}

	public object LeftContent
	{
		get
		{
			return GetValue(LeftContentProperty);
		}
		set
		{
			SetValue(LeftContentProperty, value);
		}
	}

	public object RightContent
	{
		get
		{
			return GetValue(RightContentProperty);
		}
		set
		{
			SetValue(RightContentProperty, value);
		}
	}

	public IconElement Icon
	{
		get
		{
			return (IconElement)GetValue(IconProperty);
		}
		set
		{
			SetValue(IconProperty, value);
		}
	}

	public bool AreChromeButtonsVisible
	{
		get
		{
			return (bool)GetValue(AreChromeButtonsVisibleProperty);
		}
		set
		{
			SetValue(AreChromeButtonsVisibleProperty, value);
		}
	}

	public bool ShowSystemMenuOnRightClick
	{
		get
		{
			return (bool)GetValue(ShowSystemMenuOnRightClickProperty);
		}
		set
		{
			SetValue(ShowSystemMenuOnRightClickProperty, value);
		}
	}

	/// <summary>
	/// Shows the window's system menu at the cursor when the caption is right-clicked, then carries
	/// out the chosen item. The window is looked up before the setting is checked, but it is only
	/// used once the setting is on.
	/// </summary>
	private void OnThumbMouseRightButtonUp(object sender, MouseButtonEventArgs e)
	{
		Window window = Window.GetWindow(this);
		if (!ShowSystemMenuOnRightClick)
		{
			return;
		}
		// The click point is taken relative to the window and then converted to screen
		// coordinates, because TrackPopupMenuEx places the menu in screen pixels.
		Point position = e.GetPosition(window);
		HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual(window);
		Point point = window.PointToScreen(position);
		IntPtr handle = hwndSource.Handle;
		IntPtr systemMenu = Win32Methods.GetSystemMenu(handle, false);
		// The 0x100 flag makes TrackPopupMenuEx return the chosen command instead of sending it.
		// The system's menu-drop alignment metric is ORed in, so the menu opens on the side the
		// system setting asks for.
		uint command = Win32Methods.TrackPopupMenuEx(systemMenu, 0x100u | (uint)Win32Methods.GetSystemMetrics(SystemMetric.SM_MENUDROPALIGNMENT), (int)point.X, (int)point.Y, handle, IntPtr.Zero);
		// A result of zero means the menu was dismissed without a choice. Any other value is
		// posted back as WM_SYSCOMMAND, so the window runs it exactly as if it came from its own
		// system menu.
		if (command != 0)
		{
			Win32Methods.PostMessage(handle, WindowMessage.WM_SYSCOMMAND, new IntPtr(command), IntPtr.Zero);
		}
	}

	private void OnThumbPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		// Capture is released only when the button-up comes from the thumb itself, not from a
		// child element inside it whose own capture handling should stay as it is.
		if (e.Source == e.OriginalSource)
		{
			Mouse.Capture(null);
		}
	}

	/// <summary>
	/// Each drag event builds its own DragContext. Moves of 2 pixels or less on both axes are
	/// ignored, so a plain click or a small jitter does not start a window drag.
	/// </summary>
	private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
	{
		DragContext dragContext = new DragContext();
		dragContext.thumb = (Thumb)sender;
		dragContext.window = Window.GetWindow(this);
		if (Math.Abs(e.HorizontalChange) > 2.0 || Math.Abs(e.VerticalChange) > 2.0)
		{
			dragContext.window.VerifyAccess();
			bool isMaximized = dragContext.window.WindowState == WindowState.Maximized;
			// The thumb's mouse capture is released before the caption message is sent. The window
			// then enters the system's own move loop instead of the thumb continuing to receive
			// drag events.
			Win32Methods.ReleaseCapture();
			// A maximized window gets restored by the system when the drag starts. The
			// StateChanged hook lets the context put mouse capture back on the thumb once the
			// window is Normal again.
			if (isMaximized)
			{
				dragContext.stateChangedHandler = null;
				dragContext.stateChangedHandler = dragContext.OnWindowStateChanged;
				dragContext.window.StateChanged -= dragContext.stateChangedHandler;
				dragContext.window.StateChanged += dragContext.stateChangedHandler;
			}
			Point point = dragContext.window.PointToScreen(Mouse.GetPosition(dragContext.window));
			int x = (int)point.X;
			int y = (int)point.Y;
			// The wParam of 2 is the caption hit-test code, so the window acts as if its title bar
			// were pressed. The lParam packs x into the low 16 bits and y into the high 16 bits:
			// for x=100 and y=50 it is 100 | (50 << 16) = 3276900.
			Win32Methods.SendMessage(CriticalHandle, WindowMessage.WM_NCLBUTTONDOWN, (IntPtr)2, new IntPtr((x & 0xFFFF) | (y << 16)));
		}
	}

	/// <summary>
	/// A left double-click toggles between maximized and restored, but only for windows the user
	/// can resize. Setting Handled stops the double-click from being processed further once it has
	/// been used.
	/// </summary>
	private void OnThumbMouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		if (e.ChangedButton == MouseButton.Left)
		{
			Window window = Window.GetWindow(this);
			if (window.ResizeMode == ResizeMode.CanResizeWithGrip || window.ResizeMode == ResizeMode.CanResize)
			{
				// Only Normal goes to maximized. Every other state, maximized or minimized, goes
				// through RestoreWindow.
				if (window.WindowState == WindowState.Normal)
				{
					SystemCommands.MaximizeWindow(window);
				}
				else
				{
					SystemCommands.RestoreWindow(window);
				}
				e.Handled = true;
			}
		}
	}

	/// <summary>
	/// Reads Window's non-public CriticalHandle property through reflection. If the property cannot
	/// be found, the result is IntPtr.Zero.
	/// </summary>
	private IntPtr CriticalHandle
	{
		get
		{
			Window window = Window.GetWindow(this);
			return (IntPtr)(typeof(Window).GetProperty("CriticalHandle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(window, new object[0]) ?? IntPtr.Zero);
		}
	}

	/// <summary>
	/// Holds what the StateChanged callback needs after the drag handler has returned: the window,
	/// the thumb to recapture, and its own delegate so it can unsubscribe itself.
	/// </summary>
	private sealed class DragContext
	{
		public Window window;

		public Thumb thumb;

		public EventHandler stateChangedHandler;

		internal void OnWindowStateChanged(object sender, EventArgs args)
		{
			// The handler removes itself on the first state change it sees, so it reacts to at
			// most one transition per drag. It recaptures the thumb only if that transition ended
			// in Normal.
			window.StateChanged -= stateChangedHandler;
			if (window.WindowState == WindowState.Normal)
			{
				Mouse.Capture(thumb, CaptureMode.Element);
			}
		}
	}
}

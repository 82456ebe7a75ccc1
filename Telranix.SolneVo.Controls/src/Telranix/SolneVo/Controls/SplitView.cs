/*
 * Implements a content control with a side pane that can sit inline or overlay the content, either
 * fully hidden or shrunk to a compact strip when closed. Dependency-property callbacks drive two
 * paths. Changes to the pane lengths recompute the numbers in TemplateSettings that the template
 * binds to. Changes to the open state, display mode, placement and overlay mode re-pick named
 * visual states. State switches are held back until OnApplyTemplate ends the loading phase, and
 * that method then applies both without transitions. Releasing the mouse on the light-dismiss
 * layer raises a cancellable PaneClosing; if it is not cancelled, IsPaneOpen is set to false,
 * which raises PaneClosed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.SolneVo.Controls.Helpers;
using Microsoft.Xaml.Behaviors.Core;

namespace Telranix.SolneVo.Controls;

[TemplateVisualState(Name = "Closed", GroupName = "DisplayModeStates")]
[TemplateVisualState(Name = "Open", GroupName = "DisplayModeStates")]
[TemplateVisualState(Name = "ClosedCompact", GroupName = "DisplayModeStates")]
[TemplateVisualState(Name = "OpenInline", GroupName = "DisplayModeStates")]
[TemplateVisualState(Name = "OpenOverlay", GroupName = "DisplayModeStates")]
[TemplateVisualState(Name = "OpenCompactOverlay", GroupName = "DisplayModeStates")]
[TemplateVisualState(Name = "OverlayVisible", GroupName = "DarkeningStates")]
[TemplateVisualState(Name = "OverlayNotVisible", GroupName = "DarkeningStates")]
public class SplitView : ContentControl
{
	/// <summary>
	/// Set from construction until OnApplyTemplate. While it is true, UpdateVisualState does
	/// nothing, because no template states exist yet.
	/// </summary>
	private bool m_fIsInloadingPhase;

	/// <summary>
	/// The template part named LightDismissLayer. It is kept so its mouse handlers can be detached
	/// when a new template is applied.
	/// </summary>
	private Rectangle m_lightDismissLayer;

	public static readonly DependencyProperty PanePlacementProperty = DependencyProperty.Register("PanePlacement", typeof(SplitViewPanePlacement), typeof(SplitView), new PropertyMetadata(SplitViewPanePlacement.Left, PanePlacementChangedCallback));

	public static readonly DependencyProperty PaneBackgroundProperty = DependencyProperty.Register("PaneBackground", typeof(Brush), typeof(SplitView), new PropertyMetadata(null));

	public static readonly DependencyProperty PaneProperty = DependencyProperty.Register("Pane", typeof(UIElement), typeof(SplitView), new PropertyMetadata(null));

	/// <summary>
	/// The defaults are 320 open and 48 compact. A change to either length recomputes
	/// TemplateSettings through PaneLengthChangedCallback.
	/// </summary>
	public static readonly DependencyProperty OpenPaneLengthProperty = DependencyProperty.Register("OpenPaneLength", typeof(double), typeof(SplitView), new PropertyMetadata(320.0, PaneLengthChangedCallback));

	public static readonly DependencyProperty CompactPaneLengthProperty = DependencyProperty.Register("CompactPaneLength", typeof(double), typeof(SplitView), new PropertyMetadata(48.0, PaneLengthChangedCallback));

	/// <summary>
	/// Binds two-way by default, so a light-dismiss close that writes false here also reaches a
	/// bound source.
	/// </summary>
	public static readonly DependencyProperty IsPaneOpenProperty = DependencyProperty.Register("IsPaneOpen", typeof(bool), typeof(SplitView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsPaneOpenPropertyChanged));

	/// <summary>
	/// DisplayMode and LightDismissOverlayMode share the placement callback, which only re-runs the
	/// visual state choice.
	/// </summary>
	public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof(SplitViewDisplayMode), typeof(SplitView), new PropertyMetadata(SplitViewDisplayMode.Overlay, PanePlacementChangedCallback));

	public static readonly DependencyProperty LightDismissOverlayModeProperty = DependencyProperty.Register("LightDismissOverlayMode", typeof(LightDismissOverlayMode), typeof(SplitView), new PropertyMetadata(LightDismissOverlayMode.Auto, PanePlacementChangedCallback));

	/// <summary>
	/// Only code holding this key can replace the settings object. Outside code sees it through the
	/// read-only TemplateSettingsProperty.
	/// </summary>
	private static readonly DependencyPropertyKey TemplateSettingsPropertyKey = DependencyProperty.RegisterReadOnly("TemplateSettings", typeof(SplitViewTemplateSettings), typeof(SplitView), new PropertyMetadata(null));

	public static readonly DependencyProperty TemplateSettingsProperty = SplitView.TemplateSettingsPropertyKey.DependencyProperty;

	/// <summary>
	/// Backing delegates for the three events, replaced atomically by the custom add and remove
	/// accessors.
	/// </summary>
	private TypedEventHandler<SplitView, object> PaneClosedEventSource;

	private TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs> PaneClosingEventSource;

	private TypedEventHandler<SplitView, object> PaneOpenedEventSource;

	public SplitViewPanePlacement PanePlacement
	{
		get
		{
			return (SplitViewPanePlacement)GetValue(PanePlacementProperty);
		}
		set
		{
			SetValue(PanePlacementProperty, value);
		}
	}

	public Brush PaneBackground
	{
		get
		{
			return (Brush)GetValue(PaneBackgroundProperty);
		}
		set
		{
			SetValue(PaneBackgroundProperty, value);
		}
	}

	public UIElement Pane
	{
		get
		{
			return (UIElement)GetValue(PaneProperty);
		}
		set
		{
			SetValue(PaneProperty, value);
		}
	}

	public double OpenPaneLength
	{
		get
		{
			return (double)GetValue(OpenPaneLengthProperty);
		}
		set
		{
			SetValue(OpenPaneLengthProperty, value);
		}
	}

	public double CompactPaneLength
	{
		get
		{
			return (double)GetValue(CompactPaneLengthProperty);
		}
		set
		{
			SetValue(CompactPaneLengthProperty, value);
		}
	}

	public bool IsPaneOpen
	{
		get
		{
			return (bool)GetValue(IsPaneOpenProperty);
		}
		set
		{
			SetValue(IsPaneOpenProperty, value);
		}
	}

	public SplitViewDisplayMode DisplayMode
	{
		get
		{
			return (SplitViewDisplayMode)GetValue(DisplayModeProperty);
		}
		set
		{
			SetValue(DisplayModeProperty, value);
		}
	}

	public LightDismissOverlayMode LightDismissOverlayMode
	{
		get
		{
			return (LightDismissOverlayMode)GetValue(LightDismissOverlayModeProperty);
		}
		set
		{
			SetValue(LightDismissOverlayModeProperty, value);
		}
	}

	public SplitViewTemplateSettings TemplateSettings
	{
		get
		{
			return (SplitViewTemplateSettings)GetValue(TemplateSettingsProperty);
		}
		internal set
		{
			SetValue(SplitView.TemplateSettingsPropertyKey, value);
		}
	}

	public event TypedEventHandler<SplitView, object> PaneClosed
	{
		add
		{
			TypedEventHandler<SplitView, object> handler = PaneClosedEventSource;
			TypedEventHandler<SplitView, object> previous;
			// Compare-and-swap loop: combine into a snapshot, and retry if another thread changed
			// the field in the meantime, so a concurrent subscription is never lost.
			do
			{
				previous = handler;
				TypedEventHandler<SplitView, object> updated = (TypedEventHandler<SplitView, object>)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref PaneClosedEventSource, updated, previous);
			}
			while (handler != previous);
		}
		remove
		{
			TypedEventHandler<SplitView, object> handler = PaneClosedEventSource;
			TypedEventHandler<SplitView, object> previous;
			// The same loop as add, with Delegate.Remove in place of Combine.
			do
			{
				previous = handler;
				TypedEventHandler<SplitView, object> updated = (TypedEventHandler<SplitView, object>)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref PaneClosedEventSource, updated, previous);
			}
			while (handler != previous);
		}
	}

	public event TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs> PaneClosing
	{
		add
		{
			TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs> handler = PaneClosingEventSource;
			TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs> previous;
			// The same compare-and-swap pattern as PaneClosed, applied to the PaneClosing
			// delegate.
			do
			{
				previous = handler;
				TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs> updated = (TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs>)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref PaneClosingEventSource, updated, previous);
			}
			while (handler != previous);
		}
		remove
		{
			TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs> handler = PaneClosingEventSource;
			TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs> previous;
			do
			{
				previous = handler;
				TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs> updated = (TypedEventHandler<SplitView, SplitViewPaneClosingEventArgs>)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref PaneClosingEventSource, updated, previous);
			}
			while (handler != previous);
		}
	}

	public event TypedEventHandler<SplitView, object> PaneOpened
	{
		add
		{
			TypedEventHandler<SplitView, object> handler = PaneOpenedEventSource;
			TypedEventHandler<SplitView, object> previous;
			// The same compare-and-swap pattern, applied to the PaneOpened delegate.
			do
			{
				previous = handler;
				TypedEventHandler<SplitView, object> updated = (TypedEventHandler<SplitView, object>)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref PaneOpenedEventSource, updated, previous);
			}
			while (handler != previous);
		}
		remove
		{
			TypedEventHandler<SplitView, object> handler = PaneOpenedEventSource;
			TypedEventHandler<SplitView, object> previous;
			do
			{
				previous = handler;
				TypedEventHandler<SplitView, object> updated = (TypedEventHandler<SplitView, object>)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref PaneOpenedEventSource, updated, previous);
			}
			while (handler != previous);
		}
	}

	static SplitView()
	{
		// Makes default style lookup use this type, so the theme style keyed by SplitView supplies
		// the template.
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitView), new FrameworkPropertyMetadata(typeof(SplitView)));
	}

	public SplitView()
	{
		m_fIsInloadingPhase = true;
		// Created up front so UpdateTemplateSettings always has an object to write into. Its
		// values stay unset until a pane length changes or the template is applied.
		TemplateSettings = new SplitViewTemplateSettings();
	}

	/// <summary>
	/// PaneOpened and PaneClosed are raised after the value has already changed, so they cannot
	/// veto anything. Only the light-dismiss path raises PaneClosing before the change.
	/// </summary>
	private static void IsPaneOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		SplitView splitView = (SplitView)d;
		if ((bool)e.NewValue)
		{
			splitView.OnPaneOpened(EventArgs.Empty);
		}
		else
		{
			splitView.OnPaneClosed(EventArgs.Empty);
		}
		splitView.UpdateVisualState();
	}

	private static void PaneLengthChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((SplitView)d).UpdateTemplateSettings();
	}

	private void UpdateTemplateSettings()
	{
		// With the defaults 320 and 48, this yields OpenPaneLength 320,
		// OpenPaneLengthMinusCompactLength 272, and negatives of -320 and -272.
		TemplateSettings.OpenPaneGridLength = new GridLength(OpenPaneLength);
		TemplateSettings.CompactPaneGridLength = new GridLength(CompactPaneLength);
		TemplateSettings.OpenPaneLength = OpenPaneLength;
		TemplateSettings.OpenPaneLengthMinusCompactLength = OpenPaneLength - CompactPaneLength;
		// The negatives are read back from the values stored just above, so these assignments must
		// stay after them.
		TemplateSettings.NegativeOpenPaneLength = 0.0 - TemplateSettings.OpenPaneLength;
		TemplateSettings.NegativeOpenPaneLengthMinusCompactLength = 0.0 - TemplateSettings.OpenPaneLengthMinusCompactLength;
	}

	protected virtual void OnPaneOpened(EventArgs e)
	{
		this.PaneOpenedEventSource?.Invoke(this, e);
	}

	protected virtual void OnPaneClosed(EventArgs e)
	{
		this.PaneClosedEventSource?.Invoke(this, e);
	}

	protected virtual void OnPaneClosing(SplitViewPaneClosingEventArgs e)
	{
		this.PaneClosingEventSource?.Invoke(this, e);
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		// Unhooks the layer from the previous template so that it no longer calls back and
		// handlers are not attached twice.
		if (m_lightDismissLayer != null)
		{
			m_lightDismissLayer.MouseDown -= OnLightDismissLayerMouseDown;
			m_lightDismissLayer.MouseUp -= OnLightDismissLayerMouseUp;
		}
		m_lightDismissLayer = GetTemplateChild("LightDismissLayer") as Rectangle;
		if (m_lightDismissLayer != null)
		{
			m_lightDismissLayer.MouseDown += OnLightDismissLayerMouseDown;
			m_lightDismissLayer.MouseUp += OnLightDismissLayerMouseUp;
		}
		// Cleared before the final UpdateVisualState call so that call is not skipped. It catches
		// up on any state changes ignored during loading.
		m_fIsInloadingPhase = false;
		FrameworkElement frameworkElement = GetTemplateChild("RootGrid") as FrameworkElement;
		if (frameworkElement != null)
		{
			VisualStateHelper.FixBindings(this, frameworkElement);
		}
		// Runs here as well because lengths left at their defaults never fire the change callback.
		UpdateTemplateSettings();
		// No transitions, so the initial state appears at once instead of animating in.
		UpdateVisualState(false);
	}

	/// <summary>
	/// Capturing the mouse routes the matching MouseUp to the layer even if the pointer leaves it.
	/// </summary>
	private void OnLightDismissLayerMouseDown(object sender, MouseButtonEventArgs e)
	{
		((UIElement)m_lightDismissLayer)?.CaptureMouse();
	}

	private void OnLightDismissLayerMouseUp(object sender, MouseButtonEventArgs e)
	{
		((UIElement)m_lightDismissLayer)?.ReleaseMouseCapture();
		// Every PaneClosing handler receives this one args object, so the Cancel value after the
		// last handler decides the outcome.
		SplitViewPaneClosingEventArgs splitViewPaneClosingEventArgs = new SplitViewPaneClosingEventArgs();
		OnPaneClosing(splitViewPaneClosingEventArgs);
		if (!splitViewPaneClosingEventArgs.Cancel)
		{
			// This set triggers IsPaneOpenPropertyChanged, which raises PaneClosed and updates the
			// visual state.
			IsPaneOpen = false;
		}
	}

	private static void PanePlacementChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		(d as SplitView)?.UpdateVisualState();
	}

	/// <summary>
	/// Property callbacks call this with transitions by default; OnApplyTemplate passes false.
	/// </summary>
	private void UpdateVisualState(bool useTransitions = true)
	{
		if (!m_fIsInloadingPhase)
		{
			internal_UpdateVisualState(useTransitions);
		}
	}

	private void internal_UpdateVisualState(bool useTransitions)
	{
		Console.WriteLine("IsPaneOpen=" + IsPaneOpen);
		// When open, Overlay maps to OpenOverlay, CompactOverlay to OpenCompactOverlay, and any
		// other mode, such as CompactInline, to OpenInline.
		if (IsPaneOpen)
		{
			if (DisplayMode == SplitViewDisplayMode.Overlay)
			{
				VisualStateManager.GoToState(this, "OpenOverlay", useTransitions);
				Console.WriteLine("OpenOverlay");
			}
			else
			{
				if (DisplayMode == SplitViewDisplayMode.CompactOverlay)
				{
					VisualStateManager.GoToState(this, "OpenCompactOverlay", useTransitions);
					Console.WriteLine("OpenCompactOverlay");
				}
				else
				{
					VisualStateManager.GoToState(this, "OpenInline", useTransitions);
					Console.WriteLine("OpenInline");
				}
			}
		}
		else
		{
			// When closed, both compact modes keep a strip visible through ClosedCompact; for
			// example, CompactInline with IsPaneOpen false goes to ClosedCompact. Any other mode
			// goes to Closed.
			if (DisplayMode == SplitViewDisplayMode.CompactOverlay || DisplayMode == SplitViewDisplayMode.CompactInline)
			{
				VisualStateManager.GoToState(this, "ClosedCompact", useTransitions);
				Console.WriteLine("ClosedCompact");
			}
			else
			{
				VisualStateManager.GoToState(this, "Closed", useTransitions);
				Console.WriteLine("Closed");
			}
		}
		// The darkening state depends only on LightDismissOverlayMode, not on IsPaneOpen or
		// DisplayMode. Only On selects OverlayVisible; Auto, Off and any other value select
		// OverlayNotVisible.
		switch (LightDismissOverlayMode)
		{
		case LightDismissOverlayMode.On:
			VisualStateManager.GoToState(this, "OverlayVisible", useTransitions);
			break;
		case LightDismissOverlayMode.Auto:
		case LightDismissOverlayMode.Off:
		default:
			VisualStateManager.GoToState(this, "OverlayNotVisible", useTransitions);
			break;
		}
	}
}

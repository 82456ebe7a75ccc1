/*
 * Implements a WPF content control that scrolls and zooms a single child through an
 * IScrollAndZoomInfo2 object held in ScrollInfo. Public scroll and zoom methods, arrow and page
 * keys, left-button dragging, touch panning and routed scroll-bar commands mostly do not act at
 * once: they put a Command into a small ring-buffer queue and request a layout pass. Mouse-wheel
 * input is the exception and calls ScrollInfo directly. LayoutUpdatedHandler runs one queued
 * command per layout pass through ExecuteCommands. Once the queue is empty, it copies offsets,
 * zoom, extent and viewport from ScrollInfo into cached fields and read-only dependency
 * properties, then raises ScrollChanged. MeasureOverride decides Auto scroll bar visibility in up
 * to three measure passes, and the code-built default template binds both scroll bars to those
 * read-only properties.
 */
using System;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Windows.Automation;

using Telranix.SolneVo.Controls.Helpers;
using GeometryHelpers;

namespace Telranix.SolneVo.Controls
{
	/// <summary>
	/// A ScrollView2 control with smooth strict zooming and on-demand scrolling.
	/// </summary>
	/// <remarks>
	/// Reusable control. May contain a single child element in its XAML markup, but is
	/// capable of receiving a single element as programmatic content ( Content property ).
	/// Composition:
	/// - horizontal and vertical scrollbar
	/// - scroll content presenter containing the element to be included in the transformation.
	/// </remarks>
	[TemplatePart(Name = "PART_ScrollContentPresenter", Type = typeof(ScrollPresenter2))]
	[TemplatePart(Name = "PART_VerticalScrollBar", Type = typeof(ScrollBar))]
	[TemplatePart(Name = "PART_HorizontalScrollBar", Type = typeof(ScrollBar))]
	[Localizability(LocalizationCategory.Ignore)]
	[DefaultEvent("ScrollAndZoomChangedEvent")]
	public class ScrollView2 : ContentControl
	{
		#region Fields

		/// <summary>
		/// Cache for the AdornerLayer getter; filled on first successful lookup from the content
		/// presenter part.
		/// </summary>
		private AdornerLayer m_AdornerLayer;
		private ScrollBar m_horizontalScrollBar;
		private ScrollBar m_verticalScrollBar;
		/// <summary>
		/// Created in OnApplyTemplate with a two-second interval; each tick clears HasMoved, so the
		/// scroll indicator fades back after two seconds without mouse movement.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer m_scrollActivityTimer;
		/// <summary>
		/// Cursor position at left-button press; OnMouseMove measures the whole drag from here
		/// rather than from the last move, so rounding does not accumulate.
		/// </summary>
		private Point m_cursorStart;
		private Point m_cursorPrevious;
		/// <summary>
		/// Horizontal offset when the drag began; the panned offset is this value minus the
		/// horizontal drag distance.
		/// </summary>
		private double m_contentStart;
		/// <summary>
		/// Vertical offset when the drag began, used the same way as m_contentStart for the Y axis.
		/// </summary>
		private double m_contentVerticalStart;
		/// <summary>
		/// Device-pixel scale from the composition target, read in OnApplyTemplate; 96 DPI gives
		/// 1.0 and 144 DPI gives 1.5.
		/// </summary>
		private double m_dpiScaleX;
		private double m_dpiScaleY;
		/// <summary>
		/// Lets LoadedAndTemplateApplied fire from whichever of Loaded and OnApplyTemplate runs
		/// second; it is false while base.OnApplyTemplate runs.
		/// </summary>
		private bool m_isTemplateApplied;
		/// <summary>
		/// Backing field of HasMoved, which drives the indicator visual states; it is separate from
		/// m_hasMoved, which only records movement during a left-button drag.
		/// </summary>
		private bool hasMoved;
		/// <summary>
		/// Set by a stylus Tap gesture and cleared when a manipulation starts; while it is true,
		/// the next manipulation delta cancels touch panning.
		/// </summary>
		private bool m_bIsManipulationEnabledCancelled;
		/// <summary>
		/// Visibility actually chosen for the horizontal scroll bar by MeasureOverride; it starts
		/// as Visible, which is the zero value of the enum, and is mirrored into
		/// ComputedHorizontalScrollBarVisibilityProperty.
		/// </summary>
		private Visibility m_HorizontalScrollBarVisibility;
		private Visibility m_VerticalScrollBarVisibility;
		/// <summary>
		/// The computed fields are what the public HorizontalOffset, VerticalOffset, ZoomFactor,
		/// Extent and Viewport getters return; LayoutUpdatedHandler copies them from ScrollInfo,
		/// and the dependency properties are set alongside for bindings.
		/// </summary>
		private double m_computedZoomFactor;
		private double m_computedHorizontalOffset;
		private double m_computedVerticalOffset;
		private double m_computedExtentWidth;
		private double m_computedExtentHeight;
		private double m_computedViewportWidth;
		private double m_computedViewportHeight;
		/// <summary>
		/// Non-null exactly while LayoutUpdatedHandler is subscribed; QueueUpdateScrollInfo and
		/// UnqueueUpdateScrollInfo use it so the handler is never attached twice.
		/// </summary>
		private EventHandler m_layoutUpdatedHandler;
		/// <summary>
		/// Backing field of ScrollInfo; while it is null, ExecuteCommands runs nothing and pending
		/// commands wait in the queue.
		/// </summary>
		private IScrollAndZoomInfo2 m_scrollInfo;
		/// <summary>
		/// A struct held in a mutable field, so calls such as m_commands.Enqueue change this
		/// instance in place; a copy would not see the change.
		/// </summary>
		private CommandQueue m_commands;
		/// <summary>
		/// Touch panning state for the current manipulation; null when no touch pan is active, and
		/// each manipulation override returns early in that case.
		/// </summary>
		private PanningState m_fingerManipulation;
		/// <summary>
		/// Bit set holding the boolean options and internal state flags; see ScrollViewFlags and
		/// the Flags region accessors.
		/// </summary>
		private ScrollViewFlags m_flags;

		#endregion

		#region Constructors

		/// <summary>
		/// Runs once per type: it registers the command bindings and sets the code-built template
		/// as the default Template value. It also makes the control not a tab stop, keeps arrow-key
		/// navigation inside it, and adds a class handler for RequestBringIntoView.
		/// </summary>
		static ScrollView2()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollView2), new FrameworkPropertyMetadata(typeof(ScrollView2)));
			RegisterCommandHandlers();
			ControlTemplate template = CreateDefaultScrollViewTemplate();
			TemplateProperty.OverrideMetadata(typeof(ScrollView2), new FrameworkPropertyMetadata(template));
			IsTabStopProperty.OverrideMetadata(typeof(ScrollView2), new FrameworkPropertyMetadata(false));
			KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(ScrollView2), new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
			EventManager.RegisterClassHandler(typeof(ScrollView2), RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(OnSystemScrollsToVisible));
		}

		/// <summary>
		/// Defaults: unit DPI scale and zoom 1.0 until the template and ScrollInfo report real
		/// values; wheel scrolling and wheel zooming are on, and HandlesMouseScrolling is off, so
		/// left-button drag panning is disabled until it is set.
		/// </summary>
		public ScrollView2()
		{
			m_dpiScaleX = 1.0;
			m_dpiScaleY = 1.0;
			m_computedZoomFactor = 1.0;
			m_flags = ScrollViewFlags.HandlesMouseWheelScrolling | ScrollViewFlags.HandlesMouseWheelZooming;
			// This handler is attached directly to the instance event and also runs when the
			// OnMouseMove override returns early; it restarts the activity timer and sets
			// HasMoved.
			MouseMove += ContentCanvas_MouseMove;
			Loaded += ScrollView2_Loaded;
		}

		/// <summary>
		/// Raises LoadedAndTemplateApplied only if OnApplyTemplate has already finished; otherwise
		/// OnApplyTemplate raises it once IsLoaded is true.
		/// </summary>
		private void ScrollView2_Loaded(object sender, RoutedEventArgs e)
		{
			if (m_isTemplateApplied)
			{
				LoadedAndTemplateApplied?.Invoke(this, EventArgs.Empty);
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets the radius for the corners of the border.
		/// </summary>
		/// <value>
		/// The corner radius.
		/// </value>
		public CornerRadius CornerRadius
		{
			get => (CornerRadius)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ScrollView2), new PropertyMetadata(new CornerRadius()));


		/// <summary>
		/// Read-only to outside callers; only code in this assembly can set it, through the
		/// internal setter and IsDefaultedPropertyKey.
		/// </summary>
		public bool IsDefaulted
		{
			get => (bool)GetValue(IsDefaultedProperty);
			internal set => SetValue(IsDefaultedPropertyKey, value);
		}
		private static readonly DependencyPropertyKey IsDefaultedPropertyKey =
			DependencyProperty.RegisterReadOnly("IsDefaulted", typeof(bool), typeof(ScrollView2), new PropertyMetadata(false));
		public static readonly DependencyProperty IsDefaultedProperty =
			IsDefaultedPropertyKey.DependencyProperty;

		public bool IsDefault
		{
			get => (bool)GetValue(IsDefaultProperty);
			set => SetValue(IsDefaultProperty, value);
		}
		public static readonly DependencyProperty IsDefaultProperty =
			DependencyProperty.Register("IsDefault", typeof(Boolean), typeof(ScrollView2),
				new PropertyMetadata(false, OnIsDefaultChanged));

		static private void OnIsDefaultChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Gets or sets a value that indicates whether the focus visual style should be derived from
		/// system settings (such as Use transition effects to show windows in Display settings) or
		/// the focus visual style defined in the themes.
		/// </summary>
		public bool UseSystemFocusVisuals
		{
			get => (bool)GetValue(UseSystemFocusVisualsProperty);
			set => SetValue(UseSystemFocusVisualsProperty, value);
		}
		public static readonly DependencyProperty UseSystemFocusVisualsProperty =
			DependencyProperty.Register("UseSystemFocusVisuals", typeof(Boolean), typeof(ScrollView2), new PropertyMetadata(false));

		public event KeyboardFocusChangedEventHandler FocusChangedEventHandlerField;

		/// <summary>
		/// The lookup starts from the PART_ScrollContentPresenter template part, so it needs the
		/// template to be applied. A null result is not cached, so the lookup is tried again on the
		/// next access.
		/// </summary>
		public AdornerLayer AdornerLayer
		{
			get
			{
				if (m_AdornerLayer == null)
				{
					var content = GetTemplateChild("PART_ScrollContentPresenter") as ContentPresenter;
					m_AdornerLayer = AdornerLayer.GetAdornerLayer(content);
				}
				return m_AdornerLayer;
			}
		}

		/// <summary>
		/// Scrolls up within content by one logical unit.
		/// </summary>
		public void LineUp()
		{
			// Line and page methods all queue a command with a dummy argument of 0; unlike offset
			// commands, consecutive line or page commands are not merged, so three LineUp calls
			// scroll three lines.
			EnqueueCommand(ScrollCommandKind.LineUp, 0, null);
		}

		/// <summary>
		/// Scrolls down within content by one logical unit.
		/// </summary>
		public void LineDown()
		{
			EnqueueCommand(ScrollCommandKind.LineDown, 0, null);
		}

		/// <summary>
		/// Scrolls left within content by one logical unit.
		/// </summary>
		public void LineLeft()
		{
			EnqueueCommand(ScrollCommandKind.LineLeft, 0, null);
		}

		/// <summary>
		/// Scrolls right within content by one logical unit.
		/// </summary>
		public void LineRight()
		{
			EnqueueCommand(ScrollCommandKind.LineRight, 0, null);
		}

		/// <summary>
		/// Scrolls up within content by one page.
		/// </summary>
		public void PageUp()
		{
			EnqueueCommand(ScrollCommandKind.PageUp, 0, null);

		}

		/// <summary>
		/// Scrolls down within content by one page.
		/// </summary>
		public void PageDown()
		{
			EnqueueCommand(ScrollCommandKind.PageDown, 0, null);
		}

		/// <summary>
		/// Scrolls left within content by one page.
		/// </summary>
		public void PageLeft()
		{
			EnqueueCommand(ScrollCommandKind.PageLeft, 0, null);
		}

		/// <summary>
		/// Scrolls right within content by one page.
		/// </summary>
		public void PageRight()
		{
			EnqueueCommand(ScrollCommandKind.PageRight, 0, null);
		}

		/// <summary>
		/// Scrolls to the left extent of the scrolling content.
		/// </summary>
		public void ScrollToLeftEnd()
		{
			// Negative infinity is queued without ValidateInputOffset and reaches
			// ScrollInfo.SetHorizontalOffset unchanged when the command runs.
			EnqueueCommand(ScrollCommandKind.ScrollToHorizontalOffset, double.NegativeInfinity, null);
		}

		/// <summary>
		/// Scrolls to the right extent of the scrolling content.
		/// </summary>
		public void ScrollToRightEnd()
		{
			EnqueueCommand(ScrollCommandKind.ScrollToHorizontalOffset, double.PositiveInfinity, null);
		}

		/// <summary>
		/// Scrolls to the left and top extent of the scrolling content.
		/// </summary>
		public void ScrollToHome()
		{
			// Two commands of different kinds are queued, so neither merges into the other; only a
			// following command of the same kind as the last one queued replaces its argument.
			EnqueueCommand(ScrollCommandKind.ScrollToHorizontalOffset, double.NegativeInfinity, null);
			EnqueueCommand(ScrollCommandKind.ScrollToVerticalOffset, double.NegativeInfinity, null);
		}

		/// <summary>
		/// Scrolls to the left and bottom extent of the scrolling content.
		/// </summary>
		public void ScrollToEnd()
		{
			// Horizontal goes to negative infinity (the left end) and vertical to positive
			// infinity (the bottom), matching the summary's left-and-bottom description.
			EnqueueCommand(ScrollCommandKind.ScrollToHorizontalOffset, double.NegativeInfinity, null);
			EnqueueCommand(ScrollCommandKind.ScrollToVerticalOffset, double.PositiveInfinity, null);
		}

		/// <summary>
		/// Scrolls to the top of the scrolling content.
		/// </summary>
		public void ScrollToTop()
		{
			EnqueueCommand(ScrollCommandKind.ScrollToVerticalOffset, double.NegativeInfinity, null);
		}

		/// <summary>
		/// Scrolls to the bottom of the scrolling content.
		/// </summary>
		public void ScrollToBottom()
		{
			EnqueueCommand(ScrollCommandKind.ScrollToVerticalOffset, double.PositiveInfinity, null);
		}

		/// <summary>
		/// Scrolls horizontally to the specified offset.
		/// </summary>
		/// <param name="offset">Horizontal offset to scroll to. This value will be clipped to the valid range of 0 to ScrollableWidth.</param>
		public void ScrollToHorizontalOffset(double offset)
		{
			// Consecutive ScrollToHorizontalOffset calls collapse in the queue: calling with 10
			// and then 20 before layout runs leaves one command holding 20.
			double validOffset = ScrollPresenter2.ValidateInputOffset(offset, "offset");
			EnqueueCommand(ScrollCommandKind.ScrollToHorizontalOffset, validOffset, null);
		}

		/// <summary>
		/// Scrolls vertically to the specified offset.
		/// </summary>
		/// <param name="offset">Vertical offset to scroll to. This value will be clipped to the valid range of 0 to ScrollableHeight.</param>
		public void ScrollToVerticalOffset(double offset)
		{
			// Same collapsing rule as the horizontal case, applied to consecutive vertical offset
			// commands.
			double validOffset = ScrollPresenter2.ValidateInputOffset(offset, "offset");
			EnqueueCommand(ScrollCommandKind.ScrollToVerticalOffset, validOffset, null);
		}

		/// <summary>
		/// Sets the horizontal offset without going through the command queue.
		/// </summary>
		/// <param name="offset">Horizontal offset to scroll to.</param>
		private void DeferScrollToHorizontalOffset(double offset)
		{
			// Used for the scroll bar's deferred-drag commands; only the read-only dependency
			// property changes, which the template's scroll bar Value binding reads. The cached
			// field behind the HorizontalOffset getter and ScrollInfo are left as they are.
			var validOffset = ScrollPresenter2.ValidateInputOffset(offset, "offset");
			HorizontalOffset = validOffset;
		}

		/// <summary>
		/// Sets the vertical offset without going through the command queue.
		/// </summary>
		/// <param name="offset">Vertical offset to scroll to.</param>
		private void DeferScrollToVerticalOffset(double offset)
		{
			// Vertical counterpart of DeferScrollToHorizontalOffset; it sets only
			// VerticalOffsetProperty.
			var validOffset = ScrollPresenter2.ValidateInputOffset(offset, "offset");
			VerticalOffset = validOffset;
		}

		/// <summary>
		/// Queues a MakeVisible command. Consecutive MakeVisible requests merge, so only the latest
		/// target and rectangle are brought into view when the queue runs.
		/// </summary>
		internal void BringRectIntoView(Visual targetVisual, Rect targetRect)
		{
			//targetRect - the part of the target, which should be visible
			var request = new BringIntoViewRequest(targetVisual, targetRect);
			EnqueueCommand(ScrollCommandKind.MakeVisible, 0, request);
		}

		/// <summary>
		/// Subscribes LayoutUpdatedHandler once and invalidates arrange, so a layout pass, and with
		/// it LayoutUpdated, is sure to follow.
		/// </summary>
		private void QueueUpdateScrollInfo()
		{
			if (m_layoutUpdatedHandler == null)
			{
				m_layoutUpdatedHandler = LayoutUpdatedHandler;
				this.LayoutUpdated += m_layoutUpdatedHandler;
			}
			// Without this invalidation, a queued command could sit unexecuted until some
			// unrelated change caused layout.
			InvalidateArrange();
		}

		/// <summary>
		/// Keeps the handler attached while commands remain, because each LayoutUpdated pass runs
		/// only one of them.
		/// </summary>
		private void UnqueueUpdateScrollInfo()
		{
			if (m_layoutUpdatedHandler != null && m_commands.IsEmpty())
			{
				this.LayoutUpdated -= m_layoutUpdatedHandler;
				m_layoutUpdatedHandler = null;
			}
		}

		/// <summary>
		/// Public entry for ScrollInfo to report that its values changed. It may invalidate measure
		/// so Auto scroll bars are re-decided, then queues a sync pass if any reported value
		/// differs from the cached ones.
		/// </summary>
		public void InvalidateScrollInfo()
		{
			// Nothing to compare against until a scroll info object is attached.
			if (ScrollInfo == null)
			{
				return;
			}

			// ReflectionHelper reads the element's non-public MeasureInProgress state by name;
			// measure is not invalidated while a measure pass is running.
			if (!ReflectionHelper.GetPropertyValue<bool>(this, "MeasureInProgress"))
			{
				// don't invalidate measure if we're in the middle of arrange
				if (!ReflectionHelper.GetPropertyValue<bool>(this, "ArrangeInProgress") || !InvalidatedMeasureFromArrange)
				{
					// Horizontal check first; if it already invalidates measure, the vertical
					// check is skipped, since one remeasure decides both bars.
					double ed = ScrollInfo.ExtentWidth;
					double vd = ScrollInfo.ViewportWidth;

					// If we've already decided to show, then only remove scrollbars if we remain in
					// show mode.  If we're already hidden, then only show scrollbar if we remain in
					// hidden mode.
					if (HorizontalScrollBarVisibility == ScrollBarVisibility.Auto
						&& ((m_HorizontalScrollBarVisibility == Visibility.Collapsed && DoubleUtil.GreaterThan(ed, vd))
							|| (m_HorizontalScrollBarVisibility == Visibility.Visible && DoubleUtil.LessThanOrClose(ed, vd))))
					{
						// Example: a collapsed Auto bar with extent 500 and viewport 400 needs to
						// appear; a visible one with extent 400 and viewport 400 needs to
						// disappear. Either way measure must run again.
						InvalidateMeasure();
					}
					else
					{
						ed = ScrollInfo.ExtentHeight;
						vd = ScrollInfo.ViewportHeight;

						if (VerticalScrollBarVisibility == ScrollBarVisibility.Auto
							&& ((m_VerticalScrollBarVisibility == Visibility.Collapsed && DoubleUtil.GreaterThan(ed, vd))
								|| (m_VerticalScrollBarVisibility == Visibility.Visible && DoubleUtil.LessThanOrClose(ed, vd))))
						{
							// Same appear or disappear test as above, for the vertical scroll bar.
							InvalidateMeasure();
						}
					}
				}
			}

			// Compares every cached value with ScrollInfo using DoubleUtil's tolerance, so tiny
			// floating-point drift does not trigger a sync pass.
			if (!DoubleUtil.AreClose(HorizontalOffset, ScrollInfo.HorizontalOffset) || !DoubleUtil.AreClose(VerticalOffset, ScrollInfo.VerticalOffset)
				|| !DoubleUtil.AreClose(ZoomFactor, ScrollInfo.ZoomFactor)
				|| !DoubleUtil.AreClose(ViewportWidth, ScrollInfo.ViewportWidth) || !DoubleUtil.AreClose(ViewportHeight, ScrollInfo.ViewportHeight)
				|| !DoubleUtil.AreClose(ExtentWidth, ScrollInfo.ExtentWidth) || !DoubleUtil.AreClose(ExtentHeight, ScrollInfo.ExtentHeight))
			{
				// ScrollChanging fires before the cached values are updated; ScrollChanged fires
				// later from LayoutUpdatedHandler with the new values and deltas.
				ScrollChanging?.Invoke(this, EventArgs.Empty);
				QueueUpdateScrollInfo();
			}
		}

		/// <summary>
		/// Occurs when a scrolling action occured.
		/// </summary>
		public event EventHandler ScrollChanging;

		/// <summary>
		/// Gets or sets a value that determines whether scrolling behaviors use
		/// logical scrolling (also known as item-based scrolling) or physical
		/// scrolling (also known as pixel-based scrolling).
		/// </summary>
		/// <value>
		/// <c>true</c> if scrolling behaviors use logical scrolling; otherwise, <c>false</c>.
		/// </value>
		public bool CanContentScroll
		{
			// The default template binds this to the presenter's CanContentScroll property;
			// nothing else in this class reads it.
			get => (bool)GetValue(CanContentScrollProperty);
			set => SetValue(CanContentScrollProperty, value);
		}
		public static readonly DependencyProperty CanContentScrollProperty =
			DependencyProperty.RegisterAttached("CanContentScroll", typeof(bool), typeof(ScrollView2),
				new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Gets or sets a value indicating whether the horizontal scroll bar is visible
		/// when the ZoomFactor is set to a value at which the extent, when zoomed, is smaller than the viewport.
		/// </summary>
		/// <value>
		/// The horizontal scroll bar visibility.
		/// </value>
		[Category("Appearance")]
		[Bindable(true)]
		public ScrollBarVisibility HorizontalScrollBarVisibility
		{
			// AffectsMeasure means a change reruns MeasureOverride, where the computed visibility
			// is decided.
			get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
			set => SetValue(HorizontalScrollBarVisibilityProperty, value);
		}
		public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
			DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollView2),
				new FrameworkPropertyMetadata(ScrollBarVisibility.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure),
				new ValidateValueCallback(IsValidScrollBarVisibility));

		/// <summary>
		/// Gets or sets a value indicating whether the vertical scroll bar is visible
		/// when the ZoomFactor is set to a value at which the extent, when zoomed, is smaller than the viewport.
		/// </summary>
		/// <value>
		/// The vertical scroll bar visibility.
		/// </value>
		[Category("Appearance")]
		[Bindable(true)]
		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
			set => SetValue(VerticalScrollBarVisibilityProperty, value);
		}
		public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
			DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollView2),
				new FrameworkPropertyMetadata(ScrollBarVisibility.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure),
				new ValidateValueCallback(IsValidScrollBarVisibility));

		/// <summary>
		/// Rejects integers cast to ScrollBarVisibility that are not one of its four named values.
		/// </summary>
		private static bool IsValidScrollBarVisibility(object value)
		{
			ScrollBarVisibility visibility = (ScrollBarVisibility)value;
			return visibility == ScrollBarVisibility.Disabled
				|| visibility == ScrollBarVisibility.Auto
				|| visibility == ScrollBarVisibility.Hidden
				|| visibility == ScrollBarVisibility.Visible;
		}

		/// <summary>
		/// Gets a value that indicates whether the horizontal scroll bar is visible.
		/// </summary>
		public Visibility ComputedHorizontalScrollBarVisibility
		{
			// Returns the field set by MeasureOverride rather than reading the dependency
			// property; the two are always written together.
			get => m_HorizontalScrollBarVisibility;
		}
		private static readonly DependencyPropertyKey ComputedHorizontalScrollBarVisibilityPropertyKey =
			DependencyProperty.RegisterReadOnly("ComputedHorizontalScrollBarVisibility", typeof(Visibility), typeof(ScrollView2),
				new FrameworkPropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty ComputedHorizontalScrollBarVisibilityProperty =
			ComputedHorizontalScrollBarVisibilityPropertyKey.DependencyProperty;

		/// <summary>
		/// Gets a value that indicates whether the vertical scroll bar is visible.
		/// </summary>
		public Visibility ComputedVerticalScrollBarVisibility
		{
			get => m_VerticalScrollBarVisibility;
		}
		private static readonly DependencyPropertyKey ComputedVerticalScrollBarVisibilityPropertyKey =
			DependencyProperty.RegisterReadOnly("ComputedVerticalScrollBarVisibility", typeof(Visibility), typeof(ScrollView2),
				new FrameworkPropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty =
			ComputedVerticalScrollBarVisibilityPropertyKey.DependencyProperty;

		/// <summary>
		/// Gets the horizontal offset of the scrolled content.
		/// </summary>
		public double HorizontalOffset
		{
			// Reads the cached computed value; the private setter writes only the dependency
			// property, which bindings such as the template's scroll bar see.
			get => m_computedHorizontalOffset;
			private set => SetValue(HorizontalOffsetPropertyKey, value);
		}

		/// <summary>
		/// Gets the vertical offset of the scrolled content.
		/// </summary>
		public double VerticalOffset
		{
			// Same split as HorizontalOffset: the getter reads the cached field, and the setter
			// updates only the bound dependency property.
			get => m_computedVerticalOffset;
			private set => SetValue(VerticalOffsetPropertyKey, value);
		}

		/// <summary>
		/// Read-only keys: only this class can set these properties, and they are set during the
		/// LayoutUpdatedHandler sync.
		/// </summary>
		private static readonly DependencyPropertyKey VerticalOffsetPropertyKey =
			DependencyProperty.RegisterReadOnly("VerticalOffset", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty VerticalOffsetProperty = VerticalOffsetPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey HorizontalOffsetPropertyKey =
			DependencyProperty.RegisterReadOnly("HorizontalOffset", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty HorizontalOffsetProperty = HorizontalOffsetPropertyKey.DependencyProperty;

		/// <summary>
		/// The Content offsets are set to the same values as the plain offsets in
		/// LayoutUpdatedHandler.
		/// </summary>
		private static readonly DependencyPropertyKey ContentVerticalOffsetPropertyKey =
			DependencyProperty.RegisterReadOnly("ContentVerticalOffset", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty ContentVerticalOffsetProperty = ContentVerticalOffsetPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ContentHorizontalOffsetPropertyKey =
			DependencyProperty.RegisterReadOnly("ContentHorizontalOffset", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty ContentHorizontalOffsetProperty = ContentHorizontalOffsetPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ExtentWidthPropertyKey =
			DependencyProperty.RegisterReadOnly("ExtentWidth", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty ExtentWidthProperty = ExtentWidthPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ExtentHeightPropertyKey =
			DependencyProperty.RegisterReadOnly("ExtentHeight", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty ExtentHeightProperty = ExtentHeightPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ScrollableWidthPropertyKey =
			DependencyProperty.RegisterReadOnly("ScrollableWidth", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty ScrollableWidthProperty = ScrollableWidthPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ScrollableHeightPropertyKey =
			DependencyProperty.RegisterReadOnly("ScrollableHeight", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty ScrollableHeightProperty = ScrollableHeightPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ViewportWidthPropertyKey =
			DependencyProperty.RegisterReadOnly("ViewportWidth", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty ViewportWidthProperty = ViewportWidthPropertyKey.DependencyProperty;

		/// <summary>
		/// Internal rather than private, so other code in the assembly may set ViewportHeight
		/// through this key.
		/// </summary>
		internal static readonly DependencyPropertyKey viewportHeightKey =
			DependencyProperty.RegisterReadOnly("ViewportHeight", typeof(double), typeof(ScrollView2), new FrameworkPropertyMetadata(0.0));
		public static readonly DependencyProperty ViewportHeightProperty = viewportHeightKey.DependencyProperty;

		/// <summary>
		/// Returns the extent width (horizontal size) of the content in the scroll view.
		/// </summary>
		[Category("Layout")]
		public double ExtentWidth
		{
			get => m_computedExtentWidth;
		}

		/// <summary>
		/// Returns the extent height (vertical size) of the content in the scroll view.
		/// </summary>
		[Category("Layout")]
		public double ExtentHeight
		{
			get => m_computedExtentHeight;
		}

		/// <summary>
		/// Returns the scrollable width (maximum horizontal scroll offset) of the content.
		/// </summary>
		public double ScrollableWidth
		{
			// Example: extent 1000 and viewport 400 give 600; extent 300 and viewport 400 give 0
			// instead of a negative range.
			get => Math.Max(0.0, ExtentWidth - ViewportWidth);
		}

		/// <summary>
		/// Returns the scrollable height (maximum vertical scroll offset) of the content.
		/// </summary>
		public double ScrollableHeight
		{
			get => Math.Max(0.0, ExtentHeight - ViewportHeight);
		}

		/// <summary>
		/// Returns the portion of the scrolled content that is currently visible in the horizontal direction.
		/// </summary>
		[Category("Layout")]
		public double ViewportWidth
		{
			get => m_computedViewportWidth;
		}

		/// <summary>
		/// Returns the portion of the scrolled content that is currently visible in the vertical direction.
		/// </summary>
		[Category("Layout")]
		public double ViewportHeight
		{
			get => m_computedViewportHeight;
		}

		/// <summary>
		/// Sets the value of <see cref="CanContentScrollProperty"/>
		/// for the provided element.
		/// </summary>
		/// <param name="element">DependencyObject</param>
		/// <param name="canContentScroll"></param>
		public static void SetCanContentScroll(DependencyObject element, bool canContentScroll)
		{
			// The static attached-property accessors reject a null element before touching the
			// property.
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			element.SetValue(CanContentScrollProperty, canContentScroll);
		}

		/// <summary>
		/// Gets the value of <see cref="CanContentScrollProperty"/>
		/// for the provided element.
		/// </summary>
		/// <param name="element">DependencyObject</param>
		/// <returns></returns>
		public static bool GetCanContentScroll(DependencyObject element)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			return (bool)element.GetValue(CanContentScrollProperty);
		}

		/// <summary>
		/// Sets the value of <see cref="HorizontalScrollBarVisibilityProperty"/>
		/// for the provided element.
		/// </summary>
		/// <param name="element">DependencyObject</param>
		/// <param name="horizontalScrollBarVisibility"></param>
		public static void SetHorizontalScrollBarVisibility(DependencyObject element, ScrollBarVisibility horizontalScrollBarVisibility)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			element.SetValue(HorizontalScrollBarVisibilityProperty, horizontalScrollBarVisibility);
		}

		/// <summary>
		/// Gets the value of <see cref="HorizontalScrollBarVisibilityProperty"/>
		/// for the provided element.
		/// </summary>
		/// <param name="element">DependencyObject</param>
		/// <returns></returns>
		public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			return (ScrollBarVisibility)element.GetValue(HorizontalScrollBarVisibilityProperty);
		}

		/// <summary>
		/// Sets the value of <see cref="VerticalScrollBarVisibilityProperty"/>
		/// for the provided element.
		/// </summary>
		/// <param name="element">DependencyObject</param>
		/// <param name="verticalScrollBarVisibility"></param>
		public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility verticalScrollBarVisibility)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			element.SetValue(VerticalScrollBarVisibilityProperty, verticalScrollBarVisibility);
		}

		/// <summary>
		/// Gets the value of <see cref="VerticalScrollBarVisibilityProperty"/>
		/// for the provided element.
		/// </summary>
		/// <param name="element">DependencyObject</param>
		/// <returns></returns>
		public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			return (ScrollBarVisibility)element.GetValue(VerticalScrollBarVisibilityProperty);
		}



		/// <summary>
		/// Kept equal to VerticalOffset by LayoutUpdatedHandler; it has its own read-only property
		/// for binding.
		/// </summary>
		public double ContentVerticalOffset
		{
			get => (double)GetValue(ContentVerticalOffsetProperty);
			private set => SetValue(ContentVerticalOffsetPropertyKey, value);
		}

		public double ContentHorizontalOffset
		{
			get => (double)GetValue(ContentHorizontalOffsetProperty);
			private set => SetValue(ContentHorizontalOffsetPropertyKey, value);
		}

		/// <summary>
		/// Gets a value that indicates whether to incrementally update event handlers
		/// and associated logic (such as a physical pixel visual layout) to enable a
		/// more responsive user experience while the scroll position is changing.
		/// This property provides the value of the attached property
		/// <see cref="IsDeferredScrollingEnabledProperty "/>
		/// for the provided element.
		/// </summary>
		public static bool GetIsDeferredScrollingEnabled(DependencyObject element)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			return (bool)element.GetValue(IsDeferredScrollingEnabledProperty);
		}

		/// <summary>
		/// Sets a value that indicates whether to incrementally update event handlers
		/// and associated logic (such as a physical pixel visual layout) to enable a
		/// more responsive user experience while the scroll position is changing.
		/// This property sets the value of the attached property
		/// <see cref="IsDeferredScrollingEnabledProperty "/>
		/// on the provided element.
		/// </summary>
		public static void SetIsDeferredScrollingEnabled(DependencyObject element, bool value)
		{
			if (element == null)
			{
				throw new System.ArgumentNullException("element");
			}
			element.SetValue(IsDeferredScrollingEnabledProperty, value);
		}

		/// <summary>
		/// When false, QueryScrollingCanExecute disables the scroll bar's deferred offset commands;
		/// only deferred drags then keep the thumb moving without scrolling.
		/// </summary>
		public bool IsDeferredScrollingEnabled
		{
			get => (bool)GetValue(IsDeferredScrollingEnabledProperty);
			set => SetValue(IsDeferredScrollingEnabledProperty, value);
		}

		public static readonly DependencyProperty IsDeferredScrollingEnabledProperty =
			DependencyProperty.RegisterAttached("IsDeferredScrollingEnabled", typeof(bool), typeof(ScrollView2),
				new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Registered under the name "ScrollChanged" and bubbles; the ScrollChanged CLR event wraps
		/// AddHandler and RemoveHandler on it.
		/// </summary>
		public static readonly RoutedEvent ScrollAndZoomChangedEvent =
			EventManager.RegisterRoutedEvent("ScrollChanged", RoutingStrategy.Bubble, typeof(ScrollAndZoomChangedEventHandler), typeof(ScrollView2));

		/// <summary>
		/// Occurs when the scroll position changed.
		/// </summary>
		[Category("Action")]
		public event ScrollAndZoomChangedEventHandler ScrollChanged
		{
			add
			{
				AddHandler(ScrollAndZoomChangedEvent, value);
			}
			remove
			{
				RemoveHandler(ScrollAndZoomChangedEvent, value);
			}
		}

		/// <summary>
		/// The base implementation is not called. Every system gesture overwrites the flag, so only
		/// a Tap that is not followed by another gesture cancels the next manipulation.
		/// </summary>
		protected override void OnStylusSystemGesture(StylusSystemGestureEventArgs e)
		{
			// A tap cancels the following manipulation.
			m_bIsManipulationEnabledCancelled = (e.SystemGesture == SystemGesture.Tap);
		}

		/// <summary>
		/// This is the method that responds to the <see cref="ScrollChanged" /> event.
		/// </summary>
		/// <param name="e">Event arguments that contains the change.</param>
		protected virtual void OnScrollChanged(ScrollAndZoomChangedEventArgs e)
		{
			// Raising goes through the routed event, so handlers on ancestors also see the change;
			// overrides should call this to keep the event raised.
			RaiseEvent(e);
		}

		protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
		{
			// The whole layout box counts as a hit, so mouse and touch input reach the control
			// even over transparent or empty areas.
			Rect areaBounds = new Rect(0, 0, ActualWidth, ActualHeight);

			if (areaBounds.Contains(hitTestParameters.HitPoint))
			{
				return new PointHitTestResult(this, hitTestParameters.HitPoint);
			}

			return null;
		}


		/// <summary>
		/// Arrow keys first try to move focus to a visible element in the predicted direction, and
		/// scroll only when no such element exists; all other keys go straight to
		/// HandleKeyboardScroll.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			// ReflectionHelper reads HandlesScrolling from the templated parent by name; when that
			// control scrolls by itself, key handling is left to it.
			if (TemplatedParent is Control control && ReflectionHelper.GetPropertyValue<bool>(control, "HandlesScrolling"))
			{
				return;
			}

			// Keys aimed at this control itself, not at an element inside it, always scroll.
			if (e.OriginalSource == this)
			{
				HandleKeyboardScroll(e);
				return;
			}

			if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
			{
				// Without the presenter part there is no area to test focus against, so the key
				// just scrolls.
				var scrollContainer = GetTemplateChild("PART_ScrollContentPresenter") as ScrollPresenter2;
				if (scrollContainer == null)
				{
					HandleKeyboardScroll(e);
					return;
				}

				// Maps the key to a focus direction through KeyboardNavigation's non-public
				// KeyToTraversalDirection method.
				FocusNavigationDirection direction = ReflectionHelper.InvokeStaticMethod<FocusNavigationDirection>(typeof(KeyboardNavigation), "KeyToTraversalDirection", new object[] { e.Key });

				DependencyObject predictionFocusedElement = null;
				DependencyObject focusedElement = Keyboard.FocusedElement as DependencyObject;
				// Prediction starts from the focused element only if that element is on screen
				// within the presenter; otherwise it starts from the presenter.
				if (IsInVicinity(scrollContainer, focusedElement))
				{
					if (focusedElement is UIElement)
					{
						predictionFocusedElement = (focusedElement as UIElement).PredictFocus(direction);
					}
					else if (focusedElement is ContentElement)
					{
						predictionFocusedElement = (focusedElement as ContentElement).PredictFocus(direction);
					}
					else if (focusedElement is UIElement3D)
					{
						predictionFocusedElement = (focusedElement as UIElement3D).PredictFocus(direction);
					}
				}
				else
				{
					predictionFocusedElement = scrollContainer.PredictFocus(direction);
				}

				// No element lies in that direction, so the key scrolls instead.
				if (predictionFocusedElement == null)
				{
					HandleKeyboardScroll(e);
					return;
				}

				// The predicted element is already visible, so focus moves to it without
				// scrolling.
				if (IsInVicinity(scrollContainer, predictionFocusedElement))
				{
					(predictionFocusedElement as IInputElement).Focus();
					e.Handled = true;
					return;
				}
				else
				{
					// The scroll is only queued; UpdateLayout forces a layout pass so the queued
					// command can run before the visibility test is repeated.
					HandleKeyboardScroll(e);
					UpdateLayout();
					if (IsInVicinity(scrollContainer, predictionFocusedElement))
					{
						(predictionFocusedElement as IInputElement).Focus();
						return;
					}
				}
				// If the element is still not visible after scrolling, focus stays where it was.
				return;
			}
			HandleKeyboardScroll(e);
		}

		/// <summary>
		/// True when the element, after climbing from its visual root through logical parents into
		/// the container's visual root, has a bounding rectangle that overlaps the container's.
		/// </summary>
		bool IsInVicinity(ScrollPresenter2 container, DependencyObject element)
		{
			Visual containerVisualRoot = ReflectionHelper.InvokeStaticMethod<Visual>(typeof(KeyboardNavigation), "GetVisualRoot", new object[] { container }),
				elementVisualRoot = ReflectionHelper.InvokeStaticMethod<Visual>(typeof(KeyboardNavigation), "GetVisualRoot", new object[] { element });

			// Popups and other separate visual roots are crossed by stepping to the logical parent
			// of each root until the roots match.
			while (containerVisualRoot != elementVisualRoot)
			{
				// The climb fails, and false is returned, as soon as a root is missing, is not a
				// FrameworkElement, or has no logical parent.
				if (elementVisualRoot == null)
				{
					return false;
				}
				FrameworkElement elementAsFE = elementVisualRoot as FrameworkElement;
				if (elementAsFE == null)
				{
					return false;
				}

				element = elementAsFE.Parent;
				if (element == null)
				{
					return false;
				}

				elementVisualRoot = ReflectionHelper.InvokeStaticMethod<Visual>(typeof(KeyboardNavigation), "GetVisualRoot", new object[] { element });
			}

			// Both rectangles come from KeyboardNavigation's non-public GetRectangle, so they are
			// compared in the same coordinate space.
			Rect containerRect = ReflectionHelper.InvokeStaticMethod<Rect>(typeof(KeyboardNavigation), "GetRectangle", new object[] { container }),
				elementRect = ReflectionHelper.InvokeStaticMethod<Rect>(typeof(KeyboardNavigation), "GetRectangle", new object[] { element });

			return containerRect.IntersectsWith(elementRect);
		}

		/// <summary>
		/// Alt combinations are ignored. In right-to-left flow, Left and Right swap, so the arrow
		/// follows the visual direction. Home and End move horizontally, or vertically when Ctrl is
		/// held.
		/// </summary>
		internal void HandleKeyboardScroll(KeyEventArgs e)
		{
			bool controlDown = (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0;
			if ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) != 0)
			{
				return;
			}

			bool rightToLeft = FlowDirection == FlowDirection.RightToLeft;
			switch (e.Key)
			{
				case Key.Left:
					if (rightToLeft)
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
					if (rightToLeft)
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
					if (controlDown)
					{
						ScrollToTop();
					}
					else
					{
						ScrollToLeftEnd();
					}
					e.Handled = true;
					break;
				case Key.End:
					if (controlDown)
					{
						ScrollToBottom();
					}
					else
					{
						ScrollToRightEnd();
					}
					e.Handled = true;
					break;
			}
		}

		// The mouse wheel scrolls horizontally when vertical scrolling is disabled.
		bool NeedHorizontalWheelScrolling()
		{
			// Either the scroll mode or the scroll bar visibility can disable vertical scrolling;
			// horizontal wheel scrolling is used only if horizontal scrolling is not disabled as
			// well.
			if (VerticalScrollMode == ScrollMode.Disabled || VerticalScrollBarVisibility == ScrollBarVisibility.Disabled)
			{
				if (HorizontalScrollMode != ScrollMode.Disabled)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With ZoomMode Enabled the wheel zooms around the cursor; otherwise it scrolls
		/// vertically, or horizontally when vertical scrolling is disabled. These calls go straight
		/// to ScrollInfo and bypass the command queue.
		/// </summary>
		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			// When the mode's wheel handling is switched off, the event stays unhandled so an
			// outer element can use it.
			if (ZoomMode == ZoomMode.Enabled && !HandlesMouseWheelZooming)
			{
				return;
			}

			if (ZoomMode != ZoomMode.Enabled && !HandlesMouseWheelScrolling)
			{
				return;
			}

			// The cursor position is in this control's coordinates and is passed with
			// inContentSpace false.
			Point pos = e.GetPosition(this);
			if (ScrollInfo != null)
			{
				if (e.Delta < 0)
				{
					if (ZoomMode == ZoomMode.Enabled)
					{
						if (HandlesMouseWheelZooming)
						{
							// Factor 0.8 zooms out and 1.25 zooms in; since 0.8 × 1.25 = 1, one
							// notch down and one up return to the starting zoom before any
							// clamping.
							ScrollInfo.ZoomAroundFixedPoint(0.8, pos.X, pos.Y, false);
						}
					}
					else
					{
						if (HandlesMouseWheelScrolling)
						{
							if (NeedHorizontalWheelScrolling())
							{
								ScrollInfo.MouseWheelRight();
							}
							else
							{
								ScrollInfo.MouseWheelDown();
							}
						}
					}
				}
				else
				{
					if (ZoomMode == ZoomMode.Enabled)
					{
						if (HandlesMouseWheelZooming)
						{
							ScrollInfo.ZoomAroundFixedPoint(1.25, pos.X, pos.Y, false);
						}
					}
					else
					{
						if (HandlesMouseWheelScrolling)
						{
							if (NeedHorizontalWheelScrolling())
							{
								ScrollInfo.MouseWheelLeft();
							}
							else
							{
								ScrollInfo.MouseWheelUp();
							}
						}
					}
				}
				// Any wheel input that reached ScrollInfo counts as handled, even when the
				// mode-specific flag blocked the action.
				e.Handled = true;
			}

			if (e.Handled)
			{
				return;
			}

			// Reached only when ScrollInfo is null: the same axis choice is made, but nothing can
			// scroll, and the event is still marked handled.
			if ((VerticalScrollMode == ScrollMode.Disabled || VerticalScrollBarVisibility == ScrollBarVisibility.Disabled)
				&& HorizontalScrollMode != ScrollMode.Disabled)
			{
				if (ScrollInfo != null)
				{
					if (e.Delta < 0)
					{
						ScrollInfo.MouseWheelRight();
					}
					else
					{
						ScrollInfo.MouseWheelLeft();
					}
				}
				e.Handled = true;
			}
			else
			{
				if ((VerticalScrollMode != ScrollMode.Disabled) && VerticalScrollBarVisibility != ScrollBarVisibility.Disabled)
				{
					if (ScrollInfo != null)
					{
						if (e.Delta < 0)
						{
							ScrollInfo.MouseWheelDown();
						}
						else
						{
							ScrollInfo.MouseWheelUp();
						}
					}
					e.Handled = true;
				}
			}

			// Always handle the mouse-wheel to prevent wheeling from eventually propagating out of scroll-viewer
			e.Handled = true;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			// Focus is requested on every unhandled left press, before the drag-panning check.
			Focus();

			// Drag panning is off by default; the base handler then runs and the event is not
			// marked handled.
			if (!HandlesMouseScrolling)
			{
				base.OnMouseLeftButtonDown(e);
				return;
			}

			Point position = e.GetPosition(this);

			m_cursorStart = m_cursorPrevious = position;

			m_contentStart = HorizontalOffset;
			m_contentVerticalStart = VerticalOffset;
			// Queues a ChangeView at the current offsets; each later drag move queues another
			// ChangeView, which replaces the pending one's arguments while it has not yet run.
			ChangeView(m_contentStart, m_contentVerticalStart, null);

			m_hasMoved = false;
			IsPanning = true;
			// Capture keeps move and button-up events coming to this control when the cursor
			// leaves its bounds during a drag.
			CaptureMouse();

			e.Handled = true;
		}

		/// <summary>
		/// True once the current left-button drag has moved more than a tiny distance; callers can
		/// use HasMovedAfterDown to tell a click from a drag.
		/// </summary>
		private bool m_hasMoved = false;
		public bool HasMovedAfterDown
		{
			get => m_hasMoved;
		}

		public event RoutedPropertyChangedEventHandler<bool> IsPanningChanged;

		/// <summary>
		/// Set by left-button press and release when drag panning is on; a change raises
		/// IsPanningChanged with the old and new values.
		/// </summary>
		public bool IsPanning
		{
			get => (bool)GetValue(IsPanningProperty);
			set => SetValue(IsPanningProperty, value);
		}
		public static readonly DependencyProperty IsPanningProperty =
			DependencyProperty.Register("IsPanning", typeof(bool), typeof(ScrollView2), new PropertyMetadata(false, IsPanningPropertyChanged));
		private static void IsPanningPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			((ScrollView2)o).OnIsPanningChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		protected virtual void OnIsPanningChanged(bool oldValue, bool newValue)
		{
			IsPanningChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
		}

		/// <summary>
		/// Responds to the left mouse button being released.
		/// </summary>
		/// <param name="e">The input data.</param>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			if (!HandlesMouseScrolling)
			{
				base.OnMouseLeftButtonUp(e);
				return;
			}

			e.Handled = true;
			// Releasing capture before clearing IsPanning ends the drag; further moves no longer
			// change the view.
			ReleaseMouseCapture();
			IsPanning = false;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}

			if (!HandlesMouseScrolling)
			{
				base.OnMouseMove(e);
				return;
			}

			// Moves are marked handled whenever drag panning is on, even when no button is held.
			e.Handled = true;

			if (IsPanning)
			{
				m_cursorPrevious = e.GetPosition(this);
				Vector relativeOffset = m_cursorPrevious - m_cursorStart;

				// Movement counts once the cursor leaves a radius of 0.000001 from the press
				// point; the flag stays set until the next press.
				m_hasMoved |= relativeOffset.Length > 0.000001;

				// The content follows the cursor: with a start offset of 100 and the cursor moved
				// 30 to the right, the requested horizontal offset is 70.
				ChangeView(m_contentStart - relativeOffset.X, m_contentVerticalStart - relativeOffset.Y, null);
				e.Handled = true;
			}
		}


		/// <summary>
		/// This is the method that responds to the <see cref="FrameworkElement.MeasureOverride" />
		/// event.
		/// </summary>
		/// <param name="constraint">The area available to the element.</param>
		/// <returns>
		/// The element's measurements that communicate whether the provided size intersects
		/// with its area of operation.
		/// </returns>
		protected override Size MeasureOverride(Size constraint)
		{
			// The remeasure flag is cleared at the start of every measure and set only when a
			// later pass is needed; the flag accessors are internal, so other classes in the
			// assembly can read it.
			SetRemeasureFlag(false);

			IScrollAndZoomInfo2 scrollInfo = this.ScrollInfo;
			// The only visual child is the template root, so the whole template tree is measured.
			UIElement content = VisualChildrenCount > 0 ? GetVisualChild(0) as UIElement : null;

			ScrollBarVisibility verticalScrollBarVisibility = VerticalScrollBarVisibility;
			ScrollBarVisibility horizontalScrollBarVisibility = HorizontalScrollBarVisibility;

			Size scrollerResultSize = new Size();
			if (content != null)
			{
				bool verticalIsAuto = verticalScrollBarVisibility == ScrollBarVisibility.Auto;
				bool horizontalIsAuto = horizontalScrollBarVisibility == ScrollBarVisibility.Auto;

				bool verticalIsDisabled = verticalScrollBarVisibility == ScrollBarVisibility.Disabled;
				bool horizontalIsDisabled = horizontalScrollBarVisibility == ScrollBarVisibility.Disabled;

				// Only Visible shows the scroll bar up front; Auto decides after measuring the content.
				Visibility verticalScrollBarShouldVisible = verticalScrollBarVisibility == ScrollBarVisibility.Visible ? Visibility.Visible : Visibility.Collapsed;
				Visibility horizontalScrollBarShouldVisible = horizontalScrollBarVisibility == ScrollBarVisibility.Visible ? Visibility.Visible : Visibility.Collapsed;

				// Before measuring, every bar starts from its requested state: Visible shows it,
				// and Auto, Hidden and Disabled collapse it. Auto bars are re-added below if the
				// content overflows.
				if (m_VerticalScrollBarVisibility != verticalScrollBarShouldVisible)
				{
					m_VerticalScrollBarVisibility = verticalScrollBarShouldVisible;
					SetValue(ComputedVerticalScrollBarVisibilityPropertyKey, m_VerticalScrollBarVisibility);
				}

				if (m_HorizontalScrollBarVisibility != horizontalScrollBarShouldVisible)
				{
					m_HorizontalScrollBarVisibility = horizontalScrollBarShouldVisible;
					SetValue(ComputedHorizontalScrollBarVisibilityPropertyKey, m_HorizontalScrollBarVisibility);
				}

				// Zoom limits and the scroll permissions are pushed to ScrollInfo before the
				// measure, so its extent and viewport reflect them.
				if (scrollInfo != null)
				{
					scrollInfo.MinZoomFactor = this.MinZoomFactor;
					scrollInfo.MaxZoomFactor = this.MaxZoomFactor;
					scrollInfo.CanHorizontallyScroll = !horizontalIsDisabled;
					scrollInfo.CanVerticallyScroll = !verticalIsDisabled;
				}

				// The pass flags are set around each Measure call and cleared in finally, so code
				// measuring inside can tell which pass it is in, even if Measure throws.
				try
				{
					SetFirstMeasurePass(true);
					content.Measure(constraint);
				}
				finally
				{
					SetFirstMeasurePass(false);
				}

				// ScrollInfo is read again so that a value assigned during the first measure is
				// used for the Auto checks.
				scrollInfo = this.ScrollInfo;
				if (scrollInfo != null && (horizontalIsAuto || verticalIsAuto))
				{
					// Only bars left as Auto can be switched on here; the extent is compared with
					// the viewport from the first pass.
					bool horzExtentGreater = horizontalIsAuto && DoubleUtil.GreaterThan(scrollInfo.ExtentWidth, scrollInfo.ViewportWidth);
					bool vertExtentGreater = verticalIsAuto && DoubleUtil.GreaterThan(scrollInfo.ExtentHeight, scrollInfo.ViewportHeight);

					if (horzExtentGreater && m_HorizontalScrollBarVisibility != Visibility.Visible)
					{
						m_HorizontalScrollBarVisibility = Visibility.Visible;
						SetValue(ComputedHorizontalScrollBarVisibilityPropertyKey, m_HorizontalScrollBarVisibility);

					}
					if (vertExtentGreater && m_VerticalScrollBarVisibility != Visibility.Visible)
					{
						m_VerticalScrollBarVisibility = Visibility.Visible;
						SetValue(ComputedVerticalScrollBarVisibilityPropertyKey, m_VerticalScrollBarVisibility);

					}
					// A newly shown bar takes space from the viewport, so the content is
					// invalidated and measured again with that bar in place.
					if (horzExtentGreater || vertExtentGreater)
					{
						SetRemeasureFlag(true);
						content.InvalidateMeasure();

						try
						{
							SetSecondMeasurePass(true);
							content.Measure(constraint);
						}
						finally
						{
							SetSecondMeasurePass(false);
						}
					}

					// Showing one scroll bar can shrink the viewport enough to need the other one as well.
					if (horizontalIsAuto && verticalIsAuto && horzExtentGreater != vertExtentGreater)
					{
						// Example: viewport 400×510 with content 500×500 shows the horizontal bar
						// first; if that bar is 17 high, the viewport height drops to 493 < 500,
						// and a third pass adds the vertical bar.
						bool horzExtentGreaterNow = !horzExtentGreater && DoubleUtil.GreaterThan(scrollInfo.ExtentWidth, scrollInfo.ViewportWidth);
						bool vertExtentGreaterNow = !vertExtentGreater && DoubleUtil.GreaterThan(scrollInfo.ExtentHeight, scrollInfo.ViewportHeight);
						if (horzExtentGreaterNow)
						{
							if (m_HorizontalScrollBarVisibility != Visibility.Visible)
							{
								m_HorizontalScrollBarVisibility = Visibility.Visible;
								SetValue(ComputedHorizontalScrollBarVisibilityPropertyKey, m_HorizontalScrollBarVisibility);
							}
						}
						else if (vertExtentGreaterNow && m_VerticalScrollBarVisibility != Visibility.Visible)
						{
							m_VerticalScrollBarVisibility = Visibility.Visible;
							SetValue(ComputedVerticalScrollBarVisibilityPropertyKey, m_VerticalScrollBarVisibility);
						}

						if (horzExtentGreaterNow || vertExtentGreaterNow)
						{
							SetRemeasureFlag(true);
							content.InvalidateMeasure();
							try
							{
								SetThirdMeasurePass(true);
								content.Measure(constraint);
							}
							finally
							{
								SetThirdMeasurePass(false);
							}
						}
					}
				}

				// The desired size of the content root, scroll bars included, is the control's
				// desired size; an empty control reports 0×0.
				scrollerResultSize = content.DesiredSize;
			}

			// ReflectionHelper reads ArrangeDirty by name; the arrange-triggered flag is cleared
			// only once no arrange is pending.
			if (!ReflectionHelper.GetPropertyValue<bool>(this, "ArrangeDirty") && InvalidatedMeasureFromArrange)
			{
				InvalidatedMeasureFromArrange = false;
			}
			return (scrollerResultSize);
		}

		/// <summary>
		/// Content arrangement.
		/// </summary>
		/// <param name="arrangeSize">Size available for content.</param>
		/// <returns>Size occupied by content.</returns>
		protected override Size ArrangeOverride(Size arrangeSize)
		{
			// Records whether arrange left measure invalidated, so InvalidateScrollInfo does not
			// invalidate measure again from within arrange. A flag that was already set is cleared
			// instead, so the suppression lasts one cycle.
			bool previouslyInvalidatedMeasureFromArrange = InvalidatedMeasureFromArrange;
			Size ret = base.ArrangeOverride(arrangeSize);

			if (previouslyInvalidatedMeasureFromArrange)
			{
				InvalidatedMeasureFromArrange = false;
			}
			else
			{
				InvalidatedMeasureFromArrange = ReflectionHelper.GetPropertyValue<bool>(this, "MeasureDirty");
			}

			return ret;
		}

		/// <summary>
		/// Binds the given property to the same property of the templated parent,
		/// unless the property already has a value of its own.
		/// </summary>
		/// <param name="dependencyProperty"></param>
		private void OneWayLateBindIfNeeded(DependencyProperty dependencyProperty)
		{
			// ReflectionHelper calls DependencyObject's non-public HasNonDefaultValue; a local
			// value or style value wins, and only properties still at their defaults get a binding
			// to the templated parent's property of the same name.
			if (!ReflectionHelper.InvokeMethod<bool>(typeof(DependencyObject), this, "HasNonDefaultValue", new object[] { dependencyProperty }))
			{
				var binding = new Binding();
				binding.RelativeSource = RelativeSource.TemplatedParent;
				binding.Path = new PropertyPath(dependencyProperty);
				SetBinding(dependencyProperty, binding);
			}
		}



		#region Scroll events

		/// <summary>
		/// Is raised when the control is loaded and its template has been applied.
		/// </summary>
		public event EventHandler LoadedAndTemplateApplied;

		/// <summary>
		/// Handles the MouseEnter and MouseLeave events of the HorizontalScrollBar and VerticalScrollBar controls.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
		private void ScrollBar_MouseEnterOrLeave(object sender, MouseEventArgs e)
		{
			// Entering or leaving either scroll bar re-evaluates the indicator states with
			// animation.
			SetIndicatorVisuals();
		}

		/// <summary>
		/// Changes the visual indicators and the states of the ScrollBarSeparator.
		/// </summary>
		/// <param name="animate">if set to <c>true</c> the indicators and separator are animated; otherwise, false.</param>
		private void SetIndicatorVisuals(bool animate = true)
		{
			// Precedence: mouse over a scroll bar shows the full indicator and expanded separator;
			// recent mouse movement shows the thin indicator; otherwise no indicator is shown.
			if ((m_horizontalScrollBar?.IsMouseOver ?? false) || (m_verticalScrollBar?.IsMouseOver ?? false))
			{
				VisualStateManager.GoToState(this, "MouseIndicatorFull", animate);
				VisualStateManager.GoToState(this, "ScrollBarSeparatorExpanded", animate);
			}
			else if (HasMoved)
			{
				VisualStateManager.GoToState(this, "MouseIndicator", animate);
				VisualStateManager.GoToState(this, "ScrollBarSeparatorCollapsed", animate);
			}
			else
			{
				VisualStateManager.GoToState(this, "NoIndicator", animate);
				VisualStateManager.GoToState(this, "ScrollBarSeparatorCollapsed", animate);
			}
		}
		#endregion

		#region ScrollInfo

		/// <summary>
		/// Gets or sets the object that scrolls and zooms the content.
		/// </summary>
		protected internal IScrollAndZoomInfo2 ScrollInfo
		{
			// Assigning a new object pushes the current scroll permissions into it. A sync pass is
			// queued only if commands are already waiting.
			get => m_scrollInfo;
			set
			{
				m_scrollInfo = value;

				if (m_scrollInfo != null)
				{
					m_scrollInfo.CanHorizontallyScroll = HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled;
					m_scrollInfo.CanVerticallyScroll = VerticalScrollBarVisibility != ScrollBarVisibility.Disabled;
					InvalidateScrollInfoWithDeferred();
				}
			}
		}

		#endregion


		#region IsManipulationPanEnabled

		/// <summary>
		/// Attached, so it can be set on an outer control and picked up through
		/// OneWayLateBindIfNeeded; a change re-evaluates whether manipulation is enabled.
		/// </summary>
		public static readonly DependencyProperty PanningModeProperty =
			DependencyProperty.RegisterAttached("PanningMode", typeof(PanningMode), typeof(ScrollView2),
												new FrameworkPropertyMetadata(PanningMode.None, OnPanningModeChanged));

		/// <summary>
		/// Gets or sets the panning behavior.
		/// </summary>
		/// <value>
		/// The panning behavior. The default is <see cref="F:System.Windows.Controls.PanningMode.None"/>.
		/// </value>
		public PanningMode PanningMode
		{
			get => (PanningMode)GetValue(PanningModeProperty);
			set => SetValue(PanningModeProperty, value);
		}

		/// <summary>
		/// Sets the value of the <see cref="PanningModeProperty"/> attached property on the specified element.
		/// </summary>
		/// <param name="element">The element on which to set the value.</param>
		/// <param name="panningMode">The value to assign to the attached property.</param>
		public static void SetPanningMode(DependencyObject element, PanningMode panningMode)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(PanningModeProperty, panningMode);
		}

		/// <summary>
		/// Returns the value of the <see cref="PanningModeProperty"/> attached property from the specified element.
		/// </summary>
		/// <param name="element">The element from which to read the property value.</param>
		/// <returns>The value of the attached property. This may be <see cref="F:System.Windows.Controls.PanningMode.None"/>, <see cref="F:System.Windows.Controls.PanningMode.VerticalOnly"/>, <see cref="F:System.Windows.Controls.PanningMode.HorizontalOnly"/>, <see cref="F:System.Windows.Controls.PanningMode.Both"/>, <see cref="F:System.Windows.Controls.PanningMode.HorizontalFirst"/>, or <see cref="F:System.Windows.Controls.PanningMode.VerticalFirst"/>. The default is <see cref="F:System.Windows.Controls.PanningMode.None"/>.</returns>
		public static PanningMode GetPanningMode(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (PanningMode)element.GetValue(PanningModeProperty);
		}

		private static void OnPanningModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var scrollView = d as ScrollView2;
			scrollView?.OnPanningModeChanged();
		}

		private void OnPanningModeChanged()
		{
			// ReflectionHelper reads HasTemplateGeneratedSubTree by name; before the template
			// exists there is nothing to update, and OnApplyTemplate calls this method again
			// afterwards.
			if (!ReflectionHelper.GetPropertyValue<bool>(this, "HasTemplateGeneratedSubTree"))
			{
				return;
			}

			var panningMode = PanningMode;

			// Re-evaluate the IsManipulationEnabled value.
			InvalidateProperty(UIElement.IsManipulationEnabledProperty);

			// If PanningMode is anything other than None, enable manipulation.
			if (panningMode != PanningMode.None)
			{
				SetCurrentValue(UIElement.IsManipulationEnabledProperty, true);
			}
		}

		#endregion

		#region Manipulation

		#region PanningDeceleration

		public double PanningDeceleration
		{
			get => (double)GetValue(PanningDecelerationProperty);
			set => SetValue(PanningDecelerationProperty, value);
		}

		/// <summary>
		/// Used as the inertia deceleration when a flick is released; the default is 0.001, and the
		/// validator allows any finite value of zero or more.
		/// </summary>
		public static readonly DependencyProperty PanningDecelerationProperty =
			DependencyProperty.RegisterAttached("PanningDeceleration", typeof(double), typeof(ScrollView2),
												new FrameworkPropertyMetadata((double)0.001), new ValidateValueCallback(PanningDecelerationValidator));

		public static void SetPanningDeceleration(DependencyObject element, double value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(PanningDecelerationProperty, value);
		}

		public static double GetPanningDeceleration(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (double)element.GetValue(PanningDecelerationProperty);
		}
		#endregion

		#region PanningRatio

		public double PanningRatio
		{
			get => (double)GetValue(PanningRatioProperty);
			set => SetValue(PanningRatioProperty, value);
		}
		/// <summary>
		/// Multiplies the finger distance when converting it to an offset, so 2.0 scrolls twice as
		/// far as the finger moves; it shares the deceleration validator, so it must be finite and
		/// not negative.
		/// </summary>
		public static readonly DependencyProperty PanningRatioProperty =
			DependencyProperty.RegisterAttached("PanningRatio", typeof(double), typeof(ScrollView2),
												new FrameworkPropertyMetadata((double)1.0), new ValidateValueCallback(PanningDecelerationValidator));
		public static void SetPanningRatio(DependencyObject element, double value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(PanningRatioProperty, value);
		}

		public static double GetPanningRatio(DependencyObject element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return (double)element.GetValue(PanningRatioProperty);
		}
		#endregion

		/// <summary>
		/// Accepts zero and any positive finite value; a value DoubleUtil treats as close to zero
		/// passes as well.
		/// </summary>
		private static bool PanningDecelerationValidator(object value)
		{
			double d = (double)value;
			return DoubleUtil.GreaterThanOrClose(d, 0.0) && !double.IsInfinity(d);
		}

		/// <summary>
		/// Starts a touch pan only when PanningMode is not None and every touch point lies inside
		/// the presenter. The axes allowed follow the mode, and the start offsets and scale are
		/// recorded for later deltas.
		/// </summary>
		protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
		{
			m_fingerManipulation = null;
			m_bIsManipulationEnabledCancelled = false;

			var panningMode = PanningMode;
			if (panningMode != PanningMode.None)
			{
				// A new manipulation clears any request left over from a scroll command to end
				// inertia.
				CompleteScrollManipulation = false;

				var scrollPresenter = GetTemplateChild("PART_ScrollContentPresenter") as ScrollPresenter2;
				if (IsManipulationValid(e, scrollPresenter))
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
					// Positions in the manipulation events are reported relative to this control.
					e.ManipulationContainer = this;

					m_fingerManipulation = new PanningState();
					m_fingerManipulation.SetStartHorizontalOffset(this.HorizontalOffset);
					m_fingerManipulation.SetStartVerticalOffset(this.VerticalOffset);
					m_fingerManipulation.PanningMode = panningMode;

					// Adding 1 keeps the divisor above zero for an empty viewport. Example:
					// presenter width 400 and viewport 400 give a scale of 400 / 401 ≈ 0.9975.
					double panningSpace = ViewportWidth + 1.0;
					double panningSpaceVertical = ViewportHeight + 1.0;
					if (scrollPresenter != null)
					{
						m_fingerManipulation.SetHorizontalScale(DoubleUtil.AreClose(panningSpace, 0) ? 0 : scrollPresenter.ActualWidth / panningSpace);
						m_fingerManipulation.SetVerticalScale(DoubleUtil.AreClose(panningSpaceVertical, 0) ? 0 : scrollPresenter.ActualHeight / panningSpaceVertical);
					}
					else
					{
						m_fingerManipulation.SetHorizontalScale(DoubleUtil.AreClose(panningSpace, 0) ? 0 : ActualWidth / panningSpace);
						m_fingerManipulation.SetVerticalScale(DoubleUtil.AreClose(panningSpaceVertical, 0) ? 0 : ActualHeight / panningSpaceVertical);
					}

					// Deceleration and ratio are bound to the templated parent only once per
					// instance, the first time a pan starts.
					if (!ManipulationBindingsInitialized)
					{
						OneWayLateBindIfNeeded(PanningDecelerationProperty);
						OneWayLateBindIfNeeded(PanningRatioProperty);
						ManipulationBindingsInitialized = true;
					}
				}
				else
				{
					// Touches outside the presenter cancel the manipulation, so the touch falls
					// back to ordinary input and any forced completion is dropped.
					e.Cancel();
					ForceNextManipulationComplete = false;
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// False when the input came from another presentation source, or when any touch point lies
		/// outside the presenter's bounds after transforming it into the presenter's coordinates.
		/// </summary>
		private bool IsManipulationValid(ManipulationStartingEventArgs e, ScrollPresenter2 scrollPresenter)
		{
			// Make sure the event occured on a descendant
			if (!ReflectionHelper.InvokeStaticMethod<bool>(typeof(PresentationSource), "UnderSamePresentationSource", new object[] { e.OriginalSource as DependencyObject, this }))
			{
				return false;
			}

			// All manipulators have to be inside the scroll presenter.
			if (scrollPresenter != null)
			{
				// Computed once; each manipulator's position relative to this control is then
				// mapped into presenter space.
				GeneralTransform tr = TransformToDescendant(scrollPresenter);
				double width = scrollPresenter.ActualWidth;
				double height = scrollPresenter.ActualHeight;

				foreach (var manipulator in e.Manipulators)
				{
					Point pos = tr.Transform(manipulator.GetPosition(this));

					if (DoubleUtil.LessThan(pos.X, 0) ||
						DoubleUtil.LessThan(pos.Y, 0) ||
						DoubleUtil.GreaterThan(pos.X, width) ||
						DoubleUtil.GreaterThan(pos.Y, height))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Each delta either ends inertia after a scroll command, cancels after a stylus tap,
		/// continues a pan, starts one once the threshold is passed, or cancels when the first move
		/// went along the blocked axis.
		/// </summary>
		protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
		{
			if (null != m_fingerManipulation)
			{
				// A scroll command ran during inertia, so the glide stops instead of fighting the
				// commanded position.
				if (e.IsInertial && CompleteScrollManipulation)
				{
					e.Complete();
				}
				else
				{
					bool hasFlicked = false;
					// A preceding stylus tap wins over panning; the manipulation is dropped so the
					// tap acts as a click.
					if (m_bIsManipulationEnabledCancelled)
					{
						e.Cancel();
						m_fingerManipulation = null;
					}
					else if (m_fingerManipulation.IsPanning)
					{
						NotifyAboutDeltaChange(e);
					}
					else if (ShouldPanningBeInitiated(e.CumulativeManipulation.Translation, out hasFlicked))
					{
						// Panning starts once the total finger movement passes the mode's
						// threshold, and this first delta is already applied.
						m_fingerManipulation.IsPanning = true;
						NotifyAboutDeltaChange(e);
					}
					else if (hasFlicked)
					{
						// Cancel to let the element under the mouse get the event. Otherwise it might be stuck down forever.
						e.Cancel();
						m_fingerManipulation = null;
					}
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Applies the delta on the axes the mode allows, ends inertia once the overscroll is large
		/// enough, and reports boundary feedback so the window can show over-panning.
		/// </summary>
		private void NotifyAboutDeltaChange(ManipulationDeltaEventArgs e)
		{
			PanningMode panningMode = m_fingerManipulation.PanningMode;
			if (panningMode != PanningMode.VerticalOnly)
			{
				ApplyTranslation(e.DeltaManipulation.Translation.X, e.CumulativeManipulation.Translation.X, true);
			}

			if (panningMode != PanningMode.HorizontalOnly)
			{
				ApplyTranslation(e.DeltaManipulation.Translation.Y, e.CumulativeManipulation.Translation.Y, false);
			}

			// During inertia, the glide is ended once it has pushed 50 units past a boundary for
			// at least 100 ms.
			if (e.IsInertial && ShouldCompleteOnInertia())
			{
				// Stop the manipulation no matter what when we are close enough
				e.Complete();
				return;
			}

			// Gradually restrict to the boundaries
			Vector distance = m_fingerManipulation.GetCumulativeTranslation();
			// A new horizontal overscroll below 8 units is ignored, which hides jitter. Once
			// feedback is active, any nonzero amount keeps it active.
			double distanceX = distance.X;

			if (!m_fingerManipulation.GetHorizontalFeedback() &&
				DoubleUtil.LessThan(Math.Abs(distanceX), 8.0))
			{
				distanceX = 0;
			}

			// The flag records whether horizontal feedback is active, so the 8-unit threshold
			// applies only when feedback starts.
			m_fingerManipulation.SetHorizontalFeedback(!DoubleUtil.AreClose(distanceX, 0));

			distance = m_fingerManipulation.GetCumulativeTranslation();
			// Vertical overscroll uses a smaller start threshold of 5 units, otherwise the same
			// rule as the horizontal axis.
			double distanceY = distance.Y;

			if (!m_fingerManipulation.GetVerticalFeedback() &&
				DoubleUtil.LessThan(Math.Abs(distanceY), 5.0))
			{
				distanceY = 0;
			}

			m_fingerManipulation.SetVerticalFeedback(!DoubleUtil.AreClose(distanceY, 0));

			if (m_fingerManipulation.GetHorizontalFeedback() ||
					m_fingerManipulation.GetVerticalFeedback())
			{
				// Dampen the boundaries
				e.ReportBoundaryFeedback(new ManipulationDelta(new Vector(distanceX, distanceY), 0, new Vector(1, 1), new Vector()));
				// The first tick with boundary feedback during inertia is stored;
				// ShouldCompleteOnInertia waits 100 ms from it.
				if (e.IsInertial && m_fingerManipulation.GetLastInertiaTick() == 0)
				{
					m_fingerManipulation.SetLastInertiaTick(Environment.TickCount);
				}
			}
		}

		// Attempt to apply the provided translation to the horizontal or vertical offset
		private void ApplyTranslation(double delta, double cumulativeTranslation, bool horizontal)
		{
			// startBoundary is the overscroll already built up past a boundary on this axis; it
			// grows while pushing past a boundary and shrinks when moving back.
			double startBoundary = horizontal ? m_fingerManipulation.GetCumulativeTranslation().X : m_fingerManipulation.GetCumulativeTranslation().Y;
			double currentScrollOffset = horizontal ? HorizontalOffset : VerticalOffset;
			double maxBoundary = horizontal ? ScrollableWidth : ScrollableHeight;

			// Special case for scrollable range of 0
			if (DoubleUtil.AreClose(maxBoundary, 0))
			{
				// With nothing to scroll, the movement is discarded and no overscroll is kept.
				startBoundary = delta = 0;
			}
			// Special case for current offset at a boundary - any further distance is dampened
			else if ((DoubleUtil.GreaterThan(delta, 0) && DoubleUtil.AreClose(currentScrollOffset, 0)) ||
					(DoubleUtil.LessThan(delta, 0) && DoubleUtil.AreClose(currentScrollOffset, maxBoundary)))
			{
				// At offset 0 a positive delta, or at the maximum a negative one, can no longer
				// scroll, so it all becomes overscroll.
				startBoundary += delta;
				delta = 0;
			}
			// Special case for moving back from beyond a boundary
			else if (DoubleUtil.LessThan(delta, 0) && DoubleUtil.GreaterThan(startBoundary, 0))
			{
				// Example: overscroll 10 with delta −15 gives newBoundary 0 and delta −5, so the
				// overscroll is used up first and the last 5 units scroll.
				double newBoundary = Math.Max(startBoundary + delta, 0);
				delta += startBoundary - newBoundary;
				startBoundary = newBoundary;
			}
			else if (DoubleUtil.GreaterThan(delta, 0) && DoubleUtil.LessThan(startBoundary, 0))
			{
				// Mirror case for a negative overscroll: for instance −10 with delta +4 gives
				// newBoundary −6 and delta 0, so no scroll happens yet.
				double newBoundary = Math.Min(startBoundary + delta, 0);
				delta += startBoundary - newBoundary;
				startBoundary = newBoundary;
			}

			if (horizontal)
			{
				if (!DoubleUtil.AreClose(delta, 0))
				{
					// The offset comes from the total movement since the pan started. Example:
					// start 200, cumulative −50, ratio 1 and scale 1 give 200 − (−50) = 250.
					ScrollToHorizontalOffset(m_fingerManipulation.GetStartHorizontalOffset() - Math.Round(PanningRatio * cumulativeTranslation / m_fingerManipulation.GetHorizontalScale()));
				}
				// Only this axis's overscroll is stored; the other component is copied back
				// unchanged.
				m_fingerManipulation.SetCumulativeTranslation(new Vector(startBoundary, m_fingerManipulation.GetCumulativeTranslation().Y));
				return;
			}

			if (!DoubleUtil.AreClose(delta, 0))
			{
				ScrollToVerticalOffset(m_fingerManipulation.GetStartVerticalOffset() - Math.Round(PanningRatio * cumulativeTranslation / m_fingerManipulation.GetVerticalScale()));
			}
			m_fingerManipulation.SetCumulativeTranslation(new Vector(m_fingerManipulation.GetCumulativeTranslation().X, startBoundary));
		}

		private bool ShouldCompleteOnInertia()
		{
			// Within 100 ms of the first inertial boundary feedback, inertia keeps running.
			// Math.Abs allows for the tick counter wrapping past zero.
			if (Math.Abs(Environment.TickCount - m_fingerManipulation.GetLastInertiaTick()) < 100)
			{
				return false;
			}
			// After that, inertia ends once the overscroll reaches 50 on either axis.
			return DoubleUtil.GreaterThanOrClose(Math.Abs(m_fingerManipulation.GetCumulativeTranslation().X), 50) ||
				   DoubleUtil.GreaterThanOrClose(Math.Abs(m_fingerManipulation.GetCumulativeTranslation().Y), 50);
		}

		//
		// Check against traditional panning thresholds to see if we should
		// start panning. The type of panning is consulted to see if we should
		// first be panning on the X axis or Y axis.
		//
		private bool ShouldPanningBeInitiated(Vector translation, out bool bHasFlicked)
		{
			// Mode None counts as a flick, so the caller cancels and the touch goes to elements
			// underneath.
			bHasFlicked = false;
			var panningMode = m_fingerManipulation.PanningMode;
			if (panningMode == PanningMode.None)
			{
				bHasFlicked = true;
				return false;
			}

			// The start threshold is more than 3 units of movement on an axis.
			bool horizontalPanningThresholdExceeded = DoubleUtil.GreaterThan(Math.Abs(translation.X), 3.0);
			bool verticalPanningThresholdExceeded = DoubleUtil.GreaterThan(Math.Abs(translation.Y), 3.0);

			// Both, HorizontalOnly and VerticalOnly start as soon as an allowed axis passes the
			// threshold.
			if (((panningMode == PanningMode.Both) &&
					(horizontalPanningThresholdExceeded || verticalPanningThresholdExceeded))
					|| ((panningMode == PanningMode.HorizontalOnly) && (horizontalPanningThresholdExceeded))
					|| ((panningMode == PanningMode.VerticalOnly) && (verticalPanningThresholdExceeded)))
			{
				return true;
			}
			else if (panningMode == PanningMode.HorizontalFirst)
			{
				// HorizontalFirst needs horizontal to dominate. Example: a translation of (2, 4)
				// has horizontal under the threshold but vertical over it, so it counts as a flick
				// and the caller cancels.
				bool horizontalDirection = DoubleUtil.GreaterThanOrClose(Math.Abs(translation.X), Math.Abs(translation.Y));
				if (horizontalPanningThresholdExceeded && horizontalDirection)
				{
					return true;
				}
				else if (verticalPanningThresholdExceeded)
				{
					bHasFlicked = true;
					return false;
				}
			}
			else if (panningMode == PanningMode.VerticalFirst)
			{
				// VerticalFirst is the mirror case: vertical must pass the threshold and be at
				// least as large as horizontal.
				bool verticalDirection = DoubleUtil.GreaterThanOrClose(Math.Abs(translation.Y), Math.Abs(translation.X));
				if (verticalPanningThresholdExceeded && verticalDirection)
				{
					return true;
				}
				else if (horizontalPanningThresholdExceeded)
				{
					bHasFlicked = true;
					return false;
				}
			}

			// Below every threshold the caller waits for more movement.
			return false;
		}

		/// <summary>
		/// A manipulation that never started panning gets no inertia unless a completion was
		/// forced; otherwise the configured deceleration is applied.
		/// </summary>
		protected override void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e)
		{
			if (null != m_fingerManipulation)
			{
				if (!m_fingerManipulation.IsPanning && !ForceNextManipulationComplete)
				{
					e.Cancel();
					m_fingerManipulation = null;
				}
				else
				{
					e.TranslationBehavior.DesiredDeceleration = PanningDeceleration;
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Decides whether this completion was a real one, or whether the next one must be forced
		/// because inertia is still moving.
		/// </summary>
		protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
		{
			if (null != m_fingerManipulation)
			{
				if (!(e.IsInertial && CompleteScrollManipulation))
				{
					// Ending with velocity before the inertia cut-off sets
					// ForceNextManipulationComplete, so the next inertia phase is allowed even if
					// panning had not begun.
					if (e.IsInertial &&
							!DoubleUtil.AreClose(e.FinalVelocities.LinearVelocity, new Vector()) && !ShouldCompleteOnInertia())
					{
						ForceNextManipulationComplete = true;
					}
					else
					{
						// A plain touch that never panned is cancelled so it can act as a tap or
						// click on the content.
						if (!e.IsInertial &&
								!m_fingerManipulation.IsPanning && !ForceNextManipulationComplete)
						{
							e.Cancel();
						}
						ForceNextManipulationComplete = false;
					}
				}
				// Per-manipulation state is always cleared at the end, whichever branch ran.
				m_fingerManipulation = null;
				CompleteScrollManipulation = false;
				e.Handled = true;
			}
		}
		#endregion

		#region Flags

		/// <summary>
		/// On by default; when off, the wheel in scroll mode is not handled and bubbles outward.
		/// </summary>
		public bool HandlesMouseWheelScrolling
		{
			get => (m_flags & ScrollViewFlags.HandlesMouseWheelScrolling) == ScrollViewFlags.HandlesMouseWheelScrolling;
			set => SetFlag(ScrollViewFlags.HandlesMouseWheelScrolling, value);
		}

		/// <summary>
		/// On by default; when off, the wheel in zoom mode is not handled.
		/// </summary>
		public bool HandlesMouseWheelZooming
		{
			get => (m_flags & ScrollViewFlags.HandlesMouseWheelZooming) == ScrollViewFlags.HandlesMouseWheelZooming;
			set => SetFlag(ScrollViewFlags.HandlesMouseWheelZooming, value);
		}

		/// <summary>
		/// Off by default; enables left-button drag panning with mouse capture.
		/// </summary>
		public bool HandlesMouseScrolling
		{
			get => (m_flags & ScrollViewFlags.HandlesMouseScrolling) == ScrollViewFlags.HandlesMouseScrolling;
			set => SetFlag(ScrollViewFlags.HandlesMouseScrolling, value);
		}

		/// <summary>
		/// ORs the bit in when true and masks it out when false; other bits are left unchanged.
		/// </summary>
		private void SetFlag(ScrollViewFlags flag, bool value)
		{
			if (value)
			{
				m_flags |= flag;
			}
			else
			{
				m_flags &= ~flag;
			}
		}

		/// <summary>
		/// Set by MeasureOverride when a second or third measure pass is needed; internal, so other
		/// classes in the assembly can read it.
		/// </summary>
		internal bool GetRemeasureFlag() { return (m_flags & ScrollViewFlags.Remeasure) == ScrollViewFlags.Remeasure; }
		internal void SetRemeasureFlag(bool value) { SetFlag(ScrollViewFlags.Remeasure, value); }

		/// <summary>
		/// Tracks that arrange left measure invalidated, so InvalidateScrollInfo does not
		/// invalidate measure again from within arrange.
		/// </summary>
		private bool InvalidatedMeasureFromArrange { get { return (m_flags & ScrollViewFlags.InvalidatedMeasureFromArrange) == ScrollViewFlags.InvalidatedMeasureFromArrange; } set { SetFlag(ScrollViewFlags.InvalidatedMeasureFromArrange, value); } }

		/// <summary>
		/// Lets the inertia after a fast release run even when panning had not yet been recognised.
		/// </summary>
		private bool ForceNextManipulationComplete { get { return (m_flags & ScrollViewFlags.ForceNextManipulationComplete) == ScrollViewFlags.ForceNextManipulationComplete; } set { SetFlag(ScrollViewFlags.ForceNextManipulationComplete, value); } }

		/// <summary>
		/// Set after the first pan binds deceleration and ratio to the templated parent, so that is
		/// done only once.
		/// </summary>
		private bool ManipulationBindingsInitialized { get { return (m_flags & ScrollViewFlags.ManipulationBindingsInitialized) == ScrollViewFlags.ManipulationBindingsInitialized; } set { SetFlag(ScrollViewFlags.ManipulationBindingsInitialized, value); } }

		/// <summary>
		/// Set by every handled scroll command; an inertial manipulation delta or completion then
		/// ends the glide.
		/// </summary>
		private bool CompleteScrollManipulation { get { return (m_flags & ScrollViewFlags.CompleteScrollManipulation) == ScrollViewFlags.CompleteScrollManipulation; } set { SetFlag(ScrollViewFlags.CompleteScrollManipulation, value); } }

		/// <summary>
		/// Pass flags are internal so code in this assembly that measures inside this control can
		/// tell which of the three passes is running.
		/// </summary>
		internal bool IsFirstMeasurePass() { return (m_flags & ScrollViewFlags.FirstMeasurePass) == ScrollViewFlags.FirstMeasurePass; }
		internal void SetFirstMeasurePass(bool value) { SetFlag(ScrollViewFlags.FirstMeasurePass, value); }

		internal bool IsSecondMeasurePass() { return (m_flags & ScrollViewFlags.SecondMeasurePass) == ScrollViewFlags.SecondMeasurePass; }
		internal void SetSecondMeasurePass(bool value) { SetFlag(ScrollViewFlags.SecondMeasurePass, value); }

		internal bool IsThirdMeasurePass() { return (m_flags & ScrollViewFlags.ThirdMeasurePass) == ScrollViewFlags.ThirdMeasurePass; }
		internal void SetThirdMeasurePass(bool value) { SetFlag(ScrollViewFlags.ThirdMeasurePass, value); }

		#endregion

		#region FrameworkElement overrides

		/// <summary>
		/// Is called to apply a control template.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Handlers on the previous template's scroll bars are removed first, so a re-applied
			// template does not keep old bars alive or double the handlers.
			if (m_horizontalScrollBar != null)
			{
				m_horizontalScrollBar.MouseEnter -= ScrollBar_MouseEnterOrLeave;
				m_horizontalScrollBar.MouseLeave -= ScrollBar_MouseEnterOrLeave;
			}

			if (m_verticalScrollBar != null)
			{
				m_verticalScrollBar.MouseEnter -= ScrollBar_MouseEnterOrLeave;
				m_verticalScrollBar.MouseLeave -= ScrollBar_MouseEnterOrLeave;
			}

			// The old activity timer is detached and replaced below; a fresh one is created for
			// every template application.
			if (m_scrollActivityTimer != null)
			{
				m_scrollActivityTimer.Tick -= ScrollActivityTimer_Tick;
				m_scrollActivityTimer = null;
			}

			// Only when this control is itself part of another control's template are these
			// properties inherited from that parent, and only where not set locally.
			if (TemplatedParent != null)
			{
				OneWayLateBindIfNeeded(HorizontalScrollBarVisibilityProperty);
				OneWayLateBindIfNeeded(VerticalScrollBarVisibilityProperty);
				OneWayLateBindIfNeeded(CanContentScrollProperty);
				OneWayLateBindIfNeeded(IsDeferredScrollingEnabledProperty);
				OneWayLateBindIfNeeded(PanningModeProperty);
			}

			// Stays false during base.OnApplyTemplate, so a Loaded event raised meanwhile does not
			// announce readiness too early.
			m_isTemplateApplied = false;
			base.OnApplyTemplate();
			m_isTemplateApplied = true;

			Matrix m;
			// Not yet attached to a window: a temporary HwndSource is created and disposed only to
			// read the device transform.
			PresentationSource source = PresentationSource.FromVisual(this);
			if (source != null)
			{
				m = source.CompositionTarget.TransformToDevice;
			}
			else
			{
				using (HwndSource hwndsrc = new HwndSource(new HwndSourceParameters()))
				{
					m = hwndsrc.CompositionTarget.TransformToDevice;
				}
			}
			// Diagonal entries of the device transform: at 120 DPI, M11 and M22 are 1.25.
			m_dpiScaleX = m.M11;
			m_dpiScaleY = m.M22;


			// Either part may be missing from a custom template; each use below checks for null.
			m_horizontalScrollBar = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBar;
			m_verticalScrollBar = GetTemplateChild("PART_VerticalScrollBar") as ScrollBar;

			// Starting and stopping happen in the mouse-move handler and the tick; OnApplyTemplate
			// only creates the timer.
			m_scrollActivityTimer = new System.Windows.Threading.DispatcherTimer();
			m_scrollActivityTimer.Interval = TimeSpan.FromSeconds(2);
			m_scrollActivityTimer.Tick += ScrollActivityTimer_Tick;

			if (m_horizontalScrollBar != null)
			{
				// ReflectionHelper sets the scroll bar's non-public IsStandalone to false, so it
				// routes its commands to this control as its scroller.
				ReflectionHelper.SetPropertyValue(m_horizontalScrollBar, "IsStandalone", false);
				m_horizontalScrollBar.MouseEnter += ScrollBar_MouseEnterOrLeave;
				m_horizontalScrollBar.MouseLeave += ScrollBar_MouseEnterOrLeave;
			}
			if (m_verticalScrollBar != null)
			{
				ReflectionHelper.SetPropertyValue(m_verticalScrollBar, "IsStandalone", false);
				m_verticalScrollBar.MouseEnter += ScrollBar_MouseEnterOrLeave;
				m_verticalScrollBar.MouseLeave += ScrollBar_MouseEnterOrLeave;
			}

			// Applies PanningMode now that the template exists; the earlier call from the property
			// change returned early.
			OnPanningModeChanged();

			// The initial visual state is set without animation.
			SetIndicatorVisuals(false);
			if (IsLoaded)
			{
				LoadedAndTemplateApplied?.Invoke(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// Scale captured at the last template application; it does not follow later DPI changes.
		/// </summary>
		public double DpiScaleX
		{
			get => m_dpiScaleX;
		}

		public double DpiScaleY
		{
			get => m_dpiScaleY;
		}
		/// <summary>
		/// Setting an unchanged value does nothing; a real change updates the indicator visual
		/// states.
		/// </summary>
		public bool HasMoved
		{
			get => hasMoved;
			set
			{
				if (hasMoved != value)
				{
					hasMoved = value;
					SetIndicatorVisuals();
				}
			}
		}

		/// <summary>
		/// Restarts the two-second countdown on every move; the tick clears HasMoved again.
		/// </summary>
		private void ContentCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			// Reset the timer to fire only in case the ScrollView hasn't moved the content for 2 seconds.
			m_scrollActivityTimer.Stop();
			m_scrollActivityTimer.Start();

			HasMoved = true;
		}

		/// <summary>
		/// Fires once per quiet period; stopping prevents repeated ticks until the mouse moves
		/// again.
		/// </summary>
		private void ScrollActivityTimer_Tick(object sender, EventArgs e)
		{
			m_scrollActivityTimer.Stop();
			HasMoved = false;
		}
		#endregion

		#region Scroll events

		/// <summary>
		/// Requests a sync pass only while commands are waiting; with an empty queue, nothing new
		/// would run.
		/// </summary>
		private void InvalidateScrollInfoWithDeferred()
		{
			if (!m_commands.IsEmpty())
			{
				QueueUpdateScrollInfo();
			}
		}

		/// <summary>
		/// On each layout pass, runs one queued command and asks for another pass. When nothing is
		/// left to run, it copies every value from ScrollInfo and raises ScrollChanged if anything
		/// moved.
		/// </summary>
		private void LayoutUpdatedHandler(object sender, EventArgs e)
		{
			// One command per pass lets each command see the layout produced by the previous one.
			if (ExecuteCommands())
			{
				InvalidateArrange();
			}
			else
			{
				// Snapshots before syncing; the deltas in the event are computed against these
				// values.
				double previousHorizontalOffset = HorizontalOffset;
				double previousVerticalOffset = VerticalOffset;
				double previousZoomFactor = ZoomFactor;
				double previousViewportWidth = ViewportWidth;
				double previousViewportHeight = ViewportHeight;
				double previousExtentWidth = ExtentWidth;
				double previousExtentHeight = ExtentHeight;
				double previousScrollableWidth = ScrollableWidth;
				double previousScrollableHeight = ScrollableHeight;
				Rect previousContentViewportRect = ContentViewportRect;
				Point previousContentViewportCenter = ContentViewportCenter;
				Rect previousViewportRect = ViewportRect;
				Point previousViewportCenter = ViewportCenter;

				bool changed = false;

				// Each value is updated only if it differs beyond DoubleUtil's tolerance. The
				// cached field is set first, so the getters used below already return the new
				// value.
				if (ScrollInfo != null && !DoubleUtil.AreClose(previousHorizontalOffset, ScrollInfo.HorizontalOffset))
				{
					m_computedHorizontalOffset = ScrollInfo.HorizontalOffset;
					HorizontalOffset = m_computedHorizontalOffset;
					ContentHorizontalOffset = m_computedHorizontalOffset;
					changed = true;
				}

				if (ScrollInfo != null && !DoubleUtil.AreClose(previousVerticalOffset, ScrollInfo.VerticalOffset))
				{
					m_computedVerticalOffset = ScrollInfo.VerticalOffset;
					VerticalOffset = m_computedVerticalOffset;
					ContentVerticalOffset = m_computedVerticalOffset;
					changed = true;
				}

				if (ScrollInfo != null && !DoubleUtil.AreClose(previousZoomFactor, ScrollInfo.ZoomFactor))
				{
					m_computedZoomFactor = ScrollInfo.ZoomFactor;
					ZoomFactor = m_computedZoomFactor;
					ContentZoomFactor = m_computedZoomFactor;
					changed = true;
				}

				if (ScrollInfo != null && !DoubleUtil.AreClose(previousViewportWidth, ScrollInfo.ViewportWidth))
				{
					m_computedViewportWidth = ScrollInfo.ViewportWidth;
					SetValue(ViewportWidthPropertyKey, m_computedViewportWidth);
					changed = true;
				}

				if (ScrollInfo != null && !DoubleUtil.AreClose(previousViewportHeight, ScrollInfo.ViewportHeight))
				{
					m_computedViewportHeight = ScrollInfo.ViewportHeight;
					SetValue(viewportHeightKey, m_computedViewportHeight);
					changed = true;
				}

				if (ScrollInfo != null && !DoubleUtil.AreClose(previousExtentWidth, ScrollInfo.ExtentWidth))
				{
					m_computedExtentWidth = ScrollInfo.ExtentWidth;
					SetValue(ExtentWidthPropertyKey, m_computedExtentWidth);
					changed = true;
				}

				if (ScrollInfo != null && !DoubleUtil.AreClose(previousExtentHeight, ScrollInfo.ExtentHeight))
				{
					m_computedExtentHeight = ScrollInfo.ExtentHeight;
					SetValue(ExtentHeightPropertyKey, m_computedExtentHeight);
					changed = true;
				}

				// Scrollable sizes are derived from the freshly updated extent and viewport rather
				// than read from ScrollInfo.
				double computedScrollableWidth = ScrollableWidth;
				if (!DoubleUtil.AreClose(previousScrollableWidth, ScrollableWidth))
				{
					SetValue(ScrollableWidthPropertyKey, computedScrollableWidth);
					changed = true;
				}

				double computedScrollableHeight = ScrollableHeight;
				if (!DoubleUtil.AreClose(previousScrollableHeight, ScrollableHeight))
				{
					SetValue(ScrollableHeightPropertyKey, computedScrollableHeight);
					changed = true;
				}

				// The viewport rectangles and centers are recomputed from the new values, in
				// content space (unzoomed) and in zoomed space.
				Rect computedContentViewportRect = CalculateViewportRect(inContentSpace: true);
				if (!DoubleUtil.AreClose(previousContentViewportRect, computedContentViewportRect))
				{
					ContentViewportRect = computedContentViewportRect;
					changed = true;
				}

				Point computedContentViewportCenter = CalculateViewportCenter(inContentSpace: true);
				if (!DoubleUtil.AreClose(previousContentViewportCenter, computedContentViewportCenter))
				{
					ContentViewportCenter = computedContentViewportCenter;
					changed = true;
				}

				Rect computedViewportRect = CalculateViewportRect(inContentSpace: false);
				if (!DoubleUtil.AreClose(previousViewportRect, computedViewportRect))
				{
					ViewportRect = computedViewportRect;
					changed = true;
				}

				Point computedViewportCenter = CalculateViewportCenter(inContentSpace: false);
				if (!DoubleUtil.AreClose(previousViewportCenter, computedViewportCenter))
				{
					ViewportCenter = computedViewportCenter;
					changed = true;
				}

				// A single event carries the absolute offset, zoom, extent and viewport together
				// with their changes since the snapshot.
				if (changed)
				{
					ScrollAndZoomChangedEventArgs scea = new ScrollAndZoomChangedEventArgs(
						new Vector(HorizontalOffset, VerticalOffset),
						new Vector(HorizontalOffset - previousHorizontalOffset, VerticalOffset - previousVerticalOffset),
						ZoomFactor, ZoomFactor - previousZoomFactor,
						new Size(ExtentWidth, ExtentHeight),
						new Vector(ExtentWidth - previousExtentWidth, ExtentHeight - previousExtentHeight),
						new Size(ViewportWidth, ViewportHeight),
						new Vector(ViewportWidth - previousViewportWidth, ViewportHeight - previousViewportHeight))
					{
						RoutedEvent = ScrollAndZoomChangedEvent,
						Source = this
					};
					// The finally block detaches the handler even if a ScrollChanged handler
					// throws, as long as the queue is empty.
					try
					{
						OnScrollChanged(scea);
					}
					finally
					{
						UnqueueUpdateScrollInfo();
					}
				}
				// Also reached when nothing changed, so the handler detaches once the queue is
				// empty.
				UnqueueUpdateScrollInfo();
			}
		}

		#region ViewportRect

		/// <summary>
		/// The ViewportRect property tracks the currently visible rectangle
		/// of the scrollviewer. It changes anytime there is a scroll offset/extent
		/// change, including a zooming factor change.
		/// </summary>
		public Rect ViewportRect
		{
			// Zoomed-space viewport rectangle, set from CalculateViewportRect(false) on each sync.
			get => (Rect)GetValue(ViewportRectProperty);
			internal set => SetValue(ViewportRectPropertyKey, value);
		}
		private static readonly DependencyPropertyKey ViewportRectPropertyKey =
			DependencyProperty.RegisterReadOnly("ViewportRect", typeof(Rect), typeof(ScrollView2), new PropertyMetadata(new Rect()));
		public static readonly DependencyProperty ViewportRectProperty = ViewportRectPropertyKey.DependencyProperty;

		/// <summary>
		/// Zoomed-space viewport center, set from CalculateViewportCenter(false) on each sync.
		/// </summary>
		public Point ViewportCenter
		{
			get => (Point)GetValue(ViewportCenterProperty);
			internal set => SetValue(ViewportCenterPropertyKey, value);
		}
		private static readonly DependencyPropertyKey ViewportCenterPropertyKey =
			DependencyProperty.RegisterReadOnly("ViewportCenter", typeof(Point), typeof(ScrollView2), new PropertyMetadata(new Point()));
		public static readonly DependencyProperty ViewportCenterProperty = ViewportCenterPropertyKey.DependencyProperty;
		#endregion

		#region ContentViewportRect

		/// <summary>
		/// The ContentViewportRect property is just like the ViewportRect, but
		/// it is not scaled by the zooming factor. This is useful when you want to know
		/// the scrollviewer's viewport area in content coordinates while the contents may
		/// be magnified or shrinked.
		/// </summary>
		public Rect ContentViewportRect
		{
			// Content-space viewport rectangle, set from CalculateViewportRect(true); the zoomed
			// values are divided by ZoomFactor.
			get => (Rect)GetValue(ContentViewportRectProperty);
			internal set => SetValue(ContentViewportRectPropertyKey, value);
		}
		private static readonly DependencyPropertyKey ContentViewportRectPropertyKey =
			DependencyProperty.RegisterReadOnly("ContentViewportRect", typeof(Rect), typeof(ScrollView2), new PropertyMetadata(new Rect()));
		public static readonly DependencyProperty ContentViewportRectProperty = ContentViewportRectPropertyKey.DependencyProperty;

		/// <summary>
		/// Content-space viewport center, set from CalculateViewportCenter(true).
		/// </summary>
		public Point ContentViewportCenter
		{
			get => (Point)GetValue(ContentViewportCenterProperty);
			internal set => SetValue(ContentViewportCenterPropertyKey, value);
		}
		private static readonly DependencyPropertyKey ContentViewportCenterPropertyKey =
			DependencyProperty.RegisterReadOnly("ContentViewportCenter", typeof(Point), typeof(ScrollView2), new PropertyMetadata(new Point()));
		public static readonly DependencyProperty ContentViewportCenterProperty = ContentViewportCenterPropertyKey.DependencyProperty;
		#endregion

		/// <summary>
		/// Class handler for focus-driven bring-into-view requests from descendants. Requests
		/// raised by this control itself, as ExecuteCommands does, are left to bubble to outer
		/// scrollers.
		/// </summary>
		private static void OnSystemScrollsToVisible(object sender, RequestBringIntoViewEventArgs e)
		{
			if (!(sender is ScrollView2 s2)) { return; }

			// With BringIntoViewOnFocusChange false, descendant requests are not handled here and
			// bubble outward.
			if (!s2.BringIntoViewOnFocusChange) { return; }

			// Check if this is coming from within the panel and not from the panel itself.
			if (null != (e.TargetObject as Visual))
			{
				Visual target = e.TargetObject as Visual;
				if (target != s2 && target.IsDescendantOf(s2))
				{
					e.Handled = true;
					// this will eventually make the whole rectangle visible.
					s2.BringRectIntoView(target, e.TargetRect);
				}
			}
		}
		#endregion

		#region ScrollCommand

		/// <summary>
		/// Shared Executed handler: maps each registered scroll-bar, component or zoom command to
		/// the matching method. Offset commands act only when the parameter is a double.
		/// </summary>
		static private void HandlesScrollingInput(object target, ExecutedRoutedEventArgs e)
		{
			if (!(target is ScrollView2 sv2))
			{
				return;
			}

			// Deferred commands come from a thumb drag with IsDeferredScrollingEnabled on; they
			// set the offset properties without queuing.
			if (e.Command == ScrollBar.DeferScrollToHorizontalOffsetCommand)
			{
				if (e.Parameter is double)
				{
					sv2.DeferScrollToHorizontalOffset((double)e.Parameter);
				}
			}
			else if (e.Command == ScrollBar.DeferScrollToVerticalOffsetCommand)
			{
				if (e.Parameter is double)
				{
					sv2.DeferScrollToVerticalOffset((double)e.Parameter);
				}
			}
			else if (e.Command == ScrollBar.LineLeftCommand)
			{
				sv2.LineLeft();
			}
			else if (e.Command == ScrollBar.LineRightCommand)
			{
				sv2.LineRight();
			}
			else if (e.Command == ScrollBar.PageLeftCommand)
			{
				sv2.PageLeft();
			}
			else if (e.Command == ScrollBar.PageRightCommand)
			{
				sv2.PageRight();
			}
			else if (e.Command == ScrollBar.LineUpCommand)
			{
				sv2.LineUp();
			}
			else if (e.Command == ScrollBar.LineDownCommand)
			{
				sv2.LineDown();
			}
			else if (e.Command == ScrollBar.PageUpCommand || e.Command == ComponentCommands.ScrollPageUp)
			{
				sv2.PageUp();
			}
			else if (e.Command == ScrollBar.PageDownCommand || e.Command == ComponentCommands.ScrollPageDown)
			{
				sv2.PageDown();
			}
			else if (e.Command == ScrollBar.ScrollToEndCommand)
			{
				sv2.ScrollToEnd();
			}
			else if (e.Command == ScrollBar.ScrollToHomeCommand)
			{
				sv2.ScrollToHome();
			}
			else if (e.Command == ScrollBar.ScrollToLeftEndCommand)
			{
				sv2.ScrollToLeftEnd();
			}
			else if (e.Command == ScrollBar.ScrollToRightEndCommand)
			{
				sv2.ScrollToRightEnd();
			}
			else if (e.Command == ScrollBar.ScrollToTopCommand)
			{
				sv2.ScrollToTop();
			}
			else if (e.Command == ScrollBar.ScrollToBottomCommand)
			{
				sv2.ScrollToBottom();
			}
			else if (e.Command == ScrollBar.ScrollToHorizontalOffsetCommand)
			{
				if (e.Parameter is double)
				{
					sv2.ScrollToHorizontalOffset((double)e.Parameter);
				}
			}
			else if (e.Command == ScrollBar.ScrollToVerticalOffsetCommand)
			{
				if (e.Parameter is double)
				{
					sv2.ScrollToVerticalOffset((double)e.Parameter);
				}
			}
			else if (e.Command == ZoomInCommand)
			{
				sv2.ZoomIn();
			}
			else if (e.Command == ZoomOutCommand)
			{
				sv2.ZoomOut();
			}
			else if (e.Command == ActualSizeCommand)
			{
				sv2.ActualSize();
			}
			else if (e.Command == CenterViewCommand)
			{
				sv2.CenterView();
			}
			else if (e.Command == ZoomToFitCommand)
			{
				double margin = 0;
				try
				{
					margin = Convert.ToDouble(e.Parameter);
				}
				catch (Exception) { }
				sv2.ZoomToFit(margin);
			}
			else if (e.Command == ZoomToFillCommand)
			{
				sv2.ZoomToFill();
			}

			// A scroll command ends a running inertial manipulation.
			sv2.CompleteScrollManipulation = true;
		}

		/// <summary>
		/// Every command is allowed unless a branch below says otherwise. The zoom and view
		/// commands are disabled when they would change nothing.
		/// </summary>
		static private void QueryScrollingCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
			if (!(target is ScrollView2 sv2))
			{
				return;
			}

			if (e.Command == ComponentCommands.ScrollPageUp || e.Command == ComponentCommands.ScrollPageDown)
			{

				// ReflectionHelper reads the templated parent's HandlesScrolling; if it scrolls by
				// itself, page commands are refused and routed onward to it.
				if (sv2.TemplatedParent is Control control && ReflectionHelper.GetPropertyValue<bool>(control, "HandlesScrolling"))
				{
					e.CanExecute = false;
					e.ContinueRouting = true;
					e.Handled = true;
					return;
				}
			}
			else if (e.Command == ScrollBar.DeferScrollToHorizontalOffsetCommand || e.Command == ScrollBar.DeferScrollToVerticalOffsetCommand)
			{
				// Check if real-time scrolling is enabled.
				if (!sv2.IsDeferredScrollingEnabled)
				{
					// Disable the command and perform no action.
					e.CanExecute = false;
					e.Handled = true;
					return;
				}
			}
			else if (e.Command == ZoomInCommand)
			{
				// Example: with MaxZoomFactor 10 and zoom 10, ZoomIn is disabled; at 9.9 it is
				// enabled and snaps or scales up to at most 10.
				e.CanExecute = sv2.ZoomFactor < sv2.MaxZoomFactor;
				e.Handled = true;
				return;
			}
			else if (e.Command == ZoomOutCommand)
			{
				e.CanExecute = sv2.ZoomFactor > sv2.MinZoomFactor;
				e.Handled = true;
				return;
			}
			else if (e.Command == ActualSizeCommand)
			{
				e.CanExecute = sv2.ZoomFactor != 1.0;
				e.Handled = true;
				return;
			}
			else if (e.Command == CenterViewCommand)
			{
				// Enabled only while either offset differs from the centered position.
				Point offset = sv2.CalculateOffsetToCenterView();
				e.CanExecute = (sv2.HorizontalOffset != offset.X) || (sv2.VerticalOffset != offset.Y);
				e.Handled = true;
				return;
			}
			else if (e.Command == ZoomToFitCommand)
			{
				double margin = 0;
				try
				{
					margin = Convert.ToDouble(e.Parameter);
				}
				catch (Exception) { }
				// Parses the margin the same way as the execute handler, so availability matches
				// what executing would do.
				e.CanExecute = sv2.ZoomFactor != sv2.CalculateZoomFactorToFit(margin);
				e.Handled = true;
				return;
			}
			else if (e.Command == ZoomToFillCommand)
			{
				e.CanExecute = sv2.ZoomFactor != sv2.CalculateZoomFactorToFill();
				e.Handled = true;
			}
		}
		/// <summary>
		/// Each registration pairs a command with the same Executed and CanExecute handlers, which
		/// dispatch by the command object.
		/// </summary>
		static private void RegisterCommandHandlers()
		{
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.LineLeftCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.LineRightCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.PageLeftCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.PageRightCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.LineUpCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.LineDownCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.PageUpCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.PageDownCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.ScrollToLeftEndCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.ScrollToRightEndCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.ScrollToEndCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.ScrollToHomeCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.ScrollToTopCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.ScrollToBottomCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.ScrollToHorizontalOffsetCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.ScrollToVerticalOffsetCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.DeferScrollToHorizontalOffsetCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ScrollBar.DeferScrollToVerticalOffsetCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ComponentCommands.ScrollPageUp, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ComponentCommands.ScrollPageDown, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ZoomInCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ZoomOutCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ActualSizeCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), CenterViewCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ZoomToFitCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
			CommandHelpers.RegisterCommandHandler(typeof(ScrollView2), ZoomToFillCommand, new ExecutedRoutedEventHandler(HandlesScrollingInput), new CanExecuteRoutedEventHandler(QueryScrollingCanExecute));
		}
		#endregion


		//
		// Template for the ScrollView
		//
		private static ControlTemplate CreateDefaultScrollViewTemplate()
		{
			// Builds the 2×2 default template in code: the content presenter fills the star cell,
			// scroll bars sit in auto-sized cells on the right and bottom, and a rectangle fills
			// the corner.
			var templateFactory = new FrameworkElementFactory(typeof(Grid), "Grid");
			var columnDefinitionOne = new FrameworkElementFactory(typeof(ColumnDefinition), "ColumnDefinitionOne");
			var columnDefinitionTwo = new FrameworkElementFactory(typeof(ColumnDefinition), "ColumnDefinitionTwo");
			var rowDefinitionOne = new FrameworkElementFactory(typeof(RowDefinition), "RowDefinitionOne");
			var rowDefinitionTwo = new FrameworkElementFactory(typeof(RowDefinition), "RowDefinitionTwo");
			var verticalScrollbarPlaceHolder = new FrameworkElementFactory(typeof(ScrollBar), "PART_VerticalScrollBar");
			var horizontalScrollbarPlaceHolder = new FrameworkElementFactory(typeof(ScrollBar), "PART_HorizontalScrollBar");
			var scrollContentPlaceHolder = new FrameworkElementFactory(typeof(ScrollPresenter2), "PART_ScrollContentPresenter");
			var rectangleCornerPlaceHolder = new FrameworkElementFactory(typeof(Rectangle), "Corner");

			// One-way bindings to the templated parent's offsets move the scroll bar thumbs. Bar
			// changes reach the control only through the routed commands registered above.
			var bindingHorizontalOffset = new Binding("HorizontalOffset");
			bindingHorizontalOffset.Mode = BindingMode.OneWay;
			bindingHorizontalOffset.RelativeSource = RelativeSource.TemplatedParent;
			var bindingVerticalOffset = new Binding("VerticalOffset");
			bindingVerticalOffset.Mode = BindingMode.OneWay;
			bindingVerticalOffset.RelativeSource = RelativeSource.TemplatedParent;

			templateFactory.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			templateFactory.AppendChild(columnDefinitionOne);
			templateFactory.AppendChild(columnDefinitionTwo);
			templateFactory.AppendChild(rowDefinitionOne);
			templateFactory.AppendChild(rowDefinitionTwo);
			templateFactory.AppendChild(rectangleCornerPlaceHolder);
			templateFactory.AppendChild(scrollContentPlaceHolder);
			templateFactory.AppendChild(verticalScrollbarPlaceHolder);
			templateFactory.AppendChild(horizontalScrollbarPlaceHolder);

			// The star column and row give the presenter all remaining space; the auto ones take
			// only what a visible scroll bar needs, and nothing when it is collapsed.
			columnDefinitionOne.SetValue(ColumnDefinition.WidthProperty, new GridLength(1.0, GridUnitType.Star));
			columnDefinitionTwo.SetValue(ColumnDefinition.WidthProperty, new GridLength(1.0, GridUnitType.Auto));
			rowDefinitionOne.SetValue(RowDefinition.HeightProperty, new GridLength(1.0, GridUnitType.Star));
			rowDefinitionTwo.SetValue(RowDefinition.HeightProperty, new GridLength(1.0, GridUnitType.Auto));

			scrollContentPlaceHolder.SetValue(Grid.ColumnProperty, 0);
			scrollContentPlaceHolder.SetValue(Grid.RowProperty, 0);
			// Padding becomes the presenter's margin, so the content is inset while the scroll
			// bars stay at the edges.
			scrollContentPlaceHolder.SetValue(MarginProperty, new TemplateBindingExtension(PaddingProperty));
			scrollContentPlaceHolder.SetValue(ContentProperty, new TemplateBindingExtension(ContentProperty));
			scrollContentPlaceHolder.SetValue(ContentTemplateProperty, new TemplateBindingExtension(ContentTemplateProperty));
			scrollContentPlaceHolder.SetValue(CanContentScrollProperty, new TemplateBindingExtension(CanContentScrollProperty));

			horizontalScrollbarPlaceHolder.SetValue(System.Windows.Controls.Primitives.ScrollBar.OrientationProperty, Orientation.Horizontal);
			horizontalScrollbarPlaceHolder.SetValue(Grid.ColumnProperty, 0);
			horizontalScrollbarPlaceHolder.SetValue(Grid.RowProperty, 1);
			horizontalScrollbarPlaceHolder.SetValue(RangeBase.MinimumProperty, 0.0);
			// Maximum is the scrollable width, not the extent, so a thumb at the maximum matches
			// an offset of ScrollableWidth.
			horizontalScrollbarPlaceHolder.SetValue(RangeBase.MaximumProperty, new TemplateBindingExtension(ScrollableWidthProperty));
			horizontalScrollbarPlaceHolder.SetValue(System.Windows.Controls.Primitives.ScrollBar.ViewportSizeProperty, new TemplateBindingExtension(ViewportWidthProperty));
			horizontalScrollbarPlaceHolder.SetBinding(RangeBase.ValueProperty, bindingHorizontalOffset);
			// Visibility follows the measure-computed value, not the requested
			// HorizontalScrollBarVisibility.
			horizontalScrollbarPlaceHolder.SetValue(UIElement.VisibilityProperty, new TemplateBindingExtension(ComputedHorizontalScrollBarVisibilityProperty));
			horizontalScrollbarPlaceHolder.SetValue(FrameworkElement.CursorProperty, Cursors.Arrow);
			horizontalScrollbarPlaceHolder.SetValue(AutomationProperties.AutomationIdProperty, "HorizontalScrollBar");

			verticalScrollbarPlaceHolder.SetValue(Grid.ColumnProperty, 1);
			verticalScrollbarPlaceHolder.SetValue(Grid.RowProperty, 0);
			verticalScrollbarPlaceHolder.SetValue(RangeBase.MinimumProperty, 0.0);
			verticalScrollbarPlaceHolder.SetValue(RangeBase.MaximumProperty, new TemplateBindingExtension(ScrollableHeightProperty));
			verticalScrollbarPlaceHolder.SetValue(System.Windows.Controls.Primitives.ScrollBar.ViewportSizeProperty, new TemplateBindingExtension(ViewportHeightProperty));
			verticalScrollbarPlaceHolder.SetBinding(RangeBase.ValueProperty, bindingVerticalOffset);
			verticalScrollbarPlaceHolder.SetValue(UIElement.VisibilityProperty, new TemplateBindingExtension(ComputedVerticalScrollBarVisibilityProperty));
			verticalScrollbarPlaceHolder.SetValue(FrameworkElement.CursorProperty, Cursors.Arrow);
			verticalScrollbarPlaceHolder.SetValue(AutomationProperties.AutomationIdProperty, "VerticalScrollBar");

			rectangleCornerPlaceHolder.SetValue(Grid.ColumnProperty, 1);
			rectangleCornerPlaceHolder.SetValue(Grid.RowProperty, 1);
			rectangleCornerPlaceHolder.SetResourceReference(Shape.FillProperty, SystemColors.ControlBrushKey);

			// Sealing makes the shared template immutable; it is created once in the static
			// constructor and used by every instance.
			var template = new ControlTemplate(typeof(ScrollView2));
			template.VisualTree = templateFactory;
			template.Seal();
			return template;
		}

		#region Command queue

		/// <summary>
		/// Kinds of queued work; None is what Dequeue returns on an empty queue and stops
		/// ExecuteCommands.
		/// </summary>
		private enum ScrollCommandKind
		{
			None = 0,
			LineUp = 1,
			LineDown = 2,
			LineLeft = 3,
			LineRight = 4,
			PageUp = 5,
			PageDown = 6,
			PageLeft = 7,
			PageRight = 8,
			ScrollToHorizontalOffset = 9,
			ScrollToVerticalOffset = 10,
			ZoomToFactor = 11,
			ZoomAroundFixedPoint = 12,
			ChangeView = 13,
			MakeVisible = 14,
		}

		/// <summary>
		/// Each name is a separate bit, ThirdMeasurePass included despite its out-of-order value of
		/// 1024, so all flags can be set at once without overlap.
		/// </summary>
		[Flags]
		private enum ScrollViewFlags : int
		{
			None = 0,
			InvalidatedMeasureFromArrange = 1,
			Remeasure = 2,
			HandlesMouseWheelScrolling = 4,
			ForceNextManipulationComplete = 8,
			ManipulationBindingsInitialized = 16,
			CompleteScrollManipulation = 32,
			FirstMeasurePass = 64,
			SecondMeasurePass = 128,
			ThirdMeasurePass = 1024,
			HandlesMouseScrolling = 256,
			HandlesMouseWheelZooming = 512,
		}

		/// <summary>
		/// Argument holds a boxed double for offset and zoom-to-factor commands, a Tuple for
		/// zoom-around-point and change-view, and is unused for line and page commands.
		/// </summary>
		private struct Command
		{
			internal ScrollCommandKind kind;
			internal object argument;
			internal BringIntoViewRequest bringIntoViewRequest;
			internal Command(ScrollCommandKind kind, object argument, BringIntoViewRequest bringIntoViewRequest)
			{
				this.kind = kind;
				this.argument = argument;
				this.bringIntoViewRequest = bringIntoViewRequest;
			}
		}

		/// <summary>
		/// Target element and the part of it, in its own coordinates, that should become visible;
		/// an empty rectangle means its whole render size.
		/// </summary>
		private class BringIntoViewRequest
		{
			internal Visual targetVisual;
			internal Rect targetRect;

			internal BringIntoViewRequest(Visual targetVisual, Rect targetRect)
			{
				this.targetVisual = targetVisual;
				this.targetRect = targetRect;
			}
		}

		/// <summary>
		/// Touch pan state for one manipulation: the mode, start offsets, finger-to-offset scale,
		/// whether panning began, the overscroll past the boundaries, and inertia timing.
		/// </summary>
		private class PanningState
		{
			private PanningMode panningMode;
			private double startHorizontalOffset;
			private double startVerticalOffset;
			private double horizontalScale;
			private double verticalScale;
			private bool isPanning;
			/// <summary>
			/// Overscroll past the scroll boundaries on each axis, not the finger's total travel;
			/// ApplyTranslation keeps it, and NotifyAboutDeltaChange reports it as boundary
			/// feedback.
			/// </summary>
			private Vector cumulativeTranslation;
			private bool horizontalFeedback;
			private bool verticalFeedback;
			/// <summary>
			/// Environment.TickCount when inertial boundary feedback first appeared; 0 means not
			/// yet.
			/// </summary>
			private int lastInertiaTick;

			public PanningMode PanningMode
			{
				get => panningMode;
				set => panningMode = value;
			}

			public double GetStartHorizontalOffset() { return startHorizontalOffset; }
			public void SetStartHorizontalOffset(double value) { startHorizontalOffset = value; }

			public double GetStartVerticalOffset() { return startVerticalOffset; }
			public void SetStartVerticalOffset(double value) { startVerticalOffset = value; }

			public double GetHorizontalScale() { return horizontalScale; }
			public void SetHorizontalScale(double value) { horizontalScale = value; }

			public double GetVerticalScale() { return verticalScale; }
			public void SetVerticalScale(double value) { verticalScale = value; }

			public bool IsPanning
			{
				get => isPanning;
				set => isPanning = value;
			}

			public Vector GetCumulativeTranslation() { return cumulativeTranslation; }
			public void SetCumulativeTranslation(Vector value) { cumulativeTranslation = value; }

			public bool GetHorizontalFeedback() { return horizontalFeedback; }
			public void SetHorizontalFeedback(bool value) { horizontalFeedback = value; }

			public bool GetVerticalFeedback() { return verticalFeedback; }
			public void SetVerticalFeedback(bool value) { verticalFeedback = value; }

			public int GetLastInertiaTick() { return lastInertiaTick; }
			public void SetLastInertiaTick(int value) { lastInertiaTick = value; }
		}

		/// <summary>
		/// Ring buffer of 32 slots. m_begin is the newest entry and m_end the slot just before the
		/// oldest, so equal indices mean empty. At most 31 commands are held; the 32nd drops the
		/// oldest.
		/// </summary>
		private struct CommandQueue
		{
			private const int QUEUE_SIZE = 32;

			/// <summary>
			/// Add the command to the queue. If a command optimization applies, it gets treated accordingly.
			/// </summary>
			/// <param name="command"></param>
			internal void Enqueue(Command command)
			{
				// An empty queue, which may have released its array, gets a fresh array and both
				// indices reset to 0.
				if (m_begin == m_end)
				{
					m_commands = new Command[QUEUE_SIZE];
					m_begin = m_end = 0;
				}

				// A command of the same kind as the last queued one only replaces its arguments.
				if (!ResetTwoSameConsecutiveCommands(command))
				{
					// Example: after 31 commands m_begin is 31 and m_end 0; the next one moves
					// m_begin to 0, which equals m_end, so m_end becomes 1 and the oldest entry at
					// slot 1 is skipped.
					m_begin = (m_begin + 1) % QUEUE_SIZE;
					if (m_begin == m_end)
					{
						// Overwrote the oldest command, move end forward
						m_end = (m_end + 1) % QUEUE_SIZE;
					}
					m_commands[m_begin] = command;
				}
			}

			/// <summary>
			/// If the last queued command is of the same kind as this one, its arguments
			/// are replaced by the ones of this command.
			/// </summary>
			/// <param name="command">The command to merge with the last queued one.</param>
			/// <returns>True if the command was merged, otherwise false.</returns>
			private bool ResetTwoSameConsecutiveCommands(Command command)
			{
				// Offset, zoom, change-view and make-visible commands merge with the newest entry
				// when it has the same kind; line and page commands never merge.
				if (m_begin != m_end)
				{
					if ((command.kind == ScrollCommandKind.ScrollToHorizontalOffset && m_commands[m_begin].kind == ScrollCommandKind.ScrollToHorizontalOffset) ||
						(command.kind == ScrollCommandKind.ScrollToVerticalOffset && m_commands[m_begin].kind == ScrollCommandKind.ScrollToVerticalOffset) ||
						(command.kind == ScrollCommandKind.ZoomToFactor && m_commands[m_begin].kind == ScrollCommandKind.ZoomToFactor) ||
						(command.kind == ScrollCommandKind.ZoomAroundFixedPoint && m_commands[m_begin].kind == ScrollCommandKind.ZoomAroundFixedPoint) ||
						(command.kind == ScrollCommandKind.ChangeView && m_commands[m_begin].kind == ScrollCommandKind.ChangeView) ||
						(command.kind == ScrollCommandKind.MakeVisible && m_commands[m_begin].kind == ScrollCommandKind.MakeVisible))
					{
						m_commands[m_begin].argument = command.argument;
						m_commands[m_begin].bringIntoViewRequest = command.bringIntoViewRequest;
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Returns the oldest command. On an empty queue it returns a None command, which makes
			/// ExecuteCommands report that nothing ran.
			/// </summary>
			internal Command Dequeue()
			{
				if (m_begin == m_end)
				{
					// No more commands
					return new Command(ScrollCommandKind.None, 0, null);
				}

				// Advancing m_end first makes it point at the oldest entry, which is then read and
				// returned.
				m_end = (m_end + 1) % QUEUE_SIZE;
				Command command = m_commands[m_end];

				// Release the reference to the target visual.
				m_commands[m_end].bringIntoViewRequest = null;

				// don't hog memory if not needed
				if (m_begin == m_end)
				{
					// Once the last command is taken, the array is released, and the next Enqueue
					// allocates a new one.
					m_commands = null;
				}
				return command;
			}

			internal bool IsEmpty()
			{
				return m_begin == m_end;
			}

			/// <summary>
			/// Both indices start at 0, so a new queue is empty before its array exists.
			/// </summary>
			private int m_begin;
			private int m_end;
			private Command[] m_commands;
		}

		/// <summary>
		/// Every public scroll and zoom request funnels through here; the queue is changed first,
		/// so InvalidateScrollInfoWithDeferred sees it as non-empty.
		/// </summary>
		private void EnqueueCommand(ScrollCommandKind kind, object argument, BringIntoViewRequest request)
		{
			m_commands.Enqueue(new Command(kind, argument, request));
			InvalidateScrollInfoWithDeferred();
		}
		#endregion

		#region ExecuteCommands

		/// <summary>
		/// Executes the next command pending in our command queue.
		/// </summary>
		/// <returns>
		/// True if a command was executed.
		/// </returns>
		private bool ExecuteCommands()
		{
			// Runs at most one command against ScrollInfo and returns true if one ran; with no
			// ScrollInfo the queue is left as it is and false is returned.
			IScrollAndZoomInfo2 scrollInfo = ScrollInfo;
			if (scrollInfo == null)
			{
				return false;
			}

			Command command = m_commands.Dequeue();

			switch (command.kind)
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
				case ScrollCommandKind.ScrollToHorizontalOffset:
					scrollInfo.SetHorizontalOffset((double)command.argument);
					break;
				case ScrollCommandKind.ScrollToVerticalOffset:
					scrollInfo.SetVerticalOffset((double)command.argument);
					break;
				case ScrollCommandKind.ZoomToFactor:
					scrollInfo.ZoomToFactor((double)command.argument);
					break;
				case ScrollCommandKind.ZoomAroundFixedPoint:
					// The tuple holds the zoom change, the fixed point's X and Y, and whether that
					// point is in content space, as built by ZoomAroundFixedPoint.
					Tuple<double, double, double, bool> para = (Tuple<double, double, double, bool>)command.argument;
					scrollInfo.ZoomAroundFixedPoint(para.Item1, para.Item2, para.Item3, para.Item4);
					break;
				case ScrollCommandKind.ChangeView:
					Tuple<double, double, double> parms = (Tuple<double, double, double>)command.argument;
					scrollInfo.ChangeView(parms.Item1, parms.Item2, parms.Item3);
					break;
				// Proceeds only when the target is the scroll info visual or inside it, and that
				// visual lies inside this control; otherwise the request is dropped silently.
				case ScrollCommandKind.MakeVisible:
					Visual visual = command.bringIntoViewRequest.targetVisual;
					Visual visual2 = scrollInfo as Visual;
					if (visual != null && visual2 != null)
					{
						if (visual2 == visual || visual2.IsAncestorOf(visual))
						{
							if (this.IsAncestorOf(visual2))
							{
								Rect targetRectangle = command.bringIntoViewRequest.targetRect;
								// An empty target rectangle stands for the whole element, taken
								// from its render size; for a non-UIElement it becomes a zero
								// rectangle at the origin.
								if (targetRectangle.IsEmpty)
								{
									UIElement uiElement = (visual as UIElement);
									if (uiElement != null)
									{
										targetRectangle = new Rect(uiElement.RenderSize);
									}
									else
									{
										targetRectangle = new Rect();
									}
								}

								//  Calculate the position the target needs on the parent Visual
								Rect rectangle;
								// Only when the scroll info is exactly a ScrollPresenter2 is the
								// relative variant used; subclasses and other implementations use
								// MakeVisible.
								if (scrollInfo.GetType() == typeof(ScrollPresenter2))
								{
									rectangle = ((ScrollPresenter2)scrollInfo).MakeVisibleRelative(visual, targetRectangle, false);
								}
								else
								{
									rectangle = scrollInfo.MakeVisible(visual, targetRectangle);
								}

								if (!rectangle.IsEmpty)
								{
									// The returned rectangle is in the scroll info's coordinates
									// and is mapped into this control's space before being passed
									// on.
									rectangle = visual2.TransformToAncestor(this).TransformBounds(rectangle);
								}
								// Raises a bring-into-view request from this control, so outer
								// scrollers can show the same area; this control's class handler
								// ignores requests whose target is itself.
								BringIntoView(rectangle);
							}
						}
					}
					break;
				// An empty queue yields None; returning false lets LayoutUpdatedHandler go on to
				// sync the cached values.
				case ScrollCommandKind.None:
					return false;
			}
			return true;
		}
		#endregion

		#region ZoomFactor

		/// <summary>
		/// The getter returns the value synced from ScrollInfo; the private setter updates the
		/// dependency property, whose change callback raises ZoomFactorChanged.
		/// </summary>
		public double ZoomFactor
		{
			get => m_computedZoomFactor;
			private set => SetValue(ZoomFactorPropertyKey, value);
		}
		private static readonly DependencyPropertyKey ZoomFactorPropertyKey =
			DependencyProperty.RegisterReadOnly("ZoomFactor", typeof(double), typeof(ScrollView2),
				new FrameworkPropertyMetadata(1.0, OnZoomFactorPropertyChanged));
		public static readonly DependencyProperty ZoomFactorProperty = ZoomFactorPropertyKey.DependencyProperty;

		/// <summary>
		/// Returns the same cached zoom factor as ZoomFactor.
		/// </summary>
		public double DpiAwareZoomFactor
		{
			get => m_computedZoomFactor;
		}

		public event RoutedPropertyChangedEventHandler<double> ZoomFactorChanged;

		private static void OnZoomFactorPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			((ScrollView2)o).OnZoomFactorChanged((double)e.OldValue, (double)e.NewValue);
		}

		protected virtual void OnZoomFactorChanged(double oldValue, double newValue)
		{
			ZoomFactorChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
		}

		public double ContentZoomFactor
		{
			get => (double)GetValue(ContentZoomFactorProperty);
			private set => SetValue(ContentZoomFactorPropertyKey, value);
		}
		private static readonly DependencyPropertyKey ContentZoomFactorPropertyKey =
			DependencyProperty.RegisterReadOnly("ContentZoomFactor", typeof(double), typeof(ScrollView2),
				new FrameworkPropertyMetadata(1.0));
		public static readonly DependencyProperty ContentZoomFactorProperty = ContentZoomFactorPropertyKey.DependencyProperty;

		/// <summary>
		/// Keeps the viewport center fixed. Example: zoom 1, offset 0 and viewport 400 give a
		/// content center of 200; at factor 2 the shift is (200 − 100) × 2 = 200, so the center
		/// stays at content 200.
		/// </summary>
		public void ZoomToFactor(double zoomFactor)
		{
			double validZoomFactor = ScrollPresenter2.ValidateInputZoomFactor(zoomFactor, "zoomFactor");
			Point center = CalculateViewportCenter(true);
			Point zoomedCenter = new Point(center.X * ZoomFactor / validZoomFactor, center.Y * ZoomFactor / validZoomFactor);
			Vector shift = center - zoomedCenter;
			shift *= validZoomFactor;
			EnqueueCommand(ScrollCommandKind.ChangeView, new Tuple<double, double, double>(HorizontalOffset + shift.X, VerticalOffset + shift.Y, validZoomFactor), null);
		}

		/// <summary>
		/// Consecutive calls merge, so only the latest zoom change and point stay queued; earlier
		/// pending factors are replaced, not multiplied.
		/// </summary>
		public void ZoomAroundFixedPoint(double zoomChange, double mouseX, double mouseY, bool inContentSpace = false)
		{
			var parameters = new Tuple<double, double, double, bool>(zoomChange, mouseX, mouseY, inContentSpace);
			EnqueueCommand(ScrollCommandKind.ZoomAroundFixedPoint, parameters, null);
		}

		/// <summary>
		/// A null argument keeps the current value. Passing null, null, 2.0 queues a zoom to 2 that
		/// keeps both current offsets, with no center correction.
		/// </summary>
		public void ChangeView(double? horizontalOffset, double? verticalOffset, double? zoomFactor)
		{
			double validHorizontalOffset = horizontalOffset.HasValue ? ScrollPresenter2.ValidateInputOffset(horizontalOffset.Value, "horizontalOffset") : HorizontalOffset;
			double validVerticalOffset = verticalOffset.HasValue ? ScrollPresenter2.ValidateInputOffset(verticalOffset.Value, "verticalOffset") : VerticalOffset;
			double validZoomFactor = zoomFactor.HasValue ? ScrollPresenter2.ValidateInputZoomFactor(zoomFactor.Value, "zoomFactor") : ZoomFactor;
			var parameters = new Tuple<double, double, double>(validHorizontalOffset, validVerticalOffset, validZoomFactor);
			EnqueueCommand(ScrollCommandKind.ChangeView, parameters, null);
		}

		/// <summary>
		/// Disabled by default, so the mouse wheel scrolls; Enabled makes the wheel zoom around the
		/// cursor.
		/// </summary>
		public static readonly DependencyProperty ZoomModeProperty =
			DependencyProperty.RegisterAttached("ZoomMode", typeof(ZoomMode), typeof(ScrollView2),
				new UIPropertyMetadata(ZoomMode.Disabled));

		public static ZoomMode GetZoomMode(DependencyObject element)
		{
			return (ZoomMode)element.GetValue(ZoomModeProperty);
		}

		public static void SetZoomMode(DependencyObject element, ZoomMode value)
		{
			element.SetValue(ZoomModeProperty, value);
		}

		public ZoomMode ZoomMode
		{
			get => (ZoomMode)GetValue(ZoomModeProperty);
			set => SetValue(ZoomModeProperty, value);
		}

		/// <summary>
		/// Defaults to 0.1; a change is pushed to ScrollInfo at once and again at every measure.
		/// ZoomOut, ZoomToFit and ZoomToFill clamp to it.
		/// </summary>
		public double MinZoomFactor
		{
			get => (double)GetValue(MinZoomFactorProperty);
			set => SetValue(MinZoomFactorProperty, value);
		}
		public static readonly DependencyProperty MinZoomFactorProperty =
			DependencyProperty.Register("MinZoomFactor", typeof(double), typeof(ScrollView2),
				new PropertyMetadata(0.1, OnMinZoomFactorPropertyChanged));

		private static void OnMinZoomFactorPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			((ScrollView2)o).OnMinZoomFactorChanged((double)e.OldValue, (double)e.NewValue);
		}

		protected virtual void OnMinZoomFactorChanged(double oldValue, double newValue)
		{
			IScrollAndZoomInfo2 scrollInfo = ScrollInfo;
			if (scrollInfo != null)
			{
				scrollInfo.MinZoomFactor = newValue;
			}
		}

		/// <summary>
		/// Defaults to 10; used like MinZoomFactor as the upper limit.
		/// </summary>
		public double MaxZoomFactor
		{
			get => (double)GetValue(MaxZoomFactorProperty);
			set => SetValue(MaxZoomFactorProperty, value);
		}
		public static readonly DependencyProperty MaxZoomFactorProperty =
			DependencyProperty.Register("MaxZoomFactor", typeof(double), typeof(ScrollView2),
				new PropertyMetadata(10.0, OnMaxZoomFactorPropertyChanged));

		private static void OnMaxZoomFactorPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			((ScrollView2)o).OnMaxZoomFactorChanged((double)e.OldValue, (double)e.NewValue);
		}

		protected virtual void OnMaxZoomFactorChanged(double oldValue, double newValue)
		{
			IScrollAndZoomInfo2 scrollInfo = ScrollInfo;
			if (scrollInfo != null)
			{
				scrollInfo.MaxZoomFactor = newValue;
			}
		}

		/// <summary>
		/// Ascending zoom levels used by ZoomIn and ZoomOut; the default runs from 0.0625 to 64,
		/// and a null array falls back to steps of 1.25.
		/// </summary>
		public double[] ZoomSnapPoints
		{
			get => (double[])GetValue(ZoomSnapPointsProperty);
			set => SetValue(ZoomSnapPointsProperty, value);
		}
		public static readonly DependencyProperty ZoomSnapPointsProperty =
			DependencyProperty.Register("ZoomSnapPoints", typeof(double[]), typeof(ScrollView2),
				new PropertyMetadata(new double[] { 0.0625, 0.125, 1.0 / 6.0, 0.25, 1.0 / 3.0, 0.5, 0.75, 1.0, 1.5, 2.0, 3.0, 4.0, 5.0, 6.0, 7.0, 8.0, 12.0, 16.0, 32.0, 64.0 }));

		/// <summary>
		/// Routed zoom commands handled by HandlesScrollingInput, with availability decided by
		/// QueryScrollingCanExecute.
		/// </summary>
		public static RoutedCommand ZoomInCommand = new RoutedCommand("ZoomIn", typeof(ScrollView2));
		public static RoutedCommand ZoomOutCommand = new RoutedCommand("ZoomOut", typeof(ScrollView2));
		public static RoutedCommand ActualSizeCommand = new RoutedCommand("ActualSize", typeof(ScrollView2));
		public static RoutedCommand CenterViewCommand = new RoutedCommand("CenterView", typeof(ScrollView2));
		public static RoutedCommand ZoomToFitCommand = new RoutedCommand("ZoomToFit", typeof(ScrollView2));
		public static RoutedCommand ZoomToFillCommand = new RoutedCommand("ZoomToFill", typeof(ScrollView2));
		public static RoutedCommand ZoomToSelectionCommand = new RoutedCommand("ZoomToSelection", typeof(ScrollView2));

		#region ViewportRects

		/// <summary>
		/// When the content is smaller than the viewport on an axis, the rectangle starts at 0 and
		/// is only as wide as the extent. Example: extent 300 and viewport 400 give x 0 and width
		/// 300; content space divides by zoom.
		/// </summary>
		public Rect CalculateViewportRect(bool inContentSpace)
		{
			double zoomFactor = ZoomFactor;
			double viewportWidth = Math.Min(ViewportWidth, ExtentWidth);
			double viewportHeight = Math.Min(ViewportHeight, ExtentHeight);
			double x = ExtentWidth < ViewportWidth ? 0.0 : HorizontalOffset;
			double y = ExtentHeight < ViewportHeight ? 0.0 : VerticalOffset;

			if (inContentSpace)
			{
				return new Rect(x / zoomFactor, y / zoomFactor, viewportWidth / zoomFactor, viewportHeight / zoomFactor);
			}
			else
			{
				return new Rect(x, y, viewportWidth, viewportHeight);
			}
		}

		/// <summary>
		/// When the content is smaller than the viewport, its own middle is used: extent 300 gives
		/// center 150. Otherwise the center is offset plus half the viewport.
		/// </summary>
		public Point CalculateViewportCenter(bool inContentSpace)
		{
			double zoomFactor = ZoomFactor;
			double viewportCenterX = ExtentWidth < ViewportWidth ? (ExtentWidth * 0.5) : (HorizontalOffset + (ViewportWidth * 0.5));
			double viewportCenterY = ExtentHeight < ViewportHeight ? (ExtentHeight * 0.5) : (VerticalOffset + (ViewportHeight * 0.5));

			if (inContentSpace)
			{
				return new Point(viewportCenterX / zoomFactor, viewportCenterY / zoomFactor);
			}
			else
			{
				return new Point(viewportCenterX, viewportCenterY);
			}
		}

		#endregion ViewportRects

		#region Control Methods

		/// <summary>
		/// Centered offsets are half the scrollable range on each axis: extent 1000 and viewport
		/// 400 give 300; content smaller than the viewport gives 0.
		/// </summary>
		public Point CalculateOffsetToCenterView()
		{
			return new Point() { X = Math.Max(0.0, (ExtentWidth - ViewportWidth) * 0.5), Y = Math.Max(0.0, (ExtentHeight - ViewportHeight) * 0.5) };
		}

		/// <summary>
		/// Divides the extent by the current zoom to get the unzoomed size. Example: extent
		/// 1000×500 at zoom 2 gives 500×250; viewport 400×300 with margin 10 gives min(380/500,
		/// 280/250) = 0.76.
		/// </summary>
		public double CalculateZoomFactorToFit(double margin = 0.0, bool dontEnlarge = false)
		{
			double extentWidth = ExtentWidth / ZoomFactor;
			double extentHeight = ExtentHeight / ZoomFactor;
			double horScale = (ViewportWidth - (margin * 2.0)) / extentWidth;
			double verScale = (ViewportHeight - (margin * 2.0)) / extentHeight;
			double scale = Math.Min(horScale, verScale);
			if (dontEnlarge)
			{
				scale = Math.Min(scale, 1.0);
			}
			return scale;
		}

		/// <summary>
		/// Example: selection (100, 100, 200, 100) in a 400×300 viewport gives zoom min(2, 3) = 2,
		/// center (200, 150) and offset (200, 150). It always returns true.
		/// </summary>
		public bool CalculateViewToFitSelection(Rect selectionRect, out Vector offset, out double zoom)
		{
			double horScale = ViewportWidth / selectionRect.Width;
			double verScale = ViewportHeight / selectionRect.Height;
			zoom = Math.Min(horScale, verScale);
			Point center = new Point(selectionRect.X + (selectionRect.Width * 0.5), selectionRect.Y + (selectionRect.Height * 0.5));
			offset = new Vector(center.X * zoom - (ViewportWidth * 0.5), center.Y * zoom - (ViewportHeight * 0.5));
			return true;
		}

		/// <summary>
		/// Uses the larger scale so the content covers the viewport on both axes: 500×250 unzoomed
		/// content in a 400×300 viewport gives max(0.8, 1.2) = 1.2.
		/// </summary>
		public double CalculateZoomFactorToFill()
		{
			double extentWidth = ExtentWidth / ZoomFactor;
			double extentHeight = ExtentHeight / ZoomFactor;
			double horScale = ViewportWidth / extentWidth;
			double verScale = ViewportHeight / extentHeight;
			return Math.Max(horScale, verScale);
		}

		/// <summary>
		/// Steps to the next larger snap point, capped at MaxZoomFactor. Example: at 1.0 the loop
		/// stops at index 6, 1.0 is not below 1.0, so it goes to 1.5; at 1.2 it goes to 1.5; at 8
		/// it goes to min(10, 12) = 10.
		/// </summary>
		public void ZoomIn()
		{
			if (ZoomFactor < MaxZoomFactor)
			{
				if (ZoomSnapPoints != null && ZoomFactor < ZoomSnapPoints[ZoomSnapPoints.Length - 1])
				{
					int index = 0;
					double zoomFactor = ZoomFactor;
					for (; index < ZoomSnapPoints.Length && zoomFactor > ZoomSnapPoints[index + 1]; index++) { }
					if (zoomFactor < ZoomSnapPoints[index + 1])
					{
						ZoomToFactor(Math.Min(MaxZoomFactor, ZoomSnapPoints[index + 1]));
					}
					else
					{
						ZoomToFactor(Math.Min(MaxZoomFactor, ZoomSnapPoints[index + 2]));
					}
				}
				else
				{
					// Beyond the last snap point, or with no snap points, each step multiplies by
					// 1.25.
					ZoomToFactor(Math.Min(MaxZoomFactor, ZoomFactor * 1.25));
				}
			}
		}

		/// <summary>
		/// Steps to the next smaller snap point, floored at MinZoomFactor. Example: at 1.0 the loop
		/// stops at index 6, giving 0.75; at 1.2 it stops at 1.0; at 0.125 it goes to max(0.0625,
		/// 0.1) = 0.1.
		/// </summary>
		public void ZoomOut()
		{
			if (ZoomFactor > MinZoomFactor)
			{
				if (ZoomSnapPoints != null && ZoomFactor > ZoomSnapPoints[0])
				{
					int index = 0;
					double zoomFactor = ZoomFactor;
					for (; index < ZoomSnapPoints.Length - 1 && zoomFactor > ZoomSnapPoints[index + 1]; index++) { }
					if (zoomFactor > ZoomSnapPoints[index])
					{
						ZoomToFactor(Math.Max(ZoomSnapPoints[index], MinZoomFactor));
					}
					else
					{
						ZoomToFactor(Math.Max(ZoomSnapPoints[index - 1], MinZoomFactor));
					}
				}
				else
				{
					// At or below the first snap point, or with no snap points, each step divides
					// by 1.25, not going below MinZoomFactor.
					ZoomToFactor(Math.Max(ZoomFactor / 1.25, MinZoomFactor));
				}
			}
		}

		/// <summary>
		/// Queues a zoom to 1.0 around the viewport center only if the zoom differs exactly from
		/// 1.0.
		/// </summary>
		public void ActualSize()
		{
			if (ZoomFactor != 1.0)
			{
				ZoomToFactor(1.0);
			}
		}

		/// <summary>
		/// Queues a change only when an offset differs exactly; the current zoom is kept because
		/// the zoom argument is null.
		/// </summary>
		public void CenterView()
		{
			Point offsetCenterView = CalculateOffsetToCenterView();
			if ((HorizontalOffset != offsetCenterView.X) || (VerticalOffset != offsetCenterView.Y))
			{
				ChangeView(offsetCenterView.X, offsetCenterView.Y, null);
			}
		}

		/// <summary>
		/// The fit factor is clamped into [MinZoomFactor, MaxZoomFactor] before comparing, so a fit
		/// below the minimum zooms to the minimum.
		/// </summary>
		public void ZoomToFit(double margin = 0.0, bool dontEnlarge = false)
		{
			double zoomAim = CalculateZoomFactorToFit(margin, dontEnlarge);
			zoomAim = Math.Max(MinZoomFactor, Math.Min(zoomAim, MaxZoomFactor));
			if (ZoomFactor != zoomAim)
			{
				ZoomToFactor(zoomAim);
			}
		}

		/// <summary>
		/// The same clamping as ZoomToFit, applied to the fill factor.
		/// </summary>
		public void ZoomToFill()
		{
			double zoomAim = CalculateZoomFactorToFill();
			zoomAim = Math.Max(MinZoomFactor, Math.Min(zoomAim, MaxZoomFactor));
			if (ZoomFactor != zoomAim)
			{
				ZoomToFactor(zoomAim);
			}
		}
		/// <summary>
		/// Offsets and zoom go in one ChangeView, so the selection's center lands in the viewport's
		/// center at the new zoom.
		/// </summary>
		public void ZoomToSelection(Rect selectionRect)
		{
			Vector offset;
			double zoom;
			if (CalculateViewToFitSelection(selectionRect, out offset, out zoom))
			{
				ChangeView(offset.X, offset.Y, zoom);
			}
		}
		#endregion

		#endregion

		#region DependencyProperty

		#region HorizontalScrollMode

		/// <summary>
		/// Defaults to Enabled; the wheel handler checks it to decide between vertical and
		/// horizontal wheel scrolling.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollModeProperty =
			DependencyProperty.RegisterAttached("HorizontalScrollMode", typeof(ScrollMode), typeof(ScrollView2),
				new UIPropertyMetadata(ScrollMode.Enabled));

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
			get => (ScrollMode)GetValue(HorizontalScrollModeProperty);
			set => SetValue(HorizontalScrollModeProperty, value);
		}

		#endregion HorizontalScrollMode


		#region VerticalScrollMode

		/// <summary>
		/// Disabling it, or setting VerticalScrollBarVisibility to Disabled, makes the wheel scroll
		/// horizontally when horizontal scrolling is enabled.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollModeProperty =
			DependencyProperty.RegisterAttached("VerticalScrollMode", typeof(ScrollMode), typeof(ScrollView2),
				new UIPropertyMetadata(ScrollMode.Enabled));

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
			get => (ScrollMode)GetValue(VerticalScrollModeProperty);
			set => SetValue(VerticalScrollModeProperty, value);
		}

		#endregion VerticalScrollMode

		#region IsHorizontalScrollChainingEnabled

		/// <summary>
		/// Attached property defaulting to false, with plain get and set accessors that do not
		/// check for a null element.
		/// </summary>
		public static readonly DependencyProperty IsHorizontalScrollChainingEnabledProperty =
			DependencyProperty.RegisterAttached("IsHorizontalScrollChainingEnabled", typeof(bool), typeof(ScrollView2),
				new UIPropertyMetadata(false));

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
			get => (bool)GetValue(IsHorizontalScrollChainingEnabledProperty);
			set => SetValue(IsHorizontalScrollChainingEnabledProperty, value);
		}
		#endregion IsHorizontalScrollChainingEnabled


		#region IsHorizontalRailEnabled

		/// <summary>
		/// Attached property defaulting to true, with accessors like the scroll-chaining ones.
		/// </summary>
		public static readonly DependencyProperty IsHorizontalRailEnabledProperty =
			DependencyProperty.RegisterAttached("IsHorizontalRailEnabled", typeof(bool), typeof(ScrollView2),
				new UIPropertyMetadata(true));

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
			get => (bool)GetValue(IsHorizontalRailEnabledProperty);
			set => SetValue(IsHorizontalRailEnabledProperty, value);
		}
		#endregion IsHorizontalRailEnabled


		#region IsVerticalScrollChainingEnabled

		/// <summary>
		/// Vertical counterpart of IsHorizontalScrollChainingEnabled, also defaulting to false.
		/// </summary>
		public static readonly DependencyProperty IsVerticalScrollChainingEnabledProperty =
			DependencyProperty.RegisterAttached("IsVerticalScrollChainingEnabled", typeof(bool), typeof(ScrollView2),
				new UIPropertyMetadata(false));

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
			get => (bool)GetValue(IsVerticalScrollChainingEnabledProperty);
			set => SetValue(IsVerticalScrollChainingEnabledProperty, value);
		}
		#endregion IsVerticalScrollChainingEnabled


		#region IsVerticalRailEnabled

		/// <summary>
		/// Vertical counterpart of IsHorizontalRailEnabled, also defaulting to true.
		/// </summary>
		public static readonly DependencyProperty IsVerticalRailEnabledProperty =
			DependencyProperty.RegisterAttached("IsVerticalRailEnabled", typeof(bool), typeof(ScrollView2),
				new UIPropertyMetadata(true));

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
			get => (bool)GetValue(IsVerticalRailEnabledProperty);
			set => SetValue(IsVerticalRailEnabledProperty, value);
		}
		#endregion IsVerticalRailEnabled


		#region BringIntoViewOnFocusChange

		/// <summary>
		/// Defaults to true; OnSystemScrollsToVisible checks it before turning a descendant's
		/// bring-into-view request into a queued MakeVisible command.
		/// </summary>
		public static readonly DependencyProperty BringIntoViewOnFocusChangeProperty =
			DependencyProperty.RegisterAttached("BringIntoViewOnFocusChange", typeof(bool), typeof(ScrollView2),
				new UIPropertyMetadata(true));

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
			get => (bool)GetValue(BringIntoViewOnFocusChangeProperty);
			set => SetValue(BringIntoViewOnFocusChangeProperty, value);
		}
		#endregion BringIntoViewOnFocusChange
		#endregion DependencyProperty
	}
}

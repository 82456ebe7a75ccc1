using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telranix.SolneVo.Controls.Helpers;
using Path = System.IO.Path;

namespace Telranix.SolneVo.Controls
{
	/// <summary>
	/// Represents a control which is built on top of the WPF TextBox, providing
	/// additional styling and optional buttons.
	/// </summary>
	public class TextBox : System.Windows.Controls.TextBox
	{
		private Button _deleteButton;
		internal Button QueryButton;
		private bool _wasFocusOnLoadedStatedMet;
		
		/// <summary>
		/// Gets or sets a value indicating how input text is checked when Input Validation is enabled.
		/// </summary>
		/// <returns>
		/// An enumeration value that indicates how input text is checked when Input Validation is enabled.
		/// </returns>
		public InputValidationKind InputValidationKind
		{
			get => (InputValidationKind)GetValue(InputValidationKindProperty);
			set => SetValue(InputValidationKindProperty, value);
		}

		/// <summary>
		/// Gets or sets a value indicating when to flag errors with Input Validation, if Input Validation is enabled.
		/// </summary>
		/// <returns>
		/// An enumeration value that indicates when to flag errors with Input Validation, if Input Validation is
		/// enabled.
		/// </returns>
		public InputValidationMode InputValidationMode
		{
			get => (InputValidationMode)GetValue(InputValidationModeProperty);
			set => SetValue(InputValidationModeProperty, value);
		}

		/// <summary>
		/// Identifies the <see cref="InputValidationKind"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="InputValidationKind"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty InputValidationKindProperty = DependencyProperty.Register(
			nameof(InputValidationKind), typeof(InputValidationKind), typeof(TextBox),
			new PropertyMetadata(InputValidationKind.Auto));

		/// <summary>
		/// Identifies the <see cref="InputValidationMode"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="InputValidationMode"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty InputValidationModeProperty = DependencyProperty.Register(
			nameof(InputValidationMode), typeof(InputValidationMode), typeof(TextBox),
			new PropertyMetadata(InputValidationMode.Default));

		/// <summary>
		/// Gets a value indicating whether the control is in compact mode, depending on the ActualWidth and
		/// CompactLength properties.
		/// </summary>
		/// <returns>
		/// True if the control is in compact mode; otherwise, false.
		/// </returns>
		public bool IsCompact
		{
			get => (bool)GetValue(IsCompactProperty);
			internal set => SetValue(IsCompactPropertyKey, value);
		}
		
		/// <summary>
		/// Gets or sets a value indicating at which width the control enters compact mode.
		/// </summary>
		/// <returns>
		/// The width at which the control enters compact mode, in device independent pixels (epx).
		/// </returns>
		public int CompactLength
		{
			get => (int)GetValue(CompactLengthProperty);
			set => SetValue(CompactLengthProperty, value);
		}

		/// <summary>
		/// IsCompact is read-only to outside code. Only this assembly can set it, through the key.
		/// </summary>
		private static readonly DependencyPropertyKey IsCompactPropertyKey =
			DependencyProperty.RegisterReadOnly(nameof(IsCompact), typeof(bool), typeof(TextBox),
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the <see cref="IsCompact"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="IsCompact"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty IsCompactProperty = IsCompactPropertyKey.DependencyProperty;

		/// <summary>
		/// Identifies the <see cref="CompactLength"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="CompactLength"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty CompactLengthProperty =
			DependencyProperty.Register(nameof(CompactLength), typeof(int), typeof(TextBox),
			new PropertyMetadata(40));

		/// <summary>
		/// Called when the rendered size of the control changes.
		/// </summary>
		/// <param name="sizeInfo">
		/// The SizeChangedInfo instance which contains the state presented before changes occurred.
		/// </param>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			// Base is called first so ActualWidth already holds the new size before the comparison
			// below.
			base.OnRenderSizeChanged(sizeInfo);

			// Determine whether we should render in compact mode.
			IsCompact = ActualWidth < CompactLength;
		}

		/// <summary>
		/// Gets or sets whether the control selects all text when it receives focus.
		/// </summary>
		/// <returns>
		/// True if all text is selected when the control receives focus or the user taps 
		/// the control to focus it; otherwise, false.
		/// </returns>
		public bool SelectAllOnFocus
		{
			get => (bool)GetValue(SelectAllOnFocusProperty);
			set => SetValue(SelectAllOnFocusProperty, value);
		}

		/// <summary>
		/// Gets or sets whether the control should focus itself when it is loaded into the visual tree.
		/// </summary>
		/// <returns>
		/// True to focus the control when it is loaded into the visual tree; otherwise, false.
		/// </returns>
		public bool FocusOnLoaded
		{
			get => (bool)GetValue(FocusOnLoadedProperty);
			set => SetValue(FocusOnLoadedProperty, value);
		}

		/// <summary>
		/// Identifies the SelectAllOnFocus dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the SelectAllOnFocus dependency property.
		/// </returns>
		public static readonly DependencyProperty SelectAllOnFocusProperty =
			DependencyProperty.Register(nameof(SelectAllOnFocus), typeof(bool), typeof(TextBox),
				new PropertyMetadata(true));

		/// <summary>
		/// Identifies the FocusOnLoadedProperty dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the FocusOnLoadedProperty dependency property.
		/// </returns>
		public static readonly DependencyProperty FocusOnLoadedProperty =
			DependencyProperty.Register(nameof(FocusOnLoaded), typeof(bool), typeof(TextBox),
				new PropertyMetadata(false));
		
		/// <summary>
		/// Called before the PreviewMouseDown event occurs.
		/// </summary>
		/// <param name="e">
		/// The data for the event.
		/// </param>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			// The first click on an unfocused single-line box is swallowed and turned into a plain
			// Focus() call, so the base class never places the caret and the select-all from
			// OnGotFocus survives the mouse-up. The check is limited to the text view itself,
			// matched by its runtime type name, and skips anything inside a Button, so the delete
			// and query buttons still get their clicks. Wrapped text is left to normal caret
			// handling.
			if (SelectAllOnFocus && !IsKeyboardFocusWithin && TextWrapping == TextWrapping.NoWrap &&
				(e.OriginalSource as Visual).GetAncestorByType<Button>() == null &&
				e.OriginalSource.GetType().Name == "TextBoxView")
			{
				// Marking the event handled before calling base stops the base class from moving
				// the caret or collapsing the selection on this press.
				e.Handled = true;
				Focus();
			}

			base.OnPreviewMouseDown(e);
		}
		
		/// <summary>
		/// Called when the control template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// A template can be applied more than once, so the old button's handler is detached
			// first. Otherwise the old button would still hold a reference to this control, and a
			// second subscription would run Clear twice.
			if (_deleteButton != null)
				_deleteButton.Click -= DeleteButton_OnClick;
			if (QueryButton != null)
				QueryButton.Click -= QueryButton_OnClick;

			// Either part may be missing from a custom template. The as-casts then leave the field
			// null, and the null checks around them keep that case quiet.
			_deleteButton = GetTemplateChild("DeleteButton") as Button;
			QueryButton = GetTemplateChild("QueryButton") as Button;

			if (_deleteButton != null)
				_deleteButton.Click += DeleteButton_OnClick;
			if (QueryButton != null)
				QueryButton.Click += QueryButton_OnClick;

			// The template is usually applied before Loaded fires, so the focus request is posted
			// at Loaded priority instead of run at once. The flag skips it when the Loaded handler
			// has already focused the control.
			if (FocusOnLoaded && !_wasFocusOnLoadedStatedMet)
				// If we don't want to focus instantly, wait until After the screen has rendered.
				Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Func<bool>(() => Focus()));
		}

		/// <summary>
		/// Clicking the delete button empties the text. OnTextChanged then sets HasText back to
		/// false.
		/// </summary>
		private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
		{
			Clear();
		}

		private void QueryButton_OnClick(object sender, RoutedEventArgs e)
		{
			QuerySubmitted?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Called before the GotFocus event occurs.
		/// </summary>
		/// <param name="e">
		/// The data for the event.
		/// </param>
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);

			// Don't override default focus handling, if the user wants to.
			if (!e.Handled && SelectAllOnFocus && TextWrapping == TextWrapping.NoWrap)
			{
				SelectAll();
			}
		}

		/// <summary>
		/// Gets or sets the color of the selection highlight color.
		/// </summary>
		/// <returns>
		/// If desired, can be set to a color of the user's style.
		/// </returns>
		public Color SelectionHighlightColor
		{
			get => (Color)GetValue(SelectionHighlightColorProperty);
			set => SetValue(SelectionHighlightColorProperty, value);
		}

		/// <summary>
		/// Identifies the SelectionHighlightColor dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the SelectionHighlightColor dependency property.
		/// </returns>
		public static readonly DependencyProperty SelectionHighlightColorProperty =
			DependencyProperty.Register(nameof(SelectionHighlightColor), typeof(Color), typeof(TextBox),
				new PropertyMetadata(default(Color)));

		/// <summary>
		/// Gets a value indicating whether the control has any text.
		/// </summary>
		/// <returns>
		/// True if the control contains text; otherwise, false.
		/// </returns>
		public bool HasText
		{
			get => (bool)GetValue(HasTextProperty);
			internal set => SetValue(HasTextPropertyKey, value);
		}

		/// <summary>
		/// HasText is exposed read-only so templates can bind to it. Only OnTextChanged keeps it in
		/// step with Text.
		/// </summary>
		private static readonly DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterReadOnly(
			nameof(HasText),
			typeof(bool),
			typeof(TextBox), 
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the HasText dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the HasText dependency property.
		/// </returns>
		public static readonly DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;
		
		/// <summary>
		/// Called when the Text property value changes.
		/// </summary>
		/// <param name="e">
		/// The data for the event.
		/// </param>
		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);

			// Both null and an empty string count as no text. The value is recomputed on every
			// change, so a box that starts out empty reads false until text arrives.
			HasText = !string.IsNullOrEmpty(Text);
		}

		/// <summary>
		/// Pastes any text from the Clipboard into the control.
		/// </summary>
		public void PasteFromClipboard()
		{
			Paste();
		}

		/// <summary>
		/// Copies any selected contents to the Clipboard.
		/// </summary>
		public void CopySelectionToClipboard()
		{
			Copy();
		}

		/// <summary>
		/// Copies any selected contents to the Clipboard and removes it from the control.
		/// </summary>
		public void CutSelectionToClipboard()
		{
			Cut();
		}

		/// <summary>
		/// Gets or sets the corner radius of the control.
		/// </summary>
		/// <returns>
		/// The corner radius of the control.
		/// </returns>
		public CornerRadius CornerRadius
		{
			get => (CornerRadius)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}

		/// <summary>
		/// Identifies the CornerRadius dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the CornerRadius dependency property.
		/// </returns>
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius),
			typeof(CornerRadius), typeof(TextBox), new PropertyMetadata(default(CornerRadius)));

		/// <summary>
		/// Gets or sets the template used to display the content of the control's header.
		/// </summary>
		/// <returns>
		/// The template which is used to display the content of the control's header.
		/// </returns>
		public DataTemplate HeaderTemplate
		{
			get => (DataTemplate)GetValue(HeaderTemplateProperty);
			set => SetValue(HeaderTemplateProperty, value);
		}

		/// <summary>
		/// Gets or sets the content for the control's header.
		/// </summary>
		/// <returns>
		/// The content of the control's header. The default is null.
		/// </returns>
		public object Header
		{
			get => GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}

		/// <summary>
		/// Gets or sets the text that is displayed in the control until the value is changed by a user action or
		/// some other operation.
		/// </summary>
		/// <returns>
		/// The text that is displayed in the control until the value is changed by a user action or some other
		/// operation. The default is null.
		/// </returns>
		public string PlaceholderText
		{
			get => (string)GetValue(PlaceholderTextProperty);
			set => SetValue(PlaceholderTextProperty, value);
		}

		/// <summary>
		/// Gets or sets the brush used to draw the placeholder text.
		/// </summary>
		/// <returns>
		/// The brush used to draw the placeholder text.
		/// </returns>
		public Brush PlaceholderForeground
		{
			get => (Brush)GetValue(PlaceholderForegroundProperty);
			set => SetValue(PlaceholderForegroundProperty, value);
		}

		/// <summary>
		/// Gets or sets the icon that is displayed in the control.
		/// </summary>
		/// <returns>
		/// An icon that identifies the control to the user.
		/// </returns>
		public IconElement Icon
		{
			get => (IconElement)GetValue(IconProperty);
			set => SetValue(IconProperty, value);
		}

		/// <summary>
		/// Gets or sets the content of the control that is presented below it.
		/// </summary>
		/// <returns>The content of the control that is presented below the control.</returns>
		public object Description
		{
			get => GetValue(DescriptionProperty);
			set => SetValue(DescriptionProperty, value);
		}

		/// <summary>
		/// Gets or sets the edge where the background of the control should end. This is applied by clipping a
		/// given area around the control.
		/// </summary>
		/// <returns>
		/// An enumeration value that indicates the edge where the background of the control should end.
		/// This is applied by clipping a given area around the control.
		/// </returns>
		public BackgroundSizing BackgroundSizing
		{
			get => (BackgroundSizing)GetValue(BackgroundSizingProperty);
			set => SetValue(BackgroundSizingProperty, value);
		}

		/// <summary>
		/// Gets or sets a value that enables the system focus visuals for keyboard interactions.
		/// </summary>
		/// <returns>
		/// A value that indicates whether the system focus visuals for keyboard interactions is enabled or not.
		/// </returns>
		public bool UseSystemFocusVisuals
		{
			get => (bool)GetValue(UseSystemFocusVisualsProperty);
			set => SetValue(UseSystemFocusVisualsProperty, value);
		}

		/// <summary>
		/// Gets or sets the desired location for the candidate window relative to the text box.
		/// </summary>
		/// <returns>
		/// An enumeration value that indicates the desired location for the candidate window relative to
		/// the text box.
		/// </returns>
		public CandidateWindowAlignment DesiredCandidateWindowAlignment
		{
			get => (CandidateWindowAlignment)GetValue(DesiredCandidateWindowAlignmentProperty);
			set => SetValue(DesiredCandidateWindowAlignmentProperty, value);
		}

		/// <summary>
		/// Identifies the <see cref="HeaderTemplate"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="HeaderTemplate"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
			nameof(HeaderTemplate), typeof(DataTemplate), typeof(TextBox),
			new PropertyMetadata(default));

		/// <summary>
		/// Identifies the <see cref="Header"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="Header"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
			nameof(Header), typeof(object), typeof(TextBox), new PropertyMetadata(default));
		
		/// <summary>
		/// Identifies the <see cref="PlaceholderText"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="PlaceholderText"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty PlaceholderTextProperty =
			DependencyProperty.Register(nameof(PlaceholderText), typeof(string), typeof(TextBox),
				new PropertyMetadata(default));

		/// <summary>
		/// Identifies the PlaceholderForeground dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the PlaceholderForeground dependency property.
		/// </returns>
		public static readonly DependencyProperty PlaceholderForegroundProperty =
			DependencyProperty.Register(nameof(PlaceholderForeground), typeof(Brush), typeof(TextBox),
				new PropertyMetadata(default));

		/// <summary>
		/// Identifies the Icon dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the Icon dependency property.
		/// </returns>
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon),
			typeof(IconElement), typeof(TextBox), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the Description dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the Description dependency property.
		/// </returns>
		public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
			nameof(Description), typeof(object), typeof(TextBox),
			new PropertyMetadata(default));

		/// <summary>
		/// Identifies the <see cref="BackgroundSizing"/> dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the <see cref="BackgroundSizing"/> dependency property.
		/// </returns>
		public static readonly DependencyProperty BackgroundSizingProperty =
			DependencyProperty.Register(nameof(BackgroundSizing), typeof(BackgroundSizing), typeof(TextBox),
				new PropertyMetadata(BackgroundSizing.InnerBorderEdge));

		/// <summary>
		/// Identifies the UseSystemFocusVisuals dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the UseSystemFocusVisuals dependency property.
		/// </returns>
		public static readonly DependencyProperty UseSystemFocusVisualsProperty =
			DependencyProperty.Register(nameof(UseSystemFocusVisuals), typeof(bool), typeof(TextBox),
				new PropertyMetadata(false));

		/// <summary>
		/// Identifies the DesiredCandidateWindowAlignment dependency property.
		/// </summary>
		/// <returns>
		/// The identifier for the DesiredCandidateWindowAlignment dependency property.
		/// </returns>
		public static readonly DependencyProperty DesiredCandidateWindowAlignmentProperty =
			DependencyProperty.Register(nameof(DesiredCandidateWindowAlignment), typeof(CandidateWindowAlignment),
				typeof(TextBox), new PropertyMetadata(CandidateWindowAlignment.Default));
		
		/// <summary>
		/// Represents the method that will handle the <see cref="TextBox.QuerySubmitted" /> event.
		/// </summary>
		public event EventHandler QuerySubmitted;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextBox"/> class.
		/// </summary>
		public TextBox()
		{
			// The handler detaches itself on its first run. Focus-on-load therefore happens once
			// per instance, even if the control is unloaded and loaded again.
			Loaded += GetAndProcessFocus;
		}

		private void GetAndProcessFocus(object sender, RoutedEventArgs e)
		{
			Loaded -= GetAndProcessFocus;
			if (FocusOnLoaded)
			{
				// We might not even have keyboard focus here.
				Focus();
				_wasFocusOnLoadedStatedMet = true;
			}
		}

		static TextBox()
		{
			// Without this override WPF would look up the base TextBox style. With it, the
			// implicit style keyed by this type from the theme dictionaries is used.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBox), new FrameworkPropertyMetadata(typeof(TextBox)));
			// Changes the default from Stretch to Top so the box keeps its natural height inside
			// taller layout slots.
			VerticalAlignmentProperty.OverrideMetadata(typeof(TextBox), new FrameworkPropertyMetadata(VerticalAlignment.Top));
		}
		
	}
}

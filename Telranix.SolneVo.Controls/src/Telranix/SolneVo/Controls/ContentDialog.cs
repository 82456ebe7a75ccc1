/*
 * Provides a borderless, transparent modal window that hosts any content with up to four labelled
 * action buttons plus back and alternate-close buttons, and reports which button dismissed it as a
 * ContentDialogResult. Its look comes from the control template: OnApplyTemplate finds the named
 * button parts and wires their clicks, and the UpdateVisualState methods map the text, header,
 * title and default-button properties onto visual states. Visual-state updates are suspended from
 * construction until the template is applied, so changes made earlier take effect only when
 * OnApplyTemplate replays the current state. Each click handler raises a cancellable event,
 * records Result and closes the window, and ShowDialog returns that Result once the modal loop
 * ends. The static Show overloads build a dialog from a string and a MessageBoxButton choice, and
 * while open the dialog can lay an overlay adorner over its owner's content.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using Telranix.SolneVo.Controls.Properties;
namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Derives from Window, so each dialog is its own top-level window. The template must name its
    /// button parts exactly as OnApplyTemplate looks them up, or those buttons stay unwired.
    /// </summary>
    public class ContentDialog : Window
	{
		/// <summary>
		/// Overlay that this instance added to its owner's content in OnContentDialogLoaded. It
		/// stays null when none was added, including when another SmokeAdorner was already there,
		/// so OnClosed removes only this dialog's own overlay.
		/// </summary>
		private SmokeAdorner? _smokeAdorner;
		/// <summary>
		/// Button parts found in the current template. Each is null until OnApplyTemplate runs, or
		/// when the template has no part of that name, and every use checks for null first.
		/// </summary>
		private ButtonBase? _primaryButton;
		private ButtonBase? _secondaryButton;
		private ButtonBase? _tertiaryButton;
		private ButtonBase? _closeButton;
		private ButtonBase? _backButton;
		private ButtonBase? _alternateCloseButton;
		/// <summary>
		/// True from the constructor until the end of OnApplyTemplate. While it is set, the three
		/// UpdateVisualState methods return at once, because there are no template states to go to
		/// yet.
		/// </summary>
		protected bool _isVisualStateChangeSuspended;

		/// <summary>
		/// Default depth of 32, and a drop shadow is on by default. Neither property has a change
		/// callback, so any effect comes from whatever binds to them.
		/// </summary>
		public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth", typeof(double), typeof(ContentDialog), new PropertyMetadata(32.0));
        public static readonly DependencyProperty HasDropShadowProperty = DependencyProperty.Register("HasDropShadow", typeof(bool), typeof(ContentDialog), new PropertyMetadata(true));
		public static readonly DependencyProperty IsBackButtonVisibleProperty = DependencyProperty.Register("IsBackButtonVisible", typeof(bool), typeof(ContentDialog), new PropertyMetadata(false));
		public static readonly DependencyProperty IsBackButtonEnabledProperty = DependencyProperty.Register("IsBackButtonEnabled", typeof(bool), typeof(ContentDialog), new PropertyMetadata(true));
		/// <summary>
		/// StringTable.Back here and StringTable.Close below are read once, when the type is
		/// initialized. The default text is then fixed, so a dialog that needs other text must set
		/// it itself.
		/// </summary>
		public static readonly DependencyProperty BackButtonTextProperty = DependencyProperty.Register("BackButtonText", typeof(string), typeof(ContentDialog), new PropertyMetadata(StringTable.Back));
		public static readonly DependencyProperty BackButtonIconProperty = DependencyProperty.Register("BackButtonIcon", typeof(IconElement), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty BackButtonStyleProperty = DependencyProperty.Register("BackButtonStyle", typeof(Style), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty IsAlternateCloseButtonVisibleProperty = DependencyProperty.Register("IsAlternateCloseButtonVisible", typeof(bool), typeof(ContentDialog), new PropertyMetadata(false));
		public static readonly DependencyProperty AlternateCloseButtonStyleProperty = DependencyProperty.Register("AlternateCloseButtonStyle", typeof(Style), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty AlternateCloseButtonIconProperty = DependencyProperty.Register("AlternateCloseButtonIcon", typeof(IconElement), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty AlternateCloseButtonTextProperty = DependencyProperty.Register("AlternateCloseButtonText", typeof(string), typeof(ContentDialog), new PropertyMetadata(StringTable.Close));
        public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register("TitleTemplate", typeof(DataTemplate), typeof(ContentDialog), new PropertyMetadata(null));
        /// <summary>
        /// Registered read-only: anyone can read ResultProperty, but only code holding this key can
        /// write it, which here is the protected Result setter. The default None is what ShowDialog
        /// returns when no button handler stored another value.
        /// </summary>
        private static readonly DependencyPropertyKey ResultPropertyKey = DependencyProperty.RegisterReadOnly("Result", typeof(ContentDialogResult), typeof(ContentDialog), new PropertyMetadata(ContentDialogResult.None));

        public static readonly DependencyProperty ResultProperty = ResultPropertyKey.DependencyProperty;

		/// <summary>
		/// Header and the four button-text properties carry change callbacks that re-evaluate
		/// visual states. The other button properties are plain values for the template to use.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ContentDialog), new PropertyMetadata(null, OnHeaderChanged));
		public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty PrimaryButtonTextProperty = DependencyProperty.Register("PrimaryButtonText", typeof(string), typeof(ContentDialog), new PropertyMetadata(null, OnPrimaryButtonTextChanged));
		public static readonly DependencyProperty PrimaryButtonCommandParameterProperty = DependencyProperty.Register("PrimaryButtonCommandParameter", typeof(object), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty PrimaryButtonCommandProperty = DependencyProperty.Register("PrimaryButtonCommand", typeof(ICommand), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty IsPrimaryButtonEnabledProperty = DependencyProperty.Register("IsPrimaryButtonEnabled", typeof(bool), typeof(ContentDialog), new PropertyMetadata(true));
		public static readonly DependencyProperty PrimaryButtonStyleProperty = DependencyProperty.Register("PrimaryButtonStyle", typeof(Style), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty SecondaryButtonTextProperty = DependencyProperty.Register("SecondaryButtonText", typeof(string), typeof(ContentDialog), new PropertyMetadata(null, OnSecondaryButtonTextChanged));
		public static readonly DependencyProperty SecondaryButtonCommandParameterProperty = DependencyProperty.Register("SecondaryButtonCommandParameter", typeof(object), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty SecondaryButtonCommandProperty = DependencyProperty.Register("SecondaryButtonCommand", typeof(ICommand), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty IsSecondaryButtonEnabledProperty = DependencyProperty.Register("IsSecondaryButtonEnabled", typeof(bool), typeof(ContentDialog), new PropertyMetadata(true));
		public static readonly DependencyProperty SecondaryButtonStyleProperty = DependencyProperty.Register("SecondaryButtonStyle", typeof(Style), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty TertiaryButtonTextProperty = DependencyProperty.Register("TertiaryButtonText", typeof(string), typeof(ContentDialog), new PropertyMetadata(null, OnTertiaryButtonTextChanged));
		public static readonly DependencyProperty TertiaryButtonCommandParameterProperty = DependencyProperty.Register("TertiaryButtonCommandParameter", typeof(object), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty TertiaryButtonCommandProperty = DependencyProperty.Register("TertiaryButtonCommand", typeof(ICommand), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty IsTertiaryButtonEnabledProperty = DependencyProperty.Register("IsTertiaryButtonEnabled", typeof(bool), typeof(ContentDialog), new PropertyMetadata(true));
		public static readonly DependencyProperty TertiaryButtonStyleProperty = DependencyProperty.Register("TertiaryButtonStyle", typeof(Style), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty CloseButtonTextProperty = DependencyProperty.Register("CloseButtonText", typeof(string), typeof(ContentDialog), new PropertyMetadata(null, OnCloseButtonTextChanged));
		public static readonly DependencyProperty CloseButtonStyleProperty = DependencyProperty.Register("CloseButtonStyle", typeof(Style), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty CloseButtonCommandParameterProperty = DependencyProperty.Register("CloseButtonCommandParameter", typeof(object), typeof(ContentDialog), new PropertyMetadata(null));
		public static readonly DependencyProperty CloseButtonCommandProperty = DependencyProperty.Register("CloseButtonCommand", typeof(ICommand), typeof(ContentDialog), new PropertyMetadata(null));
		/// <summary>
		/// Changing DefaultButton re-selects the default-button visual state, with animation.
		/// </summary>
		public static readonly DependencyProperty DefaultButtonProperty = DependencyProperty.Register("DefaultButton", typeof(ContentDialogButton), typeof(ContentDialog), new PropertyMetadata(ContentDialogButton.None, OnDefaultButtonChanged));
		/// <summary>
		/// Each event is raised by its click handler before the dialog closes, with fresh args; a
		/// handler can set Cancel to keep the dialog open. BackButtonClick never closes the dialog.
		/// </summary>
		public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs>? PrimaryButtonClick;
		public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs>? SecondaryButtonClick;
		public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs>? TertiaryButtonClick;
		public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs>? CloseButtonClick;
		public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs>? BackButtonClick;
		/// <summary>
		/// With the default Auto, the owner's content gets a smoke overlay on load unless the owner
		/// is itself a ContentDialog. Off adds no overlay, and any other value adds it even over
		/// another dialog.
		/// </summary>
		public static readonly DependencyProperty LightDismissOverlayModeProperty = DependencyProperty.Register("LightDismissOverlayMode", typeof(LightDismissOverlayMode), typeof(ContentDialog), new PropertyMetadata(LightDismissOverlayMode.Auto));
		/// <summary>
		/// ValidateCornerRadius is the validation callback: a value it rejects makes SetValue throw
		/// instead of storing it.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ContentDialog), new PropertyMetadata(default(CornerRadius)), ValidateCornerRadius);
		public static readonly DependencyProperty ContentTransitionsProperty = DependencyProperty.Register("ContentTransitions", typeof(TransitionCollection), typeof(ContentDialog), new PropertyMetadata(null));
		/// <summary>
		/// Setting this to true resizes the window to cover the screen (see
		/// OnFullSizeDesiredChanged). It also stops OnMouseLeftButtonDown from starting a drag.
		/// </summary>
		public static readonly DependencyProperty FullSizeDesiredProperty = DependencyProperty.Register("FullSizeDesired", typeof(bool), typeof(ContentDialog), new PropertyMetadata(false, OnFullSizeDesiredChanged));
        public static readonly DependencyProperty PrimaryButtonIconProperty = DependencyProperty.Register("PrimaryButtonIcon", typeof(IconElement), typeof(ContentDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty SecondaryButtonIconProperty = DependencyProperty.Register("SecondaryButtonIcon", typeof(IconElement), typeof(ContentDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty TertiaryButtonIconProperty = DependencyProperty.Register("TertiaryButtonIcon", typeof(IconElement), typeof(ContentDialog), new PropertyMetadata(null));
        public static readonly DependencyProperty CloseButtonIconProperty = DependencyProperty.Register("CloseButtonIcon", typeof(IconElement), typeof(ContentDialog), new PropertyMetadata(null));

        public ContentDialog()
        {
            // Suspend visual-state updates. Properties set in an object initializer, as in
            // ShowCore, raise change callbacks before any template exists; OnApplyTemplate clears
            // this flag and applies the final state in one pass.
            _isVisualStateChangeSuspended = true;
            base.AllowsTransparency = true;
            // WPF's default Language is en-US whatever the system settings. Taking the current UI
            // culture makes formatting inside the dialog follow the user's culture.
            base.Language = XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentUICulture.ToString());
            // Centers the dialog over its Owner, which the next lines default to the application's
            // main window.
            base.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Window? mainWindow = Application.Current?.MainWindow;
            // The main window becomes the owner only when it exists and is not this dialog,
            // because WPF throws if a window owns itself. A dialog created before any main window
            // exists, or used as the main window, gets no owner here.
            if ((object)mainWindow != null && (object)mainWindow != this)
            {
                base.Owner = Application.Current?.MainWindow;
            }

            // The icons are set per instance rather than as metadata defaults, so every dialog
            // gets its own FluentIcon objects instead of sharing one element across windows.
            BackButtonIcon = new FluentIcon(FluentSymbol.Back);
            AlternateCloseButtonIcon = new FluentIcon(FluentSymbol.ChromeClose);

            // The Loaded handler adds the overlay once, and the left-button handler drags the
            // window. PreviewKeyDown tunnels, so the window sees Escape before focused children
            // can handle it.
            base.Loaded += OnContentDialogLoaded;
            base.MouseLeftButtonDown += OnMouseLeftButtonDown;
            base.PreviewKeyDown += OnKeyDown;

        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // After the first render, the text is selected when the element with logical focus in
            // this window is a TextBox whose SelectAllOnFocus is anything but false and that box
            // also has keyboard focus. An initially focused input box then starts with its content
            // selected, ready to be overwritten.
            if (FocusManager.GetFocusedElement(this) is TextBox { SelectAllOnFocus: not false } textBox && textBox.IsFocused)
            {
                textBox.SelectAll();
            }
        }

        public double Depth
        {
            get
            {
                return (double)GetValue(DepthProperty);
            }
            set
            {
                SetValue(DepthProperty, value);
            }
        }

        public bool HasDropShadow
        {
            get
            {
                return (bool)GetValue(HasDropShadowProperty);
            }
            set
            {
                SetValue(HasDropShadowProperty, value);
            }
        }

        /// <summary>
        /// Every Show overload forwards to ShowCore. Overloads without a MessageBoxButton use OK,
        /// those without an owner keep the constructor's main-window default, and those without a
        /// title get the process name.
        /// </summary>
        public static ContentDialogResult Show(string content) => ShowCore(content, null, null, MessageBoxButton.OK);

        public static ContentDialogResult Show(string content, MessageBoxButton button) => ShowCore(content, null, null, button);

        public static ContentDialogResult Show(string content, string title) => ShowCore(content, null, title, MessageBoxButton.OK);

        public static ContentDialogResult Show(string content, string title, MessageBoxButton button) => ShowCore(content, null, title, button);

        public static ContentDialogResult Show(Window owner, string content) => ShowCore(content, owner, null, MessageBoxButton.OK);

        public static ContentDialogResult Show(Window owner, string content, MessageBoxButton button) => ShowCore(content, owner, null, button);

        public static ContentDialogResult Show(Window owner, string content, string title) => ShowCore(content, owner, title, MessageBoxButton.OK);

        public static ContentDialogResult Show(Window owner, string content, string title, MessageBoxButton button) => ShowCore(content, owner, title, button);

        /// <summary>
        /// Builds and shows a message dialog synchronously. The result follows the button layout:
        /// for YesNoCancel, Yes gives Primary, No gives Secondary, and Cancel or Escape gives None.
        /// </summary>
        internal static ContentDialogResult ShowCore(string content, Window? owner = null, string? title = null, MessageBoxButton button = MessageBoxButton.OK)
        {
            // A null or empty title falls back to the main module's file name without its
            // extension; a process run from Report.exe gets the title Report.
            ContentDialog contentDialog = new ContentDialog
            {
                Content = content,
                Title = (string.IsNullOrEmpty(title) ? Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName) : title)
            };
            // Only the texts are set here; UpdateVisualStateButtons later shows just the buttons
            // whose text is not blank. OK and any value not listed get a single primary button.
            switch (button)
            {
                case MessageBoxButton.OK:
                default:
                    contentDialog.PrimaryButtonText = StringTable.OK;
                    break;
                case MessageBoxButton.OKCancel:
                    contentDialog.PrimaryButtonText = StringTable.OK;
                    contentDialog.SecondaryButtonText = StringTable.Cancel;
                    break;
                case MessageBoxButton.YesNoCancel:
                    contentDialog.PrimaryButtonText = StringTable.Yes;
                    contentDialog.SecondaryButtonText = StringTable.No;
                    contentDialog.CloseButtonText = StringTable.Cancel;
                    break;
                // YesNo has no close button, but Escape still runs the close path, so the result
                // can also be None.
                case MessageBoxButton.YesNo:
                    contentDialog.PrimaryButtonText = StringTable.Yes;
                    contentDialog.SecondaryButtonText = StringTable.No;
                    break;
            }
            // A passed owner replaces the main-window owner chosen in the constructor.
            if ((object)owner != null)
            {
                contentDialog.Owner = owner;
            }
            // Calls this class's ShowDialog, which blocks until the window closes and returns
            // Result instead of Window's bool?.
            return contentDialog.ShowDialog();
        }

        private void OnKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape takes the same path as the close buttons. CloseButtonClick handlers see
                // it and can cancel it, and an Escape that is not cancelled gives Result None.
                OnCloseButtonClick(this, null!);
            }
        }

        private void OnMouseLeftButtonDown(object? sender, RoutedEventArgs e)
        {
            if (!FullSizeDesired)
            {
                // A left-button press that reaches the window drags the whole borderless window.
                // In full-size mode the window already covers the screen, so no drag starts.
                DragMove();
            }
        }

        /// <summary>
        /// Win32 GetActiveWindow from user32. It returns the handle of the active window attached
        /// to the calling thread's message queue, or zero when there is none.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetActiveWindow", CharSet = CharSet.Auto, ExactSpelling = true)]
        [System.Security.SecurityCritical]
        [System.Security.SuppressUnmanagedCodeSecurity]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Runs whenever a template is applied, which can happen again after a style or template
        /// change.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Detach from the previous parts first. A re-applied template then neither leaves old
            // buttons wired to this dialog nor subscribes a handler twice.
            if ((object)_primaryButton != null)
            {
                _primaryButton.Click -= OnPrimaryButtonClick;
            }
            if ((object)_secondaryButton != null)
            {
                _secondaryButton.Click -= OnSecondaryButtonClick;
            }
            if ((object)_tertiaryButton != null)
            {
                _tertiaryButton.Click -= OnTertiaryButtonClick;
            }
            if ((object)_closeButton != null)
            {
                _closeButton.Click -= OnCloseButtonClick;
            }
            if ((object)_backButton != null)
            {
                _backButton.Click -= OnBackButtonClick;
            }
            if ((object)_alternateCloseButton != null)
            {
                _alternateCloseButton.Click -= OnCloseButtonClick;
            }
            // The as cast leaves a field null when the part is missing or is not a ButtonBase, and
            // such a button is simply not wired.
            _primaryButton = GetTemplateChild("PrimaryButton") as ButtonBase;
            _secondaryButton = GetTemplateChild("SecondaryButton") as ButtonBase;
            _tertiaryButton = GetTemplateChild("TertiaryButton") as ButtonBase;
            _closeButton = GetTemplateChild("CloseButton") as ButtonBase;
            _backButton = GetTemplateChild("BackButton") as ButtonBase;
            _alternateCloseButton = GetTemplateChild("AlternateCloseButton") as ButtonBase;
            if ((object)_primaryButton != null)
            {
                _primaryButton.Click += OnPrimaryButtonClick;
            }
            if ((object)_secondaryButton != null)
            {
                _secondaryButton.Click += OnSecondaryButtonClick;
            }
            if ((object)_tertiaryButton != null)
            {
                _tertiaryButton.Click += OnTertiaryButtonClick;
            }
            if ((object)_closeButton != null)
            {
                _closeButton.Click += OnCloseButtonClick;
            }
            if ((object)_backButton != null)
            {
                _backButton.Click += OnBackButtonClick;
            }
            if ((object)_alternateCloseButton != null)
            {
                // The alternate close button shares the close handler, so it raises
                // CloseButtonClick and gives Result None, just like the close button.
                _alternateCloseButton.Click += OnCloseButtonClick;
            }
            // Lift the suspension set in the constructor, then replay the current state of each
            // property group once, since changes made before this point were ignored. The button
            // layout snaps into place without animation.
            _isVisualStateChangeSuspended = false;
            UpdateVisualStateButtons(animate: false);
            UpdateVisualStateDefaultButton(animate: true);
            UpdateVisualStateTitleAndHeaderVisiblity();
        }

        private void OnContentDialogLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed at once, so the overlay logic runs only on the first Loaded.
            base.Loaded -= OnContentDialogLoaded;
            if (LightDismissOverlayMode != LightDismissOverlayMode.Off)
            {
                bool inclDialog = true;
                Window? owner = base.Owner;
                // In Auto mode a dialog owned by another dialog adds no overlay, so overlays never
                // stack over dialogs.
                if (LightDismissOverlayMode == LightDismissOverlayMode.Auto && owner is ContentDialog)
                {
                    inclDialog = false;
                }
                // Window derives from ContentControl, so the cast succeeds for any owner. A null
                // owner, or content that is not a UIElement, skips the overlay.
                if (inclDialog && ((System.Windows.Controls.ContentControl)owner)?.Content is UIElement { } element)
                {
                    AdornerLayer? adornerLayer = AdornerLayer.GetAdornerLayer(element);
                    if ((object)adornerLayer != null)
                    {
                        Adorner[]? adorners = adornerLayer.GetAdorners(element);
                        // If the element already has a SmokeAdorner, for example from another
                        // dialog with the same owner, none is added and _smokeAdorner stays null.
                        // Closing this dialog then leaves the other dialog's overlay in place.
                        if (adorners == null || !adorners.Any((Adorner adorner) => adorner is SmokeAdorner))
                        {
                            adornerLayer?.Add(_smokeAdorner = new SmokeAdorner(element));
                        }
                    }
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Removes only the overlay this instance added, before the base class raises Closed.
            if ((object)_smokeAdorner != null)
            {
                if (((System.Windows.Controls.ContentControl)base.Owner).Content is UIElement uIElement)
                {
                    AdornerLayer.GetAdornerLayer(uIElement)?.Remove(_smokeAdorner);
                    _smokeAdorner = null;
                }
            }
            base.OnClosed(e);
        }

        /// <summary>
        /// Maps the set of non-blank button texts to one visual state, and whitespace-only text
        /// counts as absent. Any tertiary text selects AllFourVisible whatever the others are.
        /// Otherwise primary, secondary and close are combined: Primary "OK", no Secondary and
        /// Close "Cancel" give PrimaryAndCloseVisible.
        /// </summary>
        private void UpdateVisualStateButtons(bool animate = true)
        {
            if (_isVisualStateChangeSuspended)
            {
                return;
            }
            bool hasPrimary = !string.IsNullOrWhiteSpace(PrimaryButtonText);
            bool hasSecondary = !string.IsNullOrWhiteSpace(SecondaryButtonText);
            bool hasTertiary = !string.IsNullOrWhiteSpace(TertiaryButtonText);
            bool hasClose = !string.IsNullOrWhiteSpace(CloseButtonText);

            if (hasTertiary)
            {
                VisualStateManager.GoToState(this, "AllFourVisible", animate);
            }
            else if (hasPrimary)
            {
                if (hasSecondary)
                {
                    if (hasClose)
                    {
                        VisualStateManager.GoToState(this, "AllVisible", animate);
                    }
                    else
                    {
                        VisualStateManager.GoToState(this, "PrimaryAndSecondaryVisible", animate);
                    }
                }
                else if (hasClose)
                {
                    VisualStateManager.GoToState(this, "PrimaryAndCloseVisible", animate);
                }
                else
                {
                    VisualStateManager.GoToState(this, "PrimaryVisible", animate);
                }
            }
            else if (hasSecondary)
            {
                if (hasClose)
                {
                    VisualStateManager.GoToState(this, "SecondaryAndCloseVisible", animate);
                }
                else
                {
                    VisualStateManager.GoToState(this, "SecondaryVisible", animate);
                }
            }
            else if (hasClose)
            {
                VisualStateManager.GoToState(this, "CloseVisible", animate);
            }
            else
            {
                VisualStateManager.GoToState(this, "NoneVisible", animate);
            }
        }

        /// <summary>
        /// A Header change re-evaluates the title and header state, with animation.
        /// </summary>
        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ContentDialog)d).UpdateVisualStateTitleAndHeaderVisiblity(animate: true);

        /// <summary>
        /// Reads WPF Window's non-public _showingAsDialog field through reflection to tell a modal
        /// ShowDialog from a plain Show. The click handlers need this because setting DialogResult
        /// on a window that was not shown modally throws InvalidOperationException.
        /// </summary>
        private bool IsShowingAsDialog() => (bool)typeof(Window).GetField("_showingAsDialog", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(this);

        /// <summary>
        /// Defaults to false and has no change callback; the back button's visibility is left to
        /// what binds to it.
        /// </summary>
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

        public bool IsBackButtonEnabled
        {
            get
            {
                return (bool)GetValue(IsBackButtonEnabledProperty);
            }
            set
            {
                SetValue(IsBackButtonEnabledProperty, value);
            }
        }

        public string BackButtonText
        {
            get
            {
                return (string)GetValue(BackButtonTextProperty);
            }
            set
            {
                SetValue(BackButtonTextProperty, value);
            }
        }

        public IconElement BackButtonIcon
        {
            get
            {
                return (IconElement)GetValue(BackButtonIconProperty);
            }
            set
            {
                SetValue(BackButtonIconProperty, value);
            }
        }

        public Style BackButtonStyle
        {
            get
            {
                return (Style)GetValue(BackButtonStyleProperty);
            }
            set
            {
                SetValue(BackButtonStyleProperty, value);
            }
        }

        public bool IsAlternateCloseButtonVisible
        {
            get
            {
                return (bool)GetValue(IsAlternateCloseButtonVisibleProperty);
            }
            set
            {
                SetValue(IsAlternateCloseButtonVisibleProperty, value);
            }
        }

        public Style AlternateCloseButtonStyle
        {
            get
            {
                return (Style)GetValue(AlternateCloseButtonStyleProperty);
            }
            set
            {
                SetValue(AlternateCloseButtonStyleProperty, value);
            }
        }

        public IconElement AlternateCloseButtonIcon
        {
            get
            {
                return (IconElement)GetValue(AlternateCloseButtonIconProperty);
            }
            set
            {
                SetValue(AlternateCloseButtonIconProperty, value);
            }
        }

        public string AlternateCloseButtonText
        {
            get
            {
                return (string)GetValue(AlternateCloseButtonTextProperty);
            }
            set
            {
                SetValue(AlternateCloseButtonTextProperty, value);
            }
        }

        /// <summary>
        /// Raises BackButtonClick with fresh args but neither sets Result nor closes the dialog;
        /// its handlers decide what going back means.
        /// </summary>
        protected virtual void OnBackButtonClick(object sender, RoutedEventArgs e)
        {
            ContentDialogButtonClickEventArgs contentDialogButtonClickEventArgs = new ContentDialogButtonClickEventArgs();
            this.BackButtonClick?.Invoke(this, contentDialogButtonClickEventArgs);
            _ = contentDialogButtonClickEventArgs.Cancel;
        }

        /// <summary>
        /// Shared by the close button, the alternate close button and Escape. Unless a handler sets
        /// Cancel, Result becomes None; a modal dialog is then closed by setting DialogResult to
        /// false, which ends ShowDialog, and a non-modal one is closed directly.
        /// </summary>
        protected virtual void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            ContentDialogButtonClickEventArgs contentDialogButtonClickEventArgs = new ContentDialogButtonClickEventArgs();
            this.CloseButtonClick?.Invoke(this, contentDialogButtonClickEventArgs);
            if (contentDialogButtonClickEventArgs.Cancel)
            {
                return;
            }
            // Result is written before closing, so ShowDialog reads the new value when the modal
            // loop returns.
            Result = ContentDialogResult.None;
            if (IsShowingAsDialog())
            {
                DialogResult = false;
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Same pattern as the primary handler, with Result Tertiary. DialogResult is true for all
        /// three action buttons, so only Result tells them apart.
        /// </summary>
        protected virtual void OnTertiaryButtonClick(object sender, RoutedEventArgs e)
        {
            ContentDialogButtonClickEventArgs contentDialogButtonClickEventArgs = new ContentDialogButtonClickEventArgs();
            this.TertiaryButtonClick?.Invoke(this, contentDialogButtonClickEventArgs);
            if (contentDialogButtonClickEventArgs.Cancel)
            {
                return;
            }
            Result = ContentDialogResult.Tertiary;
            if (IsShowingAsDialog())
            {
                DialogResult = true;
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// If SecondaryButtonClick is cancelled, the dialog stays open and Result keeps its
        /// previous value.
        /// </summary>
        protected virtual void OnSecondaryButtonClick(object sender, RoutedEventArgs e)
        {
            ContentDialogButtonClickEventArgs contentDialogButtonClickEventArgs = new ContentDialogButtonClickEventArgs();
            this.SecondaryButtonClick?.Invoke(this, contentDialogButtonClickEventArgs);
            if (contentDialogButtonClickEventArgs.Cancel)
            {
                return;
            }
            Result = ContentDialogResult.Secondary;
            if (IsShowingAsDialog())
            {
                DialogResult = true;
            }
            else
            {
                Close();
            }
        }

        protected virtual void OnPrimaryButtonClick(object sender, RoutedEventArgs e)
        {
            // Fresh args on each click, so a Cancel set during an earlier click does not carry
            // over.
            ContentDialogButtonClickEventArgs contentDialogButtonClickEventArgs = new ContentDialogButtonClickEventArgs();
            this.PrimaryButtonClick?.Invoke(this, contentDialogButtonClickEventArgs);
            if (contentDialogButtonClickEventArgs.Cancel)
            {
                return;
            }
            Result = ContentDialogResult.Primary;
            if (IsShowingAsDialog())
            {
                DialogResult = true;
            }
            else
            {
                Close();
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

        public ContentDialogResult Result
        {
            get
            {
                return (ContentDialogResult)GetValue(ResultProperty);
            }
            // Writes through ResultPropertyKey, because SetValue on the public ResultProperty of a
            // read-only property throws.
            protected set
            {
                SetValue(ResultPropertyKey, value);
            }
        }

        /// <summary>
        /// Any non-null object counts as a header for the title and header states, and that
        /// includes an empty string.
        /// </summary>
        public object Header
        {
            get
            {
                return GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        public DataTemplate HeaderTemplate
        {
            get
            {
                return (DataTemplate)GetValue(HeaderTemplateProperty);
            }
            set
            {
                SetValue(HeaderTemplateProperty, value);
            }
        }

        static ContentDialog()
        {
            // The default style key makes the theme style for ContentDialog apply, and Title
            // changes drive the header states. Every ContentDialog also defaults to a transparent,
            // borderless window hidden from the taskbar; WPF requires WindowStyle None whenever
            // AllowsTransparency is true, so these two overrides belong together.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentDialog), new FrameworkPropertyMetadata(typeof(ContentDialog)));
            TitleProperty.OverrideMetadata(typeof(ContentDialog), new FrameworkPropertyMetadata(OnTitlePropertyChanged));
            AllowsTransparencyProperty.OverrideMetadata(typeof(ContentDialog), new FrameworkPropertyMetadata(true));
            ShowInTaskbarProperty.OverrideMetadata(typeof(ContentDialog), new FrameworkPropertyMetadata(false));
            WindowStyleProperty.OverrideMetadata(typeof(ContentDialog), new FrameworkPropertyMetadata(WindowStyle.None));
        }

        /// <summary>
        /// Title changes use the default animate value of true.
        /// </summary>
        private static void OnTitlePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((ContentDialog)dependencyObject).UpdateVisualStateTitleAndHeaderVisiblity();
        }

        public string PrimaryButtonText
        {
            get
            {
                return (string)GetValue(PrimaryButtonTextProperty);
            }
            set
            {
                SetValue(PrimaryButtonTextProperty, value);
            }
        }

        public object PrimaryButtonCommandParameter
        {
            get
            {
                return GetValue(PrimaryButtonCommandParameterProperty);
            }
            set
            {
                SetValue(PrimaryButtonCommandParameterProperty, value);
            }
        }

        public ICommand PrimaryButtonCommand
        {
            get
            {
                return (ICommand)GetValue(PrimaryButtonCommandProperty);
            }
            set
            {
                SetValue(PrimaryButtonCommandProperty, value);
            }
        }

        public bool IsPrimaryButtonEnabled
        {
            get
            {
                return (bool)GetValue(IsPrimaryButtonEnabledProperty);
            }
            set
            {
                SetValue(IsPrimaryButtonEnabledProperty, value);
            }
        }

        public Style PrimaryButtonStyle
        {
            get
            {
                return (Style)GetValue(PrimaryButtonStyleProperty);
            }
            set
            {
                SetValue(PrimaryButtonStyleProperty, value);
            }
        }

        public string SecondaryButtonText
        {
            get
            {
                return (string)GetValue(SecondaryButtonTextProperty);
            }
            set
            {
                SetValue(SecondaryButtonTextProperty, value);
            }
        }

        public object SecondaryButtonCommandParameter
        {
            get
            {
                return GetValue(SecondaryButtonCommandParameterProperty);
            }
            set
            {
                SetValue(SecondaryButtonCommandParameterProperty, value);
            }
        }

        public ICommand SecondaryButtonCommand
        {
            get
            {
                return (ICommand)GetValue(SecondaryButtonCommandProperty);
            }
            set
            {
                SetValue(SecondaryButtonCommandProperty, value);
            }
        }

        public bool IsSecondaryButtonEnabled
        {
            get
            {
                return (bool)GetValue(IsSecondaryButtonEnabledProperty);
            }
            set
            {
                SetValue(IsSecondaryButtonEnabledProperty, value);
            }
        }

        public Style SecondaryButtonStyle
        {
            get
            {
                return (Style)GetValue(SecondaryButtonStyleProperty);
            }
            set
            {
                SetValue(SecondaryButtonStyleProperty, value);
            }
        }

        public string TertiaryButtonText
        {
            get
            {
                return (string)GetValue(TertiaryButtonTextProperty);
            }
            set
            {
                SetValue(TertiaryButtonTextProperty, value);
            }
        }

        public object TertiaryButtonCommandParameter
        {
            get
            {
                return GetValue(TertiaryButtonCommandParameterProperty);
            }
            set
            {
                SetValue(TertiaryButtonCommandParameterProperty, value);
            }
        }

        public ICommand TertiaryButtonCommand
        {
            get
            {
                return (ICommand)GetValue(TertiaryButtonCommandProperty);
            }
            set
            {
                SetValue(TertiaryButtonCommandProperty, value);
            }
        }

        public bool IsTertiaryButtonEnabled
        {
            get
            {
                return (bool)GetValue(IsTertiaryButtonEnabledProperty);
            }
            set
            {
                SetValue(IsTertiaryButtonEnabledProperty, value);
            }
        }

        public Style TertiaryButtonStyle
        {
            get
            {
                return (Style)GetValue(TertiaryButtonStyleProperty);
            }
            set
            {
                SetValue(TertiaryButtonStyleProperty, value);
            }
        }

        public string CloseButtonText
        {
            get
            {
                return (string)GetValue(CloseButtonTextProperty);
            }
            set
            {
                SetValue(CloseButtonTextProperty, value);
            }
        }

        public Style CloseButtonStyle
        {
            get
            {
                return (Style)GetValue(CloseButtonStyleProperty);
            }
            set
            {
                SetValue(CloseButtonStyleProperty, value);
            }
        }

        public object CloseButtonCommandParameter
        {
            get
            {
                return GetValue(CloseButtonCommandParameterProperty);
            }
            set
            {
                SetValue(CloseButtonCommandParameterProperty, value);
            }
        }

        public ICommand CloseButtonCommand
        {
            get
            {
                return (ICommand)GetValue(CloseButtonCommandProperty);
            }
            set
            {
                SetValue(CloseButtonCommandProperty, value);
            }
        }

        /// <summary>
        /// Selects which button the template marks as default, through
        /// UpdateVisualStateDefaultButton.
        /// </summary>
        public ContentDialogButton DefaultButton
        {
            get
            {
                return (ContentDialogButton)GetValue(DefaultButtonProperty);
            }
            set
            {
                SetValue(DefaultButtonProperty, value);
            }
        }

        /// <summary>
        /// All four text callbacks rerun the whole button-state choice, because one text appearing
        /// or clearing can change the state.
        /// </summary>
        private static void OnPrimaryButtonTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ContentDialog)d).UpdateVisualStateButtons(animate: true);

        private static void OnSecondaryButtonTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ContentDialog)d).UpdateVisualStateButtons(animate: true);

        private static void OnTertiaryButtonTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ContentDialog)d).UpdateVisualStateButtons(animate: true);

        private static void OnCloseButtonTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ContentDialog)d).UpdateVisualStateButtons(animate: true);

        private static void OnDefaultButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ContentDialog)d).UpdateVisualStateDefaultButton();

        /// <summary>
        /// Unlike the button texts, Title is checked with IsNullOrEmpty, so a whitespace-only title
        /// counts as present. The state names say what is hidden: a title without a header gives
        /// HeaderHidden, and a header with an empty title gives TitleHidden.
        /// </summary>
        private void UpdateVisualStateTitleAndHeaderVisiblity(bool animate = true)
        {
            if (_isVisualStateChangeSuspended)
            {
                return;
            }
            if (!string.IsNullOrEmpty(base.Title))
            {
                if (Header != null)
                {
                    VisualStateManager.GoToState(this, "TitleAndHeaderVisible", animate);
                }
                else
                {
                    VisualStateManager.GoToState(this, "HeaderHidden", animate);
                }
            }
            else if (Header != null)
            {
                VisualStateManager.GoToState(this, "TitleHidden", animate);
            }
            else
            {
                VisualStateManager.GoToState(this, "TitleAndHeaderHidden", animate);
            }
        }

        private void UpdateVisualStateDefaultButton(bool animate = true)
        {
            if (_isVisualStateChangeSuspended)
            {
                return;
            }
            // None, and any value not listed below, falls through to this state.
            string state = "NoDefaultButton";
            switch (DefaultButton)
            {
                case ContentDialogButton.Primary:
                    state = "PrimaryAsDefaultButton";
                    break;
                case ContentDialogButton.Secondary:
                    state = "SecondaryAsDefaultButton";
                    break;
                case ContentDialogButton.Tertiary:
                    state = "TertiaryAsDefaultButton";
                    break;
                case ContentDialogButton.Close:
                    state = "CloseAsDefaultButton";
                    break;
            }
            VisualStateManager.GoToState(this, state, animate);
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

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Accepts a CornerRadius only when IsValid passes with all four allowance flags set to
        /// false.
        /// </summary>
        private static bool ValidateCornerRadius(object value) => ((CornerRadius)value).IsValid(false, false, false, false);

        public TransitionCollection ContentTransitions
        {
            get
            {
                return (TransitionCollection)GetValue(ContentTransitionsProperty);
            }
            set
            {
                SetValue(ContentTransitionsProperty, value);
            }
        }

        public bool FullSizeDesired
        {
            get
            {
                return (bool)GetValue(FullSizeDesiredProperty);
            }
            set
            {
                SetValue(FullSizeDesiredProperty, value);
            }
        }

        /// <summary>
        /// Unboxes the old and new values and dispatches to the virtual overload, which subclasses
        /// can override.
        /// </summary>
        private static void OnFullSizeDesiredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ContentDialog)d).OnFullSizeDesiredChanged((bool)e.OldValue, (bool)e.NewValue);

        /// <summary>
        /// Acts only when the value becomes true. Setting it back to false does not restore the
        /// earlier size, position or style.
        /// </summary>
        protected virtual void OnFullSizeDesiredChanged(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                // A window that is already visible is hidden while its size and position are
                // changed and shown again at the end, so the intermediate layouts are not drawn.
                bool wasVisible = base.IsVisible;
                if (wasVisible)
                {
                    base.Visibility = Visibility.Hidden;
                }
                // SizeToContent is set to Manual first, because sizing to content would otherwise
                // take precedence over the explicit Width and Height below.
                base.SizeToContent = SizeToContent.Manual;
                // The raised limits keep any smaller maximum from clamping the screen-sized Width
                // and Height.
                base.MaxWidth = 10000.0;
                base.MaxHeight = 10000.0;
                base.BorderThickness = new Thickness(0.0);
                base.WindowStyle = WindowStyle.None;
                base.ResizeMode = ResizeMode.NoResize;
                base.Left = 0.0;
                base.Top = 0.0;
                // The virtual screen spans all monitors; two side-by-side 1920x1080 displays give
                // 3840 by 1080.
                base.Width = SystemParameters.VirtualScreenWidth;
                base.Height = SystemParameters.VirtualScreenHeight;
                // Maximized is applied last. The window then fills its monitor, and the bounds set
                // above serve as its restore bounds.
                base.WindowState = WindowState.Maximized;
                if (wasVisible)
                {
                    base.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Hides Window.ShowDialog: it runs the base modal loop and returns Result once the window
        /// has closed. A window closed without a button handler, for example with Alt+F4, returns
        /// the default None.
        /// </summary>
        public ContentDialogResult ShowDialog()
        {
			base.ShowDialog();
            return Result;
        }

        /// <summary>
        /// The icon properties of the four action buttons have no default, unlike the back and
        /// alternate close icons that the constructor sets.
        /// </summary>
        public IconElement PrimaryButtonIcon
        {
            get
            {
                return (IconElement)GetValue(PrimaryButtonIconProperty);
            }
            set
            {
                SetValue(PrimaryButtonIconProperty, value);
            }
        }

        public IconElement SecondaryButtonIcon
        {
            get
            {
                return (IconElement)GetValue(SecondaryButtonIconProperty);
            }
            set
            {
                SetValue(SecondaryButtonIconProperty, value);
            }
        }

        public IconElement TertiaryButtonIcon
        {
            get
            {
                return (IconElement)GetValue(TertiaryButtonIconProperty);
            }
            set
            {
                SetValue(TertiaryButtonIconProperty, value);
            }
        }

        public IconElement CloseButtonIcon
        {
            get
            {
                return (IconElement)GetValue(CloseButtonIconProperty);
            }
            set
            {
                SetValue(CloseButtonIconProperty, value);
            }
        }
    }
}

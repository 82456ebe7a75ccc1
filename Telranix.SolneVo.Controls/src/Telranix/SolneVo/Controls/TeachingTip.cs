/*
 * Shows a popup tip that either points at a Target element or, when Target is null, is placed
 * inside the main window's content area. Dependency property changes go to UpdateVisualStates,
 * which sets template visual states for the buttons, text, icon, placement and hero content once
 * OnApplyTemplate has found the template parts. Setting IsOpen runs OnIsOpenChanged, which sets
 * the popup's placement, may add a DropShadowAdorner overlay, hooks main-window move and resize,
 * and opens the popup. The Opened handlers then compute offsets from measured sizes. Close-button
 * or overlay clicks raise CloseButtonClick and clear IsOpen unless cancelled, and the popup's
 * Closed event removes the overlay.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// A lightweight, non-modal notification control that points at a user interface (UI) element.
/// </summary>
public class TeachingTip : ContentControl
{
    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
    
    public object ActionButtonContent
    {
        get => GetValue(ActionButtonContentProperty);
        set => SetValue(ActionButtonContentProperty, value);
    }
    
    public ICommand ActionButtonCommand
    {
        get => (ICommand)GetValue(ActionButtonCommandProperty);
        set => SetValue(ActionButtonCommandProperty, value);
    }
    
    public object ActionButtonCommandParameter
    {
        get => GetValue(ActionButtonCommandParameterProperty);
        set => SetValue(ActionButtonCommandParameterProperty, value);
    }
    
    public Style ActionButtonStyle
    {
        get => (Style)GetValue(ActionButtonStyleProperty);
        set => SetValue(ActionButtonStyleProperty, value);
    }
    
    public object CloseButtonContent
    {
        get => GetValue(CloseButtonContentProperty);
        set => SetValue(CloseButtonContentProperty, value);
    }
    
    public ICommand CloseButtonCommand
    {
        get => (ICommand)GetValue(CloseButtonCommandProperty);
        set => SetValue(CloseButtonCommandProperty, value);
    }
    
    public object CloseButtonCommandParameter
    {
        get => GetValue(CloseButtonCommandParameterProperty);
        set => SetValue(CloseButtonCommandParameterProperty, value);
    }
    
    public Style CloseButtonStyle
    {
        get => (Style)GetValue(CloseButtonStyleProperty);
        set => SetValue(CloseButtonStyleProperty, value);
    }
    
    public UIElement HeroContent
    {
        get => (UIElement)GetValue(HeroContentProperty);
        set => SetValue(HeroContentProperty, value);
    }

    public TeachingTipHeroContentPlacementMode HeroContentPlacementMode
    {
        get => (TeachingTipHeroContentPlacementMode)GetValue(HeroContentPlacementModeProperty);
        set => SetValue(HeroContentPlacementModeProperty, value);
    }

    public bool IsLightDismissEnabled
    {
        get => (bool)GetValue(IsLightDismissEnabledProperty);
        set => SetValue(IsLightDismissEnabledProperty, value);
    }

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }
    
    // Using a DependencyProperty as the backing store for Title.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof (string), typeof (TeachingTip), new PropertyMetadata((object) null, new PropertyChangedCallback(UpdateVisualState)));
    // Using a DependencyProperty as the backing store for ActionButtonContent.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ActionButtonContentProperty = DependencyProperty.Register("ActionButtonContent", typeof (object), typeof (TeachingTip), new PropertyMetadata((object) null, new PropertyChangedCallback(UpdateVisualState)));
    // Using a DependencyProperty as the backing store for ActionButtonCommand.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ActionButtonCommandProperty = DependencyProperty.Register("ActionButtonCommand", typeof (ICommand), typeof (TeachingTip), new PropertyMetadata((object) null));
    // Using a DependencyProperty as the backing store for ActionButtonCommandParameter.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ActionButtonCommandParameterProperty = DependencyProperty.Register("ActionButtonCommandParameter", typeof (object), typeof (TeachingTip), new PropertyMetadata((object) null));
    // Using a DependencyProperty as the backing store for ActionButtonStyle.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ActionButtonStyleProperty = DependencyProperty.Register("ActionButtonStyle", typeof (Style), typeof (TeachingTip), new PropertyMetadata((object) null));
    // Using a DependencyProperty as the backing store for CloseButtonContent.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty CloseButtonContentProperty = DependencyProperty.Register("CloseButtonContent", typeof (object), typeof (TeachingTip), new PropertyMetadata((object) null, new PropertyChangedCallback(UpdateVisualState)));
    // Using a DependencyProperty as the backing store for CloseButtonCommand.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty CloseButtonCommandProperty = DependencyProperty.Register("CloseButtonCommand", typeof (ICommand), typeof (TeachingTip), new PropertyMetadata((object) null));
    // Using a DependencyProperty as the backing store for CloseButtonCommandParameter.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty CloseButtonCommandParameterProperty = DependencyProperty.Register("CloseButtonCommandParameter", typeof (object), typeof (TeachingTip), new PropertyMetadata((object) null));
    // Using a DependencyProperty as the backing store for CloseButtonStyle.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty CloseButtonStyleProperty = DependencyProperty.Register("CloseButtonStyle", typeof (Style), typeof (TeachingTip), new PropertyMetadata((object) null));
    // Using a DependencyProperty as the backing store for HeroContent.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty HeroContentProperty = DependencyProperty.Register("HeroContent", typeof (UIElement), typeof (TeachingTip), new PropertyMetadata((object) null, new PropertyChangedCallback(UpdateVisualState)));
    // Using a DependencyProperty as the backing store for HeroContentPlacementMode.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty HeroContentPlacementModeProperty = DependencyProperty.Register("HeroContentPlacementMode", typeof (TeachingTipHeroContentPlacementMode), typeof (TeachingTip), new PropertyMetadata(TeachingTipHeroContentPlacementMode.Auto, new PropertyChangedCallback(UpdateVisualState)));
    // Using a DependencyProperty as the backing store for IsLightDismissEnabled.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IsLightDismissEnabledProperty = DependencyProperty.Register("IsLightDismissEnabled", typeof (bool), typeof (TeachingTip), new PropertyMetadata(false));
    private Adorner _dropShadowAdorner;
    private AdornerLayer _dropShadowAdornerLayer;
    
    // Using a DependencyProperty as the backing store for IsOpen.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof (bool), typeof (TeachingTip), new PropertyMetadata(false, new PropertyChangedCallback(OnIsOpenPropertyChanged)));
    /// <summary>
    /// The dimming overlay added to the window content's adorner layer while the tip is open.
    /// TeachingTip_Closed removes it through this field and sets the field back to null, so a
    /// non-null value means an overlay this instance added may still be showing.
    /// </summary>
    private SmokeAdorner _smokeAdorner;
    // Using a DependencyProperty as the backing store for IconSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register("IconSource", typeof (IconSource), typeof (TeachingTip), new PropertyMetadata((object) null, new PropertyChangedCallback(UpdateVisualState)));
    // Using a DependencyProperty as the backing store for PlacementMargin.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty PlacementMarginProperty = DependencyProperty.Register("PlacementMargin", typeof (Thickness), typeof (TeachingTip), new PropertyMetadata(new Thickness()));
    // Using a DependencyProperty as the backing store for PreferredPlacement.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty PreferredPlacementProperty = DependencyProperty.Register("PreferredPlacement", typeof (TeachingTipPlacementMode), typeof (TeachingTip), new PropertyMetadata(TeachingTipPlacementMode.Auto, new PropertyChangedCallback(UpdateVisualState)));
    // Using a DependencyProperty as the backing store for ShouldConstrainToRootBounds.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ShouldConstrainToRootBoundsProperty = DependencyProperty.Register("ShouldConstrainToRootBounds", typeof (bool), typeof (TeachingTip), new PropertyMetadata(true));
    // Using a DependencyProperty as the backing store for Subtitle.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register("Subtitle", typeof (string), typeof (TeachingTip), new PropertyMetadata((object) null, new PropertyChangedCallback(UpdateVisualState)));
    // Using a DependencyProperty as the backing store for TailVisibility.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty TailVisibilityProperty = DependencyProperty.Register("TailVisibility", typeof (TeachingTipTailVisibility), typeof (TeachingTip), new PropertyMetadata(TeachingTipTailVisibility.Auto));
    // Using a DependencyProperty as the backing store for Target.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof (FrameworkElement), typeof (TeachingTip), new PropertyMetadata((object) null, new PropertyChangedCallback(UpdateVisualState)));
    // Using a DependencyProperty as the backing store for TemplateSettings.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty TemplateSettingsProperty = DependencyProperty.Register("TemplateSettings", typeof (TeachingTipTemplateSettings), typeof (TeachingTip), new PropertyMetadata((object) null));
    // Using a DependencyProperty as the backing store for LightDismissOverlayMode.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty LightDismissOverlayModeProperty = DependencyProperty.Register("LightDismissOverlayMode", typeof (LightDismissOverlayMode), typeof (TeachingTip), new PropertyMetadata(Telranix.SolneVo.Controls.LightDismissOverlayMode.Off));
    /// <summary>
    /// Template parts found by name in OnApplyTemplate. Each may be null if the template lacks that
    /// part, so every use of these fields is guarded or runs only after the popup has opened.
    /// </summary>
    private Popup _popup;
    private Button _closeButton;
    private Button _alternateCloseButton;
    private Button _actionButton;
    /// <summary>
    /// Stays true until the template is applied, so the property-changed callbacks that arrive
    /// while XAML properties are being set skip visual state work against a template that does not
    /// exist yet.
    /// </summary>
    private bool _isStartup = true;

    static TeachingTip()
    {
        // Overriding the default style key makes WPF look up the theme style keyed to TeachingTip
        // rather than ContentControl, which is where the template with PART_Popup and the buttons
        // comes from.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (TeachingTip), 
            new FrameworkPropertyMetadata(typeof (TeachingTip)));
    }

    /// <summary>
    /// The TemplateSettings property is registered with a null default, so each instance creates
    /// its own settings object here rather than sharing one reference-type default through
    /// metadata.
    /// </summary>
    public TeachingTip() => TemplateSettings = new TeachingTipTemplateSettings();

    /// <summary>
    /// Can run more than once if the template changes, so handlers on the previous parts are
    /// detached before the new parts are fetched. Without that step the old buttons would keep
    /// raising events into this control and would stay referenced by it.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        
        if (_closeButton != null)
            _closeButton.Click -= new RoutedEventHandler(_closeButton_Click);

        if (_alternateCloseButton != null)
            _alternateCloseButton.Click -= new RoutedEventHandler(_closeButton_Click);

        if (_actionButton != null)
            _actionButton.Click -= new RoutedEventHandler(_actionButton_Click);

        if (this._popup != null)
            this._popup.Closed -= new EventHandler(TeachingTip_Closed);
        
        this._popup = this.GetTemplateChild("PART_Popup") as Popup;
        this._actionButton = this.GetTemplateChild("ActionButton") as Button;
        this._closeButton = this.GetTemplateChild("CloseButton") as Button;
        this._alternateCloseButton = this.GetTemplateChild("AlternateCloseButton") as Button;
        
        if (this._popup != null)
            this._popup.Closed += new EventHandler(TeachingTip_Closed);

        if (this._actionButton != null)
            this._actionButton.Click += new RoutedEventHandler(_actionButton_Click);
        
        if (this._closeButton != null)
            this._closeButton.Click += new RoutedEventHandler(_closeButton_Click);
        
        if (this._alternateCloseButton != null)
            this._alternateCloseButton.Click += new RoutedEventHandler(_closeButton_Click);
        
        // Only from here on do property callbacks update visual states. The call below applies the
        // states for all current property values at once, with no transitions, so the first
        // display does not animate from template defaults.
        this._isStartup = false;
        
        UpdateVisualStates(false);
    }

    /// <summary>
    /// Runs whenever the popup closes, whether IsOpen was cleared or the popup closed by itself. It
    /// walks up the visual tree to the nearest Window, the same way OnIsOpenChanged found it when
    /// adding the overlay, and removes the overlay from that window content's adorner layer. If the
    /// tip is not inside a Window, or the layer cannot be found, the field is left set.
    /// </summary>
    private void TeachingTip_Closed(object sender, EventArgs e)
    {
        if (this._smokeAdorner != null)
        {
            // Lets get the dialog
            DependencyObject dialog = VisualTreeHelper.GetParent(this);
            while (dialog != null && !(dialog is Window))
                dialog = VisualTreeHelper.GetParent(dialog);
            
            // Drop the shadow adorner
            if (dialog is Window w)
                if (w.Content is UIElement contentUI)
                {
                    AdornerLayer adornerL = AdornerLayer.GetAdornerLayer(contentUI);
                    adornerL?.Remove(this._smokeAdorner);
                    this._smokeAdorner = null;
                }
        }
    }

    private void _actionButton_Click(
        object sender,
        RoutedEventArgs e)
    {
        // The action button only raises the event. The Cancel flag on these arguments is never
        // read here, so clicking the action button does not change IsOpen.
        TeachingTipButtonClickEventArgs e1 = new TeachingTipButtonClickEventArgs();
        this.ActionButtonClick?.Invoke(this, e1);
    }

    /// <summary>
    /// Shared by the close button, the alternate close button and, when light dismiss is enabled,
    /// the overlay's MouseDown. Handlers see the same args object, and any one of them that sets
    /// Cancel keeps the tip open.
    /// </summary>
    private void _closeButton_Click(
        object sender,
        RoutedEventArgs e)
    {
        TeachingTipButtonClickEventArgs e1 = new TeachingTipButtonClickEventArgs();
        this.CloseButtonClick?.Invoke(this, e1);
        if (e1.Cancel)
            return;
        // Clearing IsOpen goes through OnIsOpenPropertyChanged, which unhooks the main-window
        // events and closes the popup. That in turn fires the popup's Closed event and removes the
        // overlay.
        this.IsOpen = false;
    }

    /// <summary>
    /// Handles changes to the Content property by setting visual state appropriately.
    /// </summary>
    /// <param name="oldContent">The previous value of the Content property.</param>
    /// <param name="newContent">The new value of the Content property.</param>
    protected override void OnContentChanged(object oldContent, object newContent) => UpdateVisualStates();

    /// <summary>
    /// Each GoToState call sets one state group of the template independently. Presence is judged
    /// by null, so an empty Title string still shows the title block. Close-button content decides
    /// whether the close button sits in the footer or the header.
    /// </summary>
    private void UpdateVisualStates(bool useTransitions = true)
    {
        if (this._isStartup)
            return;
        
        VisualStateManager.GoToState(this, this.CloseButtonContent != null ? "FooterCloseButton" : "HeaderCloseButton", useTransitions);
        VisualStateManager.GoToState(this, this.Content != null ? "Content" : "NoContent", useTransitions);
        VisualStateManager.GoToState(this, this.Title != null ? "ShowTitleTextBlock" : "CollapseTitleTextBlock", useTransitions);
        VisualStateManager.GoToState(this, this.Subtitle != null ? "ShowSubtitleTextBlock" : "CollapseSubtitleTextBlock", useTransitions);
        VisualStateManager.GoToState(this, this.IconSource != null ? "Icon" : "NoIcon", useTransitions);
        VisualStateManager.GoToState(this, "NormalDismiss", useTransitions);
        
        // With no Target the tip is not anchored to an element, so one Untargeted state replaces
        // all the directional placement states.
        if (this.Target == null)
        {
            VisualStateManager.GoToState(this, "Untargeted", useTransitions);
        }
        else
        {
            switch (this.PreferredPlacement)
            {
                // Auto shares the Top state, matching TeachingTip_TargetOpened, whose default
                // branch also places the tip above the target. TopLeft has no case, so with that
                // value the placement state group is left as it was.
                case TeachingTipPlacementMode.Auto:
                case TeachingTipPlacementMode.Top:
                    VisualStateManager.GoToState(this, "Top", useTransitions);
                    break;
                case TeachingTipPlacementMode.Bottom:
                    VisualStateManager.GoToState(this, "Bottom", useTransitions);
                    break;
                case TeachingTipPlacementMode.Left:
                    VisualStateManager.GoToState(this, "Left", useTransitions);
                    break;
                case TeachingTipPlacementMode.Right:
                    VisualStateManager.GoToState(this, "Right", useTransitions);
                    break;
                case TeachingTipPlacementMode.TopRight:
                    VisualStateManager.GoToState(this, "TopRight", useTransitions);
                    break;
                case TeachingTipPlacementMode.BottomRight:
                    VisualStateManager.GoToState(this, "BottomRight", useTransitions);
                    break;
                case TeachingTipPlacementMode.BottomLeft:
                    VisualStateManager.GoToState(this, "BottomLeft", useTransitions);
                    break;
                case TeachingTipPlacementMode.LeftTop:
                    VisualStateManager.GoToState(this, "LeftTop", useTransitions);
                    break;
                case TeachingTipPlacementMode.LeftBottom:
                    VisualStateManager.GoToState(this, "LeftBottom", useTransitions);
                    break;
                case TeachingTipPlacementMode.RightTop:
                    VisualStateManager.GoToState(this, "RightTop", useTransitions);
                    break;
                case TeachingTipPlacementMode.RightBottom:
                    VisualStateManager.GoToState(this, "RightBottom", useTransitions);
                    break;
                case TeachingTipPlacementMode.Center:
                    VisualStateManager.GoToState(this, "Center", useTransitions);
                    break;
            }
        }

        // Picks one of four footer layouts from which of the two button contents are non-null. For
        // example, ActionButtonContent "OK" with CloseButtonContent null gives
        // ActionButtonVisible.
        if (this.ActionButtonContent != null)
        {
            if (this.CloseButtonContent != null)
                VisualStateManager.GoToState(this, "BothButtonsVisible", useTransitions);
            else
                VisualStateManager.GoToState(this, "ActionButtonVisible", useTransitions);
        }
        else if (this.CloseButtonContent != null)
            VisualStateManager.GoToState(this, "CloseButtonVisible", useTransitions);
        else
            VisualStateManager.GoToState(this, "NoButtonsVisible", useTransitions);
        
        // In Auto mode the hero content goes to the bottom for Auto and for placements whose name
        // includes Bottom, and to the top for all others. Otherwise the state name is built from
        // the enum name, so for example Top becomes "HeroContentTop". The template must define a
        // state with that exact name for the call to have any effect.
        if (this.HeroContentPlacementMode == TeachingTipHeroContentPlacementMode.Auto)
        {
            switch (this.PreferredPlacement)
            {
                case TeachingTipPlacementMode.Auto:
                case TeachingTipPlacementMode.Bottom:
                case TeachingTipPlacementMode.BottomLeft:
                case TeachingTipPlacementMode.BottomRight:
                case TeachingTipPlacementMode.LeftBottom:
                case TeachingTipPlacementMode.RightBottom:
                    VisualStateManager.GoToState(this, "HeroContentBottom", useTransitions);
                    break;
                default:
                    VisualStateManager.GoToState(this, "HeroContentTop", useTransitions);
                    break;
            }
        }
        else
            VisualStateManager.GoToState(this, $"HeroContent{this.HeroContentPlacementMode}", useTransitions);
    }

    /// <summary>
    /// Shared callback for every property that affects the visual states. Before the template is
    /// applied it reaches UpdateVisualStates and returns at once because of the startup flag.
    /// </summary>
    private static void UpdateVisualState(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e) =>
        ((TeachingTip)d).UpdateVisualStates();

    /// <summary>
    /// Only called when IsOpen actually changes value, so true is never applied twice in a row.
    /// Each subscription made in the opening branch is therefore matched by one removal in the
    /// closing branch.
    /// </summary>
    private static void OnIsOpenPropertyChanged(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e) => ((TeachingTip)d).OnIsOpenChanged((bool)e.OldValue, (bool)e.NewValue);
    
    protected virtual void OnIsOpenChanged(bool oldValue, bool newValue)
    {
        // With no popup part, for example before the template is applied, the new value is stored
        // but nothing is shown or hidden.
        if (this._popup == null)
            return;
        
        if (newValue)
        {
            // Both Opened handlers are removed before one is added, so only the handler that
            // matches the current Target runs. This also stops handlers from piling up over
            // repeated open and close cycles.
            this._popup.Opened -= new EventHandler(TeachingTip_Opened);
            this._popup.Opened -= new EventHandler(TeachingTip_TargetOpened);

            if (this.Target == null)
            {
                // Attach the popup to the root visual and set the alignment and offset
                this._popup.PlacementTarget = (UIElement)Application.Current.MainWindow;
                // Relative placement puts the popup's top-left corner at the main window's
                // top-left corner. The offsets are zeroed here and then computed in
                // TeachingTip_Opened, once the popup child has a rendered size to measure.
                this._popup.Placement = PlacementMode.Relative;
                this._popup.HorizontalOffset = 0.0;
                this._popup.VerticalOffset = 0.0;
                this._popup.Opened += new EventHandler(TeachingTip_Opened);
            }
            else
            {
                // Attach the popup to the target UIElement
                this._popup.PlacementTarget = this.Target;
                // Center placement puts the popup's centre over the target's centre.
                // TeachingTip_TargetOpened then moves it by half the combined sizes so the tip
                // sits beside the target instead of covering it.
                this._popup.Placement = PlacementMode.Center;
                this._popup.HorizontalOffset = 0.0;
                this._popup.VerticalOffset = 0.0;
                this._popup.Opened += new EventHandler(TeachingTip_TargetOpened);
            }

            // Add Light dismiss overlay
            if (this.LightDismissOverlayMode != Telranix.SolneVo.Controls.LightDismissOverlayMode.Off)
            {
                // Check for dialog context
                bool dimOverlay = true;
                // Finds the nearest Window ancestor, which is also where the overlay is attached.
                // In Auto mode no dimming is added when that window is a ContentDialog, while On
                // mode dims in either case.
                DependencyObject dialog = VisualTreeHelper.GetParent(this);
                while (dialog != null && !(dialog is Window))
                    dialog = VisualTreeHelper.GetParent(dialog);
                if (this.LightDismissOverlayMode == Telranix.SolneVo.Controls.LightDismissOverlayMode.Auto && dialog is ContentDialog)
                    dimOverlay = false;
                
                if (dimOverlay)
                {
                    // Add the shadow adorner
                    if (dialog is Window w)
                    {
                        if (w.Content is UIElement contentUI)
                        {
                            AdornerLayer adornerL = AdornerLayer.GetAdornerLayer(contentUI);
                            if (adornerL != null)
                            {
                                Adorner[] adorners = adornerL.GetAdorners(contentUI);
                                // Does not add a second overlay when the layer already holds any
                                // SmokeAdorner, including one added by another tip. In that case
                                // the field stays null and this tip's close does not remove the
                                // existing one.
                                if (adorners == null || !adorners.Any(adorner => adorner is SmokeAdorner))
                                    adornerL?.Add(this._smokeAdorner = new DropShadowAdorner(contentUI, this));
                            }
                        }
                    }
                }
            }

            // These handlers keep the popup aligned with its anchor while the window moves or is
            // resized. They are removed in the closing branch below.
            Application.Current.MainWindow.LocationChanged += new EventHandler(MainWindow_LocationChanged);
            Application.Current.MainWindow.SizeChanged += new SizeChangedEventHandler(MainWindow_SizeChanged);
            
            // Show the popup
            this._popup.IsOpen = true;
        }
        else
        {
            Application.Current.MainWindow.LocationChanged -= new EventHandler(MainWindow_LocationChanged);
            Application.Current.MainWindow.SizeChanged -= new SizeChangedEventHandler(MainWindow_SizeChanged);
            
            // Hide the popup
            this._popup.IsOpen = false;
        }
    }

    /// <summary>
    /// A Popup does not follow its placement target by itself when the window changes. Changing
    /// HorizontalOffset makes it recompute its position, and setting the saved value back leaves
    /// the final offset unchanged. LocationChanged below uses the same step.
    /// </summary>
    private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        double horizontalOffset = this._popup.HorizontalOffset;
        this._popup.HorizontalOffset = horizontalOffset + 1.0;
        this._popup.HorizontalOffset = horizontalOffset;
    }

    private void MainWindow_LocationChanged(object sender, EventArgs e)
    {
        double horizontalOffset = this._popup.HorizontalOffset;
        this._popup.HorizontalOffset = horizontalOffset + 1.0;
        this._popup.HorizontalOffset = horizontalOffset;
    }

    /// <summary>Gets the icon to show in the TeachingTip.</summary>
    /// <returns>The icon to show in the TeachingTip.</returns>
    public IconSource IconSource
    {
        get => (IconSource)GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }

    public Thickness PlacementMargin
    {
        get => (Thickness)GetValue(PlacementMarginProperty);
        set => SetValue(PlacementMarginProperty, value);
    }

    public TeachingTipPlacementMode PreferredPlacement
    {
        get => (TeachingTipPlacementMode)GetValue(PreferredPlacementProperty);
        set => SetValue(PreferredPlacementProperty, value);
    }

    public bool ShouldConstrainToRootBounds
    {
        get => (bool)GetValue(ShouldConstrainToRootBoundsProperty);
        set => SetValue(ShouldConstrainToRootBoundsProperty, value);
    }

    public string Subtitle
    {
        get => (string)GetValue(SubtitleProperty);
        set => SetValue(SubtitleProperty, value);
    }

    /// <summary>Gets the visibilty of the TeachingTip tail.</summary>
    /// <returns>The visibilty of the TeachingTip tail.</returns>
    public TeachingTipTailVisibility TailVisibility
    {
        get => (TeachingTipTailVisibility)this.GetValue(TailVisibilityProperty);
        set => this.SetValue(TailVisibilityProperty, value);
    }

    public FrameworkElement Target
    {
        get => (FrameworkElement)this.GetValue(TargetProperty);
        set => this.SetValue(TargetProperty, value);
    }

    public TeachingTipTemplateSettings TemplateSettings
    {
        get => (TeachingTipTemplateSettings)GetValue(TemplateSettingsProperty);
        set => SetValue(TemplateSettingsProperty, value);
    }

    public LightDismissOverlayMode LightDismissOverlayMode
    {
        get => (LightDismissOverlayMode)GetValue(LightDismissOverlayModeProperty);
        set => SetValue(LightDismissOverlayModeProperty, value);
    }

    /// <summary>
    /// Occurs when the action button of the TeachingTip is clicked.
    /// </summary>
    public event TypedEventHandler<TeachingTip, TeachingTipButtonClickEventArgs> ActionButtonClick;

    /// <summary>
    /// Occurs when the close button of the TeachingTip is clicked.
    /// </summary>
    public event TypedEventHandler<TeachingTip, TeachingTipButtonClickEventArgs> CloseButtonClick;

    /// <summary>
    /// Computes offsets for an untargeted tip inside the main window's content area, using the
    /// popup child's size measured after opening. Subtracting edgeOffset adds 24, and adding it
    /// subtracts 24. For example, with root width 1000, tip width 300 and Top, the horizontal
    /// offset is (1000 - 300) * 0.5 + 24 = 374 and the vertical offset is PlacementMargin.Top + 24.
    /// Auto has no case, so the zero offsets from OnIsOpenChanged stay and the tip sits at the
    /// window's top-left.
    /// </summary>
    private void TeachingTip_Opened(object sender, EventArgs e)
    {
        int edgeOffset = -24;
        Size rootSize = (Application.Current.MainWindow.Content as UIElement).RenderSize;
        Size tipSize = this._popup.Child.RenderSize;
        switch (this.PreferredPlacement)
        {
            case TeachingTipPlacementMode.TopLeft:
            case TeachingTipPlacementMode.LeftTop:
                this._popup.HorizontalOffset = this.PlacementMargin.Left - edgeOffset;
                this._popup.VerticalOffset = this.PlacementMargin.Top - edgeOffset;
                break;
            case TeachingTipPlacementMode.Top:
                this._popup.HorizontalOffset = (rootSize.Width - tipSize.Width) * 0.5 - edgeOffset;
                this._popup.VerticalOffset = this.PlacementMargin.Top - edgeOffset;
                break;
            case TeachingTipPlacementMode.TopRight:
            case TeachingTipPlacementMode.RightTop:
                // Right-aligned: the tip's right edge ends PlacementMargin.Right plus 24 from the
                // root's right edge. With width 1000, tip 300 and margin 0 the offset is 1000 -
                // 300 - 0 - 24 = 676.
                this._popup.HorizontalOffset = rootSize.Width - tipSize.Width - this.PlacementMargin.Right + edgeOffset;
                this._popup.VerticalOffset = this.PlacementMargin.Top - edgeOffset;
                break;
            case TeachingTipPlacementMode.Left:
                this._popup.HorizontalOffset = this.PlacementMargin.Left - edgeOffset;
                // The side placements centre the tip vertically with no 24 adjustment, for example
                // (800 - 200) * 0.5 = 300 for a root 800 high and a tip 200 high.
                this._popup.VerticalOffset = (rootSize.Height - tipSize.Height) * 0.5;
                break;
            case TeachingTipPlacementMode.Center:
                // Switches to Center placement relative to the main window, so the tip is centred
                // in it with zero offsets.
                this._popup.Placement = PlacementMode.Center;
                this._popup.HorizontalOffset = 0.0;
                this._popup.VerticalOffset = 0.0;
                break;
            case TeachingTipPlacementMode.Right:
                this._popup.HorizontalOffset = rootSize.Width - tipSize.Width - this.PlacementMargin.Right + edgeOffset;
                this._popup.VerticalOffset = (rootSize.Height - tipSize.Height) * 0.5;
                break;
            case TeachingTipPlacementMode.BottomLeft:
            case TeachingTipPlacementMode.LeftBottom:
                this._popup.HorizontalOffset = this.PlacementMargin.Left - edgeOffset;
                this._popup.VerticalOffset = rootSize.Height - tipSize.Height - this.PlacementMargin.Bottom + edgeOffset;
                break;
            case TeachingTipPlacementMode.Bottom:
                this._popup.HorizontalOffset = (rootSize.Width - tipSize.Width) * 0.5 - edgeOffset;
                this._popup.VerticalOffset = rootSize.Height - tipSize.Height - this.PlacementMargin.Bottom + edgeOffset;
                break;
            case TeachingTipPlacementMode.BottomRight:
            case TeachingTipPlacementMode.RightBottom:
                this._popup.HorizontalOffset = rootSize.Width - tipSize.Width - this.PlacementMargin.Right + edgeOffset;
                this._popup.VerticalOffset = rootSize.Height - tipSize.Height - this.PlacementMargin.Bottom + edgeOffset;
                break;
        }
    }

    /// <summary>
    /// Shifts a popup that starts centred on the Target so the tip sits beside it. Moving by half
    /// the target size plus half the tip size places the two edges against each other, with
    /// PlacementMargin added as a gap. For example, a target 40 high and a tip 200 high give -(40 +
    /// 200) * 0.5 = -120 for placement above, which puts the tip's bottom on the target's top. The
    /// axis a case does not set keeps the zero from OnIsOpenChanged.
    /// </summary>
    private void TeachingTip_TargetOpened(object sender, EventArgs e)
    {
        Size targetSize = this.Target.RenderSize;
        Size tipSize = this._popup.Child.RenderSize;
        switch (this.PreferredPlacement)
        {
            case TeachingTipPlacementMode.TopLeft:
                this._popup.VerticalOffset = -(targetSize.Height + tipSize.Height) * 0.5 - this.PlacementMargin.Top;
                // For corner placements, the popup moves sideways by half its width minus 28. For
                // TopLeft this leaves the tip's right edge 28 past the target's centre, so most of
                // the tip extends to the left.
                this._popup.HorizontalOffset = -tipSize.Width * 0.5 + 28.0;
                break;
            case TeachingTipPlacementMode.TopRight:
                this._popup.VerticalOffset = -(targetSize.Height + tipSize.Height) * 0.5 - this.PlacementMargin.Top;
                this._popup.HorizontalOffset = tipSize.Width * 0.5 - 28.0;
                break;
            case TeachingTipPlacementMode.Bottom:
                this._popup.VerticalOffset = (targetSize.Height + tipSize.Height) * 0.5 + this.PlacementMargin.Bottom;
                break;
            case TeachingTipPlacementMode.BottomLeft:
                this._popup.VerticalOffset = (targetSize.Height + tipSize.Height) * 0.5 + this.PlacementMargin.Bottom;
                this._popup.HorizontalOffset = -tipSize.Width * 0.5 + 28.0;
                break;
            case TeachingTipPlacementMode.BottomRight:
                this._popup.VerticalOffset = (targetSize.Height + tipSize.Height) * 0.5 + this.PlacementMargin.Bottom;
                this._popup.HorizontalOffset = tipSize.Width * 0.5 - 28.0;
                break;
            case TeachingTipPlacementMode.Left:
                this._popup.HorizontalOffset = -(targetSize.Width + tipSize.Width) * 0.5 - this.PlacementMargin.Left;
                break;
            case TeachingTipPlacementMode.LeftTop:
                this._popup.HorizontalOffset = -(targetSize.Width + tipSize.Width) * 0.5 - this.PlacementMargin.Left;
                this._popup.VerticalOffset = -tipSize.Height * 0.5 + 28.0;
                break;
            case TeachingTipPlacementMode.LeftBottom:
                this._popup.HorizontalOffset = -(targetSize.Width + tipSize.Width) * 0.5 - this.PlacementMargin.Left;
                this._popup.VerticalOffset = tipSize.Height * 0.5 - 28.0;
                break;
            case TeachingTipPlacementMode.Right:
                this._popup.HorizontalOffset = (targetSize.Width + tipSize.Width) * 0.5 + this.PlacementMargin.Right;
                break;
            case TeachingTipPlacementMode.RightTop:
                this._popup.HorizontalOffset = (targetSize.Width + tipSize.Width) * 0.5 + this.PlacementMargin.Right;
                this._popup.VerticalOffset = -tipSize.Height * 0.5 + 28.0;
                break;
            case TeachingTipPlacementMode.RightBottom:
                this._popup.HorizontalOffset = (targetSize.Width + tipSize.Width) * 0.5 + this.PlacementMargin.Right;
                this._popup.VerticalOffset = tipSize.Height * 0.5 - 28.0;
                break;
            // Auto, Top and Center all fall here and place the tip above the target. This matches
            // the Top visual state that UpdateVisualStates picks for Auto and Top.
            default:
                this._popup.VerticalOffset = -(targetSize.Height + tipSize.Height) * 0.5 - this.PlacementMargin.Top;
                break;
        }
    }

    /// <summary>
    /// The dimming overlay drawn over the main window's content while the tip is open. When light
    /// dismiss is enabled it also closes the tip when clicked.
    /// </summary>
    public class DropShadowAdorner : SmokeAdorner
    {
        private TeachingTip _teachingTip;
        
        public DropShadowAdorner(UIElement uI, TeachingTip adornedElement) : base(uI)
        {
            _teachingTip = adornedElement;
            // IsLightDismissEnabled is read only when the overlay is created, so changing it while
            // the tip is open affects only overlays created later. A MouseDown on the overlay
            // takes the same path as the close button, including the Cancel check.
            if (this._teachingTip.IsLightDismissEnabled)
                this.MouseDown += new MouseButtonEventHandler(this._teachingTip._closeButton_Click);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Covers the whole of the main window's content area, measured from its rendered size
            // at draw time.
            Size renderSize = (Application.Current.MainWindow.Content as UIElement).RenderSize;
            Rect mainRect = new Rect(new Point(0, 0), renderSize);
            Geometry geometry = null;
            // In Auto mode with a Target, the target's rectangle is cut out of the fill so the
            // element being pointed at stays undimmed. Its top-left corner is mapped into the
            // content's coordinates and combined with the full rectangle using Exclude, at an
            // absolute tolerance of 0.25.
            if (_teachingTip.LightDismissOverlayMode == Telranix.SolneVo.Controls.LightDismissOverlayMode.Auto && _teachingTip.Target != null)
            {
                // Cut the target out of the overlay
                var controlPoint = this._teachingTip.Target.TransformToAncestor((Application.Current.MainWindow.Content as UIElement)).Transform(new Point(0, 0));
                var controlRect = new Rect(controlPoint, _teachingTip.Target.RenderSize);
                geometry = Geometry.Combine(new RectangleGeometry(mainRect), new RectangleGeometry(controlRect), GeometryCombineMode.Exclude, null, 0.25, ToleranceType.Absolute);
            }
            else
                geometry = new RectangleGeometry(mainRect);

            drawingContext.DrawGeometry(SmokeBrush, null, geometry);
        }
    }
}

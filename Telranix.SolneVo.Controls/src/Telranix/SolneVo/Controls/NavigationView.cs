/*
 * Defines a navigation control built on ContentControl. It registers its dependency properties
 * once in the static constructor and gives each instance its own menu and footer item collections
 * and its own template settings object. OnApplyTemplate looks up named parts of the control
 * template, hooks events on the toggle button, the split view and the title holder, and then runs
 * the update helpers in a fixed order. The isTemplateApplied flag gates the padding and
 * visual-state helpers, so they only act once the parts are in place. The pane title placement
 * moves one title element between the toggle button, a title presenter and a top-pane host, and
 * the closed-compact helper derives visual states from the split view's mode and open state.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls;

/// <inheritdoc />
/// <summary>
/// Represents a top-level navigation control.
/// </summary>
public partial class NavigationView : ContentControl
{
    /// <summary>
    /// A size that is positive infinity in both dimensions, built once in the static constructor
    /// and shared by all instances.
    /// </summary>
    private static Size infiniteSize;
    /// <summary>
    /// These template parts are found by name in OnApplyTemplate through an `as` cast. Each stays
    /// null when the template lacks the part or the part has a different type, so every helper that
    /// touches one checks it for null first.
    /// </summary>
    private Button togglePaneButton;
    private SplitView rootSplitView;
    private FrameworkElement paneTitleHolder;
    /// <summary>
    /// This is the single title element that UpdatePaneTitlePlacement moves between
    /// togglePaneButton, paneTitlePresenter and paneTitleOnTopPane. At most one of these hosts is
    /// meant to hold it at a time.
    /// </summary>
    private FrameworkElement paneTitleTextBlock;
    private ContentControl contentHost1;
    private ContentControl contentHost2;
    private ContentControl paneHeaderContentBorder;
    private ContentControl paneCustomContentBorder;
    private ContentControl footerContentBorder;
    private ContentControl paneHeaderOnTopPane;
    private ContentControl paneTitleOnTopPane;
    private ContentControl paneCustomContentOnTopPane;
    private ContentControl paneFooterOnTopPane;
    private ContentControl paneTitlePresenter;
    private bool stateFlag1;
    /// <summary>
    /// True when the split view's pane is closed while its display mode is CompactOverlay or
    /// CompactInline. It is recomputed on every UpdateClosedCompactState call.
    /// </summary>
    private bool isClosedCompact;
    private bool stateFlag2;
    /// <summary>
    /// This flag is set on the first UpdateClosedCompactState call and never cleared. Because of
    /// that, the ListSizeCompact or ListSizeFull state is chosen only once per instance, even if a
    /// new template is applied later.
    /// </summary>
    private bool initialListSizeStateSet;
    /// <summary>
    /// Guards UpdateVisualState, UpdateTopPadding and UpdateTitleBarPadding. Each of them returns
    /// at once while this is false, which is the case from the start of OnApplyTemplate until all
    /// parts have been looked up.
    /// </summary>
    private bool isTemplateApplied;

    /// <summary>
    /// The public identifiers are assigned in the static constructor rather than in field
    /// initializers. Each one is registered there with its default value.
    /// </summary>
    public static readonly DependencyProperty SelectedItemProperty;
    public static readonly DependencyProperty PaneToggleButtonStyleProperty;
    public static readonly DependencyProperty PaneFooterProperty;
    public static readonly DependencyProperty OpenPaneLengthProperty;
    public static readonly DependencyProperty MenuItemsSourceProperty;
    public static readonly DependencyProperty MenuItemContainerStyleSelectorProperty;
    public static readonly DependencyProperty MenuItemContainerStyleProperty;
    public static readonly DependencyProperty IsTitleBarAutoPaddingEnabledProperty;
    public static readonly DependencyProperty IsSettingsVisibleProperty;
    public static readonly DependencyProperty IsPaneToggleButtonVisibleProperty;
    public static readonly DependencyProperty IsPaneOpenProperty;
    public static readonly DependencyProperty HeaderTemplateProperty;
    public static readonly DependencyProperty HeaderProperty;
    public static readonly DependencyProperty FooterMenuItemsSourceProperty;
    public static readonly DependencyProperty MenuItemTemplateSelectorProperty;
    public static readonly DependencyProperty ExpandedModeThresholdWidthProperty;
    public static readonly DependencyProperty MenuItemTemplateProperty;
    public static readonly DependencyProperty CompactPaneLengthProperty;
    public static readonly DependencyProperty CompactModeThresholdWidthProperty;
    public static readonly DependencyProperty AutoSuggestBoxProperty;
    public static readonly DependencyProperty AlwaysShowHeaderProperty;
    /// <summary>
    /// Each private key is paired with the public identifier that follows it. Only code holding the
    /// key can write the value, while the public identifier lets callers read and bind to it.
    /// </summary>
    private static readonly DependencyPropertyKey MenuItemsPropertyKey;
    public static readonly DependencyProperty MenuItemsProperty;
    private static readonly DependencyPropertyKey DisplayModePropertyKey;
    public static readonly DependencyProperty DisplayModeProperty;
    private static readonly DependencyPropertyKey FooterMenuItemsPropertyKey;
    public static readonly DependencyProperty FooterMenuItemsProperty;
    private static readonly DependencyPropertyKey SettingsItemPropertyKey;
    public static readonly DependencyProperty SettingsItemProperty;
    public static readonly DependencyProperty ShoulderNavigationEnabledProperty;
    public static readonly DependencyProperty SelectionFollowsFocusProperty;
    public static readonly DependencyProperty PaneTitleProperty;
    public static readonly DependencyProperty PaneHeaderProperty;
    public static readonly DependencyProperty PaneDisplayModeProperty;
    public static readonly DependencyProperty PaneCustomContentProperty;
    public static readonly DependencyProperty OverflowLabelModeProperty;
    public static readonly DependencyProperty IsPaneVisibleProperty;
    public static readonly DependencyProperty IsBackEnabledProperty;
    public static readonly DependencyProperty IsBackButtonVisibleProperty;
    public static readonly DependencyProperty ContentOverlayProperty;
    private static readonly DependencyPropertyKey TemplateSettingsPropertyKey;
    public static readonly DependencyProperty TemplateSettingsProperty;

    private bool stateFlag3;
    private bool stateFlag4;
    private bool stateFlag5;
    private bool stateFlag6;
    private bool stateFlag7;
    /// <summary>
    /// Records the last visibility decision made by UpdatePaneTitlePlacement for the pane title
    /// holder.
    /// </summary>
    private bool isPaneTitleHidden;

    /// <summary>
    /// Initializes a new instance of the <see cref="NavigationView" /> class.
    /// </summary>
    public NavigationView()
    {
        // TemplateSettings is created before anything else runs, so UpdateTopPadding finds a
        // non-null object once the template is applied.
        TemplateSettings = new NavigationViewTemplateSettings();

        SizeChanged += OnNavigationViewSizeChanged;
        
        // Each instance gets its own collection, set through the read-only key. The registered
        // default is null, and a collection placed in shared metadata would be shared by every
        // NavigationView.
        ObservableCollection<object> a = new ObservableCollection<object>();
        SetValue(MenuItemsPropertyKey, a);
        
        // The footer menu items get a separate collection from the main menu items. Adding an item
        // to one list therefore leaves the other unchanged.
        ObservableCollection<object> b = new ObservableCollection<object>();
        SetValue(FooterMenuItemsPropertyKey, b);
        
        Loaded += OnNavigationViewLoaded;
        Unloaded += OnNavigationViewUnloaded;
    }

    private void OnNavigationViewUnloaded(object sender, RoutedEventArgs e)
    {
    }

    private void OnNavigationViewLoaded(object sender, RoutedEventArgs e)
    {
    }

    private void OnNavigationViewSizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    /// <summary>
    /// Registers every dependency property once per type, before any instance is built. The
    /// defaults given here are what GetValue returns until a value is set locally, by a style or by
    /// a binding.
    /// </summary>
    static NavigationView()
    {
        // Both dimensions are positive infinity.
        infiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
        SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(NavigationView), new PropertyMetadata(null));
        PaneToggleButtonStyleProperty = DependencyProperty.Register("PaneToggleButtonStyle", typeof(Style), typeof(NavigationView), new PropertyMetadata(null));
        PaneFooterProperty = DependencyProperty.Register("PaneFooter", typeof(UIElement), typeof(NavigationView), new PropertyMetadata(null));
        // The numeric defaults are plain doubles in device-independent units: OpenPaneLength 320,
        // ExpandedModeThresholdWidth 1008, CompactPaneLength 48 and CompactModeThresholdWidth 641.
        OpenPaneLengthProperty = DependencyProperty.Register("OpenPaneLength", typeof(double), typeof(NavigationView), new PropertyMetadata(320.0));
        MenuItemsSourceProperty = DependencyProperty.Register("MenuItemsSource", typeof(object), typeof(NavigationView), new PropertyMetadata(null));
        MenuItemContainerStyleSelectorProperty = DependencyProperty.Register("MenuItemContainerStyleSelector", typeof(StyleSelector), typeof(NavigationView), new PropertyMetadata(null));
        MenuItemContainerStyleProperty = DependencyProperty.Register("MenuItemContainerStyle", typeof(Style), typeof(NavigationView), new PropertyMetadata(null));
        IsTitleBarAutoPaddingEnabledProperty = DependencyProperty.Register("IsTitleBarAutoPaddingEnabled", typeof(bool), typeof(NavigationView), new PropertyMetadata(true));
        IsSettingsVisibleProperty = DependencyProperty.Register("IsSettingsVisible", typeof(bool), typeof(NavigationView), new PropertyMetadata(true));
        IsPaneToggleButtonVisibleProperty = DependencyProperty.Register("IsPaneToggleButtonVisible", typeof(bool), typeof(NavigationView), new PropertyMetadata(true));
        // IsPaneOpen is registered without a change callback. Its value only affects the title
        // placement when UpdatePaneTitlePlacement next reads it.
        IsPaneOpenProperty = DependencyProperty.Register("IsPaneOpen", typeof(bool), typeof(NavigationView), new PropertyMetadata(false));
        HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(NavigationView), new PropertyMetadata(null));
        HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(NavigationView), new PropertyMetadata(null));
        FooterMenuItemsSourceProperty = DependencyProperty.Register("FooterMenuItemsSource", typeof(object), typeof(NavigationView), new PropertyMetadata(null));
        MenuItemTemplateSelectorProperty = DependencyProperty.Register("MenuItemTemplateSelector", typeof(DataTemplateSelector), typeof(NavigationView), new PropertyMetadata(null));
        ExpandedModeThresholdWidthProperty = DependencyProperty.Register("ExpandedModeThresholdWidth", typeof(double), typeof(NavigationView), new PropertyMetadata(1008.0));
        MenuItemTemplateProperty = DependencyProperty.Register("MenuItemTemplate", typeof(DataTemplate), typeof(NavigationView), new PropertyMetadata(null));
        CompactPaneLengthProperty = DependencyProperty.Register("CompactPaneLength", typeof(double), typeof(NavigationView), new PropertyMetadata(48.0));
        CompactModeThresholdWidthProperty = DependencyProperty.Register("CompactModeThresholdWidth", typeof(double), typeof(NavigationView), new PropertyMetadata(641.0));
        AutoSuggestBoxProperty = DependencyProperty.Register("AutoSuggestBox", typeof(AutoSuggestBox), typeof(NavigationView), new PropertyMetadata(null));
        AlwaysShowHeaderProperty = DependencyProperty.Register("AlwaysShowHeader", typeof(bool), typeof(NavigationView), new PropertyMetadata(false));
        // RegisterReadOnly gives a null default. The constructor replaces that default with a
        // fresh ObservableCollection per instance, so MenuItems is non-null on every constructed
        // control.
        MenuItemsPropertyKey = DependencyProperty.RegisterReadOnly("MenuItems", typeof(IList), typeof(NavigationView), new PropertyMetadata(null));
        MenuItemsProperty = MenuItemsPropertyKey.DependencyProperty;
        // DisplayMode starts as Minimal. Only code holding DisplayModePropertyKey can change it,
        // which here is the internal setter.
        DisplayModePropertyKey = DependencyProperty.RegisterReadOnly("DisplayMode", typeof(NavigationViewDisplayMode), typeof(NavigationView), new PropertyMetadata(NavigationViewDisplayMode.Minimal));
        DisplayModeProperty = DisplayModePropertyKey.DependencyProperty;
        FooterMenuItemsPropertyKey = DependencyProperty.RegisterReadOnly("FooterMenuItems", typeof(IList), typeof(NavigationView), new PropertyMetadata(null));
        FooterMenuItemsProperty = FooterMenuItemsPropertyKey.DependencyProperty;
        SettingsItemPropertyKey = DependencyProperty.RegisterReadOnly("SettingsItem", typeof(object), typeof(NavigationView), new PropertyMetadata(null));
        SettingsItemProperty = SettingsItemPropertyKey.DependencyProperty;
        ShoulderNavigationEnabledProperty = DependencyProperty.Register("ShoulderNavigationEnabled", typeof(NavigationViewShoulderNavigationEnabled), typeof(NavigationView), new PropertyMetadata(NavigationViewShoulderNavigationEnabled.Never));
        SelectionFollowsFocusProperty = DependencyProperty.Register("SelectionFollowsFocus", typeof(NavigationViewSelectionFollowsFocus), typeof(NavigationView), new PropertyMetadata(NavigationViewSelectionFollowsFocus.Disabled));
        PaneTitleProperty = DependencyProperty.Register("PaneTitle", typeof(string), typeof(NavigationView), new PropertyMetadata(null));
        PaneHeaderProperty = DependencyProperty.Register("PaneHeader", typeof(UIElement), typeof(NavigationView), new PropertyMetadata(null));
        // PaneDisplayMode defaults to Auto, which IsTopNavigationView treats as not top, because
        // only Top counts as top.
        PaneDisplayModeProperty = DependencyProperty.Register("PaneDisplayMode", typeof(NavigationViewPaneDisplayMode), typeof(NavigationView), new PropertyMetadata(NavigationViewPaneDisplayMode.Auto));
        PaneCustomContentProperty = DependencyProperty.Register("PaneCustomContent", typeof(UIElement), typeof(NavigationView), new PropertyMetadata(null));
        OverflowLabelModeProperty = DependencyProperty.Register("OverflowLabelMode", typeof(NavigationViewOverflowLabelMode), typeof(NavigationView), new PropertyMetadata(NavigationViewOverflowLabelMode.MoreLabel));
        IsPaneVisibleProperty = DependencyProperty.Register("IsPaneVisible", typeof(bool), typeof(NavigationView), new PropertyMetadata(true));
        IsBackEnabledProperty = DependencyProperty.Register("IsBackEnabled", typeof(bool), typeof(NavigationView), new PropertyMetadata(false));
        IsBackButtonVisibleProperty = DependencyProperty.Register("IsBackButtonVisible", typeof(NavigationViewBackButtonVisible), typeof(NavigationView), new PropertyMetadata(NavigationViewBackButtonVisible.Auto));
        ContentOverlayProperty = DependencyProperty.Register("ContentOverlay", typeof(UIElement), typeof(NavigationView), new PropertyMetadata(null));
        TemplateSettingsPropertyKey = DependencyProperty.RegisterReadOnly("TemplateSettings", typeof(NavigationViewTemplateSettings), typeof(NavigationView), new PropertyMetadata(null));
        TemplateSettingsProperty = TemplateSettingsPropertyKey.DependencyProperty;
        // Overriding the default style key makes WPF look up the implicit style keyed by the
        // NavigationView type instead of the ContentControl style. That style supplies the
        // template whose named parts OnApplyTemplate expects.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationView), new FrameworkPropertyMetadata(typeof(NavigationView)));
    }

    /// <inheritdoc />
    /// <summary>
    /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate.
    /// In simplest terms, this means the method is called just before a UI element displays in an application.
    /// </summary>
    public override void OnApplyTemplate()
    {
        // The flag is cleared first so that the helpers called during part lookup, such as
        // UpdateClosedCompactState, skip their padding and visual-state work until every part is
        // known.
        isTemplateApplied = false;
        base.OnApplyTemplate();
        // GetTemplateChild with `as` yields null for a missing or differently typed part. The
        // Click handler is attached only when a real Button was found.
        togglePaneButton = GetTemplateChild("TogglePaneButton") as Button;
        if (togglePaneButton != null)
        {
            togglePaneButton.Click += OnTogglePaneButtonClick;
        }

        // These four hosts are looked up for the header, custom content and footer, once for the
        // left pane layout and once for the top pane layout.
        paneHeaderContentBorder = GetTemplateChild("PaneHeaderContentBorder") as ContentControl;
        paneCustomContentBorder = GetTemplateChild("PaneCustomContentBorder") as ContentControl;
        footerContentBorder = GetTemplateChild("FooterContentBorder") as ContentControl;
        paneHeaderOnTopPane = GetTemplateChild("PaneHeaderOnTopPane") as ContentControl;
        paneTitleOnTopPane = GetTemplateChild("PaneTitleOnTopPane") as ContentControl;
        paneCustomContentOnTopPane = GetTemplateChild("PaneCustomContentOnTopPane") as ContentControl;
        paneFooterOnTopPane = GetTemplateChild("PaneFooterOnTopPane") as ContentControl;
        // Hooking the split view and calling UpdateClosedCompactState here sets the ClosedCompact
        // and ListSize visual states right away. Its inner UpdateTopPadding and
        // UpdateTitleBarPadding calls return early, because isTemplateApplied is still false at
        // this point.
        rootSplitView = GetTemplateChild("RootSplitView") as SplitView;
        if (rootSplitView != null)
        {
            rootSplitView.PaneClosed += OnSplitViewPaneClosed;
            rootSplitView.PaneClosing += OnSplitViewPaneClosing;
            rootSplitView.PaneOpened += OnSplitViewPaneOpened;
            UpdateClosedCompactState();
        }

        // The title parts must be resolved before UpdatePaneTitlePlacement runs below. That method
        // reads paneTitleHolder, paneTitleTextBlock, paneTitlePresenter, togglePaneButton and
        // paneTitleOnTopPane.
        paneTitleTextBlock = GetTemplateChild("PaneTitleTextBlock") as FrameworkElement;
        paneTitlePresenter = GetTemplateChild("PaneTitlePresenter") as ContentControl;
        paneTitleHolder = GetTemplateChild("PaneTitleHolder") as FrameworkElement;
        if (paneTitleHolder != null)
        {
            paneTitleHolder.SizeChanged += OnPaneTitleHolderSizeChanged;
        }

        // Once all parts are known, the flag is raised and the helpers run in order: title
        // placement, then top padding, then title bar padding, then pane layout. The padding calls
        // that were skipped inside UpdateClosedCompactState now take effect.
        isTemplateApplied = true;
        UpdatePaneTitlePlacement();
        UpdateTopPadding();
        UpdateTitleBarPadding();
        UpdatePaneLayout();
        isTemplateApplied = true;
        // The first visual state is applied without transitions, so the initial look appears
        // without animation.
        UpdateVisualState(useTransitions: false);
    }

    /// <summary>
    /// Routes every visual-state request through the isTemplateApplied guard. A derived
    /// ChangeVisualState therefore only runs when the template parts exist.
    /// </summary>
    private void UpdateVisualState(bool useTransitions = true)
    {
        if (!isTemplateApplied)
        {
            return;
        }

        // ChangeVisualState is virtual, so a derived class decides which states to enter. The
        // useTransitions argument is passed through unchanged.
        ChangeVisualState(useTransitions);
    }

    /// <summary>
    /// Updates the visuals of the <see cref="NavigationView" /> to reflect the current state.
    /// Derived classes override this method to apply their visual states.
    /// </summary>
    protected virtual void ChangeVisualState(bool useTransitions)
    {
    }

    #region Properties

    public object SelectedItem
    {
        get
        {
            return GetValue(SelectedItemProperty);
        }
        set
        {
            SetValue(SelectedItemProperty, value);
        }
    }

    public Style PaneToggleButtonStyle
    {
        get
        {
            return (Style)GetValue(PaneToggleButtonStyleProperty);
        }
        set
        {
            SetValue(PaneToggleButtonStyleProperty, value);
        }
    }

    public UIElement PaneFooter
    {
        get
        {
            return (UIElement)GetValue(PaneFooterProperty);
        }
        set
        {
            SetValue(PaneFooterProperty, value);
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

    public object MenuItemsSource
    {
        get
        {
            return GetValue(MenuItemsSourceProperty);
        }
        set
        {
            SetValue(MenuItemsSourceProperty, value);
        }
    }

    public StyleSelector MenuItemContainerStyleSelector
    {
        get
        {
            return (StyleSelector)GetValue(MenuItemContainerStyleSelectorProperty);
        }
        set
        {
            SetValue(MenuItemContainerStyleSelectorProperty, value);
        }
    }

    public Style MenuItemContainerStyle
    {
        get
        {
            return (Style)GetValue(MenuItemContainerStyleProperty);
        }
        set
        {
            SetValue(MenuItemContainerStyleProperty, value);
        }
    }

    public bool IsTitleBarAutoPaddingEnabled
    {
        get
        {
            return (bool)GetValue(IsTitleBarAutoPaddingEnabledProperty);
        }
        set
        {
            SetValue(IsTitleBarAutoPaddingEnabledProperty, value);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the settings button is visible in the <see cref="NavigationView" />.
    /// </summary>
    public bool IsSettingsVisible
    {
        get
        {
            return (bool)GetValue(IsSettingsVisibleProperty);
        }
        set
        {
            SetValue(IsSettingsVisibleProperty, value);
        }
    }

    public bool IsPaneToggleButtonVisible
    {
        get
        {
            return (bool)GetValue(IsPaneToggleButtonVisibleProperty);
        }
        set
        {
            SetValue(IsPaneToggleButtonVisibleProperty, value);
        }
    }

    /// <summary>
    /// Read by UpdatePaneTitlePlacement. With PaneDisplayMode set to LeftMinimal, a false value
    /// hides the pane title holder.
    /// </summary>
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

    public object FooterMenuItemsSource
    {
        get
        {
            return GetValue(FooterMenuItemsSourceProperty);
        }
        set
        {
            SetValue(FooterMenuItemsSourceProperty, value);
        }
    }

    public DataTemplateSelector MenuItemTemplateSelector
    {
        get
        {
            return (DataTemplateSelector)GetValue(MenuItemTemplateSelectorProperty);
        }
        set
        {
            SetValue(MenuItemTemplateSelectorProperty, value);
        }
    }

    public double ExpandedModeThresholdWidth
    {
        get
        {
            return (double)GetValue(ExpandedModeThresholdWidthProperty);
        }
        set
        {
            SetValue(ExpandedModeThresholdWidthProperty, value);
        }
    }

    public DataTemplate MenuItemTemplate
    {
        get
        {
            return (DataTemplate)GetValue(MenuItemTemplateProperty);
        }
        set
        {
            SetValue(MenuItemTemplateProperty, value);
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

    public double CompactModeThresholdWidth
    {
        get
        {
            return (double)GetValue(CompactModeThresholdWidthProperty);
        }
        set
        {
            SetValue(CompactModeThresholdWidthProperty, value);
        }
    }

    /// <summary>
    /// Gets or sets the <see cref="AutoSuggestBox" /> of the <see cref="NavigationView" />.
    /// </summary>
    public AutoSuggestBox AutoSuggestBox
    {
        get
        {
            return (AutoSuggestBox)GetValue(AutoSuggestBoxProperty);
        }
        set
        {
            SetValue(AutoSuggestBoxProperty, value);
        }
    }

    public bool AlwaysShowHeader
    {
        get
        {
            return (bool)GetValue(AlwaysShowHeaderProperty);
        }
        set
        {
            SetValue(AlwaysShowHeaderProperty, value);
        }
    }

    /// <summary>
    /// There is no setter. The list is the collection stored by the constructor through
    /// MenuItemsPropertyKey, so callers fill it in place instead of replacing it.
    /// </summary>
    public IList MenuItems
    {
        get
        {
            return (IList)GetValue(MenuItemsProperty);
        }
    }

    /// <summary>
    /// The internal setter writes through DisplayModePropertyKey, because SetValue on the public
    /// read-only identifier would throw.
    /// </summary>
    public NavigationViewDisplayMode DisplayMode
    {
        get
        {
            return (NavigationViewDisplayMode)GetValue(DisplayModeProperty);
        }
        internal set
        {
            SetValue(DisplayModePropertyKey, value);
        }
    }

    /// <summary>
    /// The internal setter can swap out the collection the constructor created. Code outside the
    /// assembly can only change its contents.
    /// </summary>
    public IList FooterMenuItems
    {
        get
        {
            return (IList)GetValue(FooterMenuItemsProperty);
        }
        internal set
        {
            SetValue(FooterMenuItemsPropertyKey, value);
        }
    }

    public object SettingsItem
    {
        get
        {
            return GetValue(SettingsItemProperty);
        }
        internal set
        {
            SetValue(SettingsItemPropertyKey, value);
        }
    }

    public NavigationViewShoulderNavigationEnabled ShoulderNavigationEnabled
    {
        get
        {
            return (NavigationViewShoulderNavigationEnabled)GetValue(ShoulderNavigationEnabledProperty);
        }
        set
        {
            SetValue(ShoulderNavigationEnabledProperty, value);
        }
    }

    public NavigationViewSelectionFollowsFocus SelectionFollowsFocus
    {
        get
        {
            return (NavigationViewSelectionFollowsFocus)GetValue(SelectionFollowsFocusProperty);
        }
        set
        {
            SetValue(SelectionFollowsFocusProperty, value);
        }
    }

    /// <summary>
    /// A null or empty title counts as length 0 in UpdatePaneTitlePlacement, which always hides the
    /// title holder.
    /// </summary>
    public string PaneTitle
    {
        get
        {
            return (string)GetValue(PaneTitleProperty);
        }
        set
        {
            SetValue(PaneTitleProperty, value);
        }
    }

    public UIElement PaneHeader
    {
        get
        {
            return (UIElement)GetValue(PaneHeaderProperty);
        }
        set
        {
            SetValue(PaneHeaderProperty, value);
        }
    }

    /// <summary>
    /// Compared against Top by IsTopNavigationView, and against LeftMinimal by
    /// UpdatePaneTitlePlacement.
    /// </summary>
    public NavigationViewPaneDisplayMode PaneDisplayMode
    {
        get
        {
            return (NavigationViewPaneDisplayMode)GetValue(PaneDisplayModeProperty);
        }
        set
        {
            SetValue(PaneDisplayModeProperty, value);
        }
    }

    public UIElement PaneCustomContent
    {
        get
        {
            return (UIElement)GetValue(PaneCustomContentProperty);
        }
        set
        {
            SetValue(PaneCustomContentProperty, value);
        }
    }

    public NavigationViewOverflowLabelMode OverflowLabelMode
    {
        get
        {
            return (NavigationViewOverflowLabelMode)GetValue(OverflowLabelModeProperty);
        }
        set
        {
            SetValue(OverflowLabelModeProperty, value);
        }
    }

    public bool IsPaneVisible
    {
        get
        {
            return (bool)GetValue(IsPaneVisibleProperty);
        }
        set
        {
            SetValue(IsPaneVisibleProperty, value);
        }
    }

    public bool IsBackEnabled
    {
        get
        {
            return (bool)GetValue(IsBackEnabledProperty);
        }
        set
        {
            SetValue(IsBackEnabledProperty, value);
        }
    }

    public NavigationViewBackButtonVisible IsBackButtonVisible
    {
        get
        {
            return (NavigationViewBackButtonVisible)GetValue(IsBackButtonVisibleProperty);
        }
        set
        {
            SetValue(IsBackButtonVisibleProperty, value);
        }
    }

    public UIElement ContentOverlay
    {
        get
        {
            return (UIElement)GetValue(ContentOverlayProperty);
        }
        set
        {
            SetValue(ContentOverlayProperty, value);
        }
    }
    /// <summary>
    /// Set once in the constructor through the read-only key. UpdateTopPadding still checks it for
    /// null, because the internal setter can assign any value.
    /// </summary>
    public NavigationViewTemplateSettings TemplateSettings
	{
		get
		{
			return (NavigationViewTemplateSettings)GetValue(TemplateSettingsProperty);
		}
		internal set
		{
			SetValue(TemplateSettingsPropertyKey, value);
		}
	}

    #endregion

	/// <summary>
	/// True only for PaneDisplayMode Top. Auto and every other mode count as not top, whatever the
	/// control's actual width.
	/// </summary>
	private bool IsTopNavigationView
	{
		get
		{
			return this.PaneDisplayMode == NavigationViewPaneDisplayMode.Top;
		}
	}

    /// <summary>
    /// Decides whether the pane title holder is shown, then moves paneTitleTextBlock into whichever
    /// of the three hosts fits the current mode. The method does nothing when the template has no
    /// PaneTitleHolder.
    /// </summary>
    private void UpdatePaneTitlePlacement()
    {
        if (paneTitleHolder != null)
        {
            bool isPaneToggleButtonVisible = IsPaneToggleButtonVisible;
            bool isTopNavigationView = IsTopNavigationView;
            // A null PaneTitle is treated the same as an empty one through the null-conditional
            // and the fallback to 0.
            int length = PaneTitle?.Length ?? 0;
            // Because `&&` binds tighter than `||`, the LeftMinimal test only hides the title when
            // the pane is also closed. For example, with the toggle button hidden, Left mode and a
            // four-character title, every term is false and the holder stays visible. Switching to
            // LeftMinimal with IsPaneOpen false makes the result true.
            isPaneTitleHidden = isPaneToggleButtonVisible || isTopNavigationView || length == 0 || this.PaneDisplayMode == NavigationViewPaneDisplayMode.LeftMinimal && !this.IsPaneOpen;
            // Collapsed rather than Hidden, so a hidden holder takes no layout space.
            paneTitleHolder.Visibility = (isPaneTitleHidden ? Visibility.Collapsed : Visibility.Visible);
            // The moves below only happen when the template has a PaneTitleTextBlock. The
            // visibility decision above applies either way.
            if (paneTitleTextBlock != null)
            {
                // Each Update call returns true only when it newly placed the element, and that
                // short-circuits the later hosts. For a left pane with a visible toggle, the
                // button gets the title. For a left pane with a hidden toggle, the button is
                // cleared and the presenter gets it. For a top pane with a hidden toggle, both are
                // cleared and the top-pane host gets it. For a top pane with a visible toggle, all
                // three are cleared.
                if (!UpdateButtonContent(togglePaneButton, paneTitleTextBlock, isTopNavigationView || !isPaneToggleButtonVisible) && !UpdateHostContent(paneTitlePresenter, paneTitleTextBlock, isTopNavigationView || isPaneToggleButtonVisible))
                {
                    // Reached only when neither the button nor the presenter newly took the
                    // element. The remove flag is false only for a top pane with the toggle button
                    // hidden.
                    UpdateHostContent(paneTitleOnTopPane, paneTitleTextBlock, !isTopNavigationView || isPaneToggleButtonVisible);
                }
            }
        }
    }

    /// <summary>
    /// The condition acts only when a change is needed: it clears the host when it should remove
    /// and the host currently holds the element, or assigns the element when it should add and the
    /// host does not hold it. In every other case, including a null host, it returns false.
    /// </summary>
    private bool UpdateHostContent(ContentControl host, FrameworkElement element, bool remove)
    {
        // The `object` cast makes this a reference comparison with the exact element instance, not
        // a value comparison.
        if (host != null && ((object)host.Content == element) == remove)
        {
            if (remove)
            {
                // Clearing returns false, so the caller keeps trying the next host.
                host.Content = null;
            }
            else
            {
                // Returning true tells UpdatePaneTitlePlacement that the element found a new home,
                // so the remaining hosts are skipped.
                host.Content = element;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Mirrors UpdateHostContent for the toggle button. It returns true only when the element was
    /// newly placed into the button's content, and false when it removed the element or no change
    /// was needed.
    /// </summary>
    private bool UpdateButtonContent(Button button, FrameworkElement element, bool remove)
    {
        if (button != null && ((object)button.Content == element) == remove)
        {
            if (remove)
            {
                button.Content = null;
            }
            else
            {
                button.Content = element;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Derives the closed-compact flag from the split view and then refreshes the paddings, pane
    /// layout and toggle size. OnApplyTemplate calls it once the split view is found, while
    /// isTemplateApplied is still false, so the padding helpers return early on that first call.
    /// </summary>
    private void UpdateClosedCompactState()
    {
        if (rootSplitView != null)
        {
            SplitViewDisplayMode displayMode = rootSplitView.DisplayMode;
            // For example, a closed pane in CompactInline gives true, while a closed pane in
            // Overlay or Inline, or any open pane, gives false.
            isClosedCompact = !rootSplitView.IsPaneOpen && (displayMode == SplitViewDisplayMode.CompactOverlay || displayMode == SplitViewDisplayMode.CompactInline);
            // The state names must match visual states in the control template. Transitions are
            // always requested here, even during OnApplyTemplate.
            VisualStateManager.GoToState(this, isClosedCompact ? "ClosedCompact" : "NotClosedCompact", useTransitions: true);
            // Only the first call enters a ListSize state. Later changes to the closed-compact
            // flag update ClosedCompact or NotClosedCompact but leave ListSize as it was.
            if (!initialListSizeStateSet)
            {
                initialListSizeStateSet = true;
                VisualStateManager.GoToState(this, isClosedCompact ? "ListSizeCompact" : "ListSizeFull", useTransitions: true);
            }

            // These refreshes run after the flag is updated, so they see the new closed-compact
            // value.
            UpdateTopPadding();
            UpdateTitleBarPadding();
            UpdatePaneLayout();
            UpdatePaneToggleSize();
        }
    }

    /// <summary>
    /// Drives TemplateSettings.TopPadding toward a height of 0.0, and only after the template is
    /// applied.
    /// </summary>
    private void UpdateTopPadding()
    {
        if (!isTemplateApplied)
        {
            return;
        }

        double height = 0.0;
        // The 0.1 tolerance avoids writing a value that already matches. For example, a TopPadding
        // of 4 is reset to 0, while 0.05 is left as it is.
        if (TemplateSettings != null && Math.Abs(TemplateSettings.TopPadding - height) > 0.1)
        {
            TemplateSettings.TopPadding = height;
        }
    }

    /// <summary>
    /// After its own template check, this delegates to UpdateTopPadding, so calling both in
    /// sequence sets the same padding twice with the same result.
    /// </summary>
    private void UpdateTitleBarPadding()
    {
        if (!isTemplateApplied)
        {
            return;
        }

        UpdateTopPadding();
    }

    private void UpdatePaneLayout()
    {
    }

    private void UpdatePaneToggleSize()
    {
    }

}

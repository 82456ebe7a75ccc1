/*
 * Defines attached properties that any DependencyObject can carry, each stored through the WPF
 * property system with a static Get and Set pair. Most of them only hold a value for styles and
 * templates to read. Five have change callbacks that act on particular element types. UseAcrylic
 * and IsAcrylic call window and popup helpers when switched on and an OS version check passes,
 * IsTemplateFocusTarget measures an element against its templated parent once it loads, Icon is
 * forwarded to MenuItem.Icon, and PlaceholderText on a PasswordBox hooks PasswordChanged so
 * PasswordLength follows the typed length.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls;

public static class UwpExtensions
{
	/// <summary>
	/// Defaults to false. Only a change to true leads to any call; the callback makes no call on
	/// false, so turning it off does not undo an earlier corner change.
	/// </summary>
	public static readonly DependencyProperty UseAcrylicProperty = DependencyProperty.RegisterAttached("UseAcrylic", typeof(bool), typeof(UwpExtensions), new UIPropertyMetadata(false, OnUseAcrylicPropertyChanged));
    /// <summary>
    /// Defaults to false and follows the same on-only pattern as UseAcrylic, but it is gated by a
    /// fixed version threshold rather than by IsWindows11.
    /// </summary>
    public static readonly DependencyProperty IsAcrylicProperty = DependencyProperty.RegisterAttached("IsAcrylic", typeof(bool), typeof(UwpExtensions), new UIPropertyMetadata(false, OnIsAcrylicPropertyChanged));
    /// <summary>
    /// Has no callback; OpticalMarginAlignment defaults to None, and the next property,
    /// TextLineBounds, defaults to Full.
    /// </summary>
    public static readonly DependencyProperty OpticalMarginAlignmentProperty = DependencyProperty.RegisterAttached("OpticalMarginAlignment", typeof(OpticalMarginAlignment), typeof(UwpExtensions), new UIPropertyMetadata(OpticalMarginAlignment.None));
    public static readonly DependencyProperty TextLineBoundsProperty = DependencyProperty.RegisterAttached("TextLineBounds", typeof(TextLineBounds), typeof(UwpExtensions), new UIPropertyMetadata(TextLineBounds.Full));
    /// <summary>
    /// Every change, including a change to false, attaches a Loaded handler; that handler never
    /// reads this property's value.
    /// </summary>
    public static readonly DependencyProperty IsTemplateFocusTargetProperty = DependencyProperty.RegisterAttached("IsTemplateFocusTarget", typeof(bool), typeof(UwpExtensions), new UIPropertyMetadata(false, OnIsTemplateFocusTargetPropertyChanged));
    /// <summary>
    /// Registered as IconElement, but the callback hands the new value to MenuItem.Icon as a plain
    /// object.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.RegisterAttached("Icon", typeof(IconElement), typeof(UwpExtensions), new UIPropertyMetadata(null, OnIconPropertyChanged));
    public static readonly DependencyProperty BackgroundSizingProperty = DependencyProperty.RegisterAttached("BackgroundSizing", typeof(BackgroundSizing), typeof(UwpExtensions), new PropertyMetadata(BackgroundSizing.InnerBorderEdge));
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(UwpExtensions), new PropertyMetadata(default(CornerRadius)));
    /// <summary>
    /// Defaults to null, so each element reads null until it is given its own collection; no single
    /// default instance is shared between elements.
    /// </summary>
    public static readonly DependencyProperty ContentTransitionsProperty = DependencyProperty.RegisterAttached("ContentTransitions", typeof(TransitionCollection), typeof(UwpExtensions), new PropertyMetadata(null));
    public static readonly DependencyProperty FocusVisualMarginProperty = DependencyProperty.RegisterAttached("FocusVisualMargin", typeof(Thickness), typeof(UwpExtensions), new PropertyMetadata(default(Thickness)));
    public static readonly DependencyProperty UseSystemFocusVisualsProperty = DependencyProperty.RegisterAttached("UseSystemFocusVisuals", typeof(bool), typeof(UwpExtensions), new PropertyMetadata(false));
    /// <summary>
    /// Besides holding the text, switching it between empty and non-empty on a PasswordBox adds or
    /// removes the PasswordChanged listener.
    /// </summary>
    public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.RegisterAttached("PlaceholderText", typeof(string), typeof(UwpExtensions), new UIPropertyMetadata(null, OnPlaceholderTextPropertyChanged));
    /// <summary>
    /// Defaults to 0. It is only written by the PasswordChanged handler, so on a PasswordBox it
    /// stays 0 until PlaceholderText is non-empty and the password then changes.
    /// </summary>
    public static readonly DependencyProperty PasswordLengthProperty = DependencyProperty.RegisterAttached("PasswordLength", typeof(int), typeof(UwpExtensions), new UIPropertyMetadata(0));
    public static readonly DependencyProperty DescriptionProperty = DependencyProperty.RegisterAttached("Description", typeof(string), typeof(UwpExtensions), new UIPropertyMetadata(null));
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.RegisterAttached("Header", typeof(object), typeof(UwpExtensions), new UIPropertyMetadata(null));
    public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.RegisterAttached("HeaderTemplate", typeof(DataTemplate), typeof(UwpExtensions), new UIPropertyMetadata(null));
    public static readonly DependencyProperty KeyboardAcceleratorPlacementModeProperty = DependencyProperty.RegisterAttached("KeyboardAcceleratorPlacementMode", typeof(KeyboardAcceleratorPlacementMode), typeof(UwpExtensions), new UIPropertyMetadata(KeyboardAcceleratorPlacementMode.Auto));
    public static readonly DependencyProperty CheckStyleProperty = DependencyProperty.RegisterAttached("CheckStyle", typeof(CheckStyle), typeof(UwpExtensions), new UIPropertyMetadata(CheckStyle.Background));
    public static readonly DependencyProperty FocusVisualPrimaryBrushProperty = DependencyProperty.RegisterAttached("FocusVisualPrimaryBrush", typeof(System.Windows.Media.Brush), typeof(UwpExtensions), new UIPropertyMetadata(null));
    public static readonly DependencyProperty FocusVisualPrimaryThicknessProperty = DependencyProperty.RegisterAttached("FocusVisualPrimaryThickness", typeof(Thickness), typeof(UwpExtensions), new UIPropertyMetadata(default(Thickness)));
    public static readonly DependencyProperty FocusVisualSecondaryBrushProperty = DependencyProperty.RegisterAttached("FocusVisualSecondaryBrush", typeof(System.Windows.Media.Brush), typeof(UwpExtensions), new UIPropertyMetadata(null));
    public static readonly DependencyProperty FocusVisualSecondaryThicknessProperty = DependencyProperty.RegisterAttached("FocusVisualSecondaryThickness", typeof(Thickness), typeof(UwpExtensions), new UIPropertyMetadata(default(Thickness)));
    public static readonly DependencyProperty IsAccessKeyScopeProperty = DependencyProperty.RegisterAttached("IsAccessKeyScope", typeof(bool), typeof(UwpExtensions), new UIPropertyMetadata(false));
    public static readonly DependencyProperty IsTemplateKeyTipTargetProperty = DependencyProperty.RegisterAttached("IsTemplateKeyTipTarget", typeof(bool), typeof(UwpExtensions), new UIPropertyMetadata(false));
    public static readonly DependencyProperty IsTextScaleFactorEnabledProperty = DependencyProperty.RegisterAttached("IsTextScaleFactorEnabled", typeof(bool), typeof(UwpExtensions), new UIPropertyMetadata(false));
    
    /// <summary>
    /// True when the major version is above 10, or when it is 10 and the build is at least 22000.
    /// For example, 10.0.19045 gives false and 10.0.22621 gives true. It is evaluated anew on every
    /// read.
    /// </summary>
    public static bool IsWindows11 =>
        Environment.OSVersion.Version.Major > 10 ||
        (Environment.OSVersion.Version.Major == 10 && Environment.OSVersion.Version.Build >= 22000);

    /// <summary>
    /// Unboxes the stored value, and an unset property yields the registered default of false. As
    /// with every accessor here, obj must not be null, or the GetValue call throws.
    /// </summary>
    public static bool GetUseAcrylic(DependencyObject obj) =>
        (bool)obj.GetValue(UseAcrylicProperty);

    public static void SetUseAcrylic(DependencyObject obj, bool value)
    {
        obj.SetValue(UseAcrylicProperty, value);
    }

    /// <summary>
    /// Dispatches on runtime type, and ContextMenu, Popup and Window each request round corners.
    /// Any other element type, a false value, or a failed IsWindows11 check only stores the flag.
    /// </summary>
    private static void OnUseAcrylicPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue && IsWindows11)
        {
            if (d is ContextMenu contextMenu)
                contextMenu.SetRoundedCorner(CornerPreference.Round);
            else if (d is Popup popup)
                popup.SetRoundedCorner(CornerPreference.Round);
            else if (d is Window window)
                window.SetRoundedCorner(CornerPreference.Round);
        }
    }

    public static bool GetIsAcrylic(DependencyObject obj) =>
        (bool)obj.GetValue(IsAcrylicProperty);

    public static void SetIsAcrylic(DependencyObject obj, bool value)
    {
        obj.SetValue(IsAcrylicProperty, value);
    }

    private static void OnIsAcrylicPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Compares all four version parts against 10.0.18363.0, so 10.0.19045.0 qualifies and
        // 10.0.17763.0 does not. Unlike UseAcrylic, this check does not use IsWindows11, so it
        // also fires on qualifying builds below 22000.
        if ((bool)e.NewValue && Environment.OSVersion.Version >= new Version("10.0.18363.0"))
        {
            if (d is Window window)
                window.EnableBlur();
            else if (d is ContextMenu dropMenu)
                dropMenu.EnableBlur();
            else if (d is Popup popup)
                popup.EnableBlur();
        }
    }

    public static OpticalMarginAlignment GetOpticalMarginAlignment(DependencyObject obj)
    {
        return (OpticalMarginAlignment)obj.GetValue(OpticalMarginAlignmentProperty);
    }

    public static void SetOpticalMarginAlignment(DependencyObject obj, OpticalMarginAlignment value)
    {
        obj.SetValue(OpticalMarginAlignmentProperty, value);
    }

    public static TextLineBounds GetTextLineBounds(DependencyObject obj)
    {
        return (TextLineBounds)obj.GetValue(TextLineBoundsProperty);
    }

    public static void SetTextLineBounds(DependencyObject obj, TextLineBounds value)
    {
        obj.SetValue(TextLineBoundsProperty, value);
    }

    public static bool GetIsTemplateFocusTarget(DependencyObject obj) =>
        (bool)obj.GetValue(IsTemplateFocusTargetProperty);

    public static void SetIsTemplateFocusTarget(DependencyObject obj, bool value)
    {
        obj.SetValue(IsTemplateFocusTargetProperty, value);
    }

    private static void OnIsTemplateFocusTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is FrameworkElement element)
            element.Loaded += OnFrameworkElementLoaded;
    }

    /// <summary>
    /// Waiting for Loaded means RenderSize and the visual transform come from a laid-out tree.
    /// Before layout, RenderSize is zero and every inset would be wrong.
    /// </summary>
    private static void OnFrameworkElementLoaded(object sender, RoutedEventArgs e)
    {
        var element = sender as FrameworkElement;
        // The handler removes itself on first run, so later Loaded events on the same element,
        // such as after re-parenting, do not measure again.
        element!.Loaded -= OnFrameworkElementLoaded;
        // Only elements built from a control template have a Control as TemplatedParent; for any
        // other element nothing is computed.
        if (element.TemplatedParent is Control templatedParent)
        {
            // The parent rectangle is in the parent's own coordinates, so its Left and Top are 0.
            var parentBounds = new Rect(templatedParent.RenderSize);
            var transform = element.TransformToVisual(templatedParent);
            // Maps the element's box into the parent's coordinate space, so the two rectangles
            // share one origin.
            var elementBounds = transform.TransformBounds(new Rect(element.RenderSize));
            // Each side is the gap between a parent edge and the matching element edge. For
            // example, a 100x40 parent and a 92x32 element at offset (4,4) give an element rect
            // from 4,4 to 96,36 and a thickness of 4,4,4,4. An element that overhangs its parent
            // yields negative sides.
            var thickness = new Thickness(
                elementBounds.Left - parentBounds.Left,
                elementBounds.Top - parentBounds.Top,
                parentBounds.Right - elementBounds.Right,
                parentBounds.Bottom - elementBounds.Bottom);

            ControlHelper.InitFocusVisualStyle(templatedParent, thickness);
        }
    }

    public static IconElement GetIcon(DependencyObject obj) =>
        (IconElement)obj.GetValue(IconProperty);

    public static void SetIcon(DependencyObject obj, IconElement value)
    {
        obj.SetValue(IconProperty, value);
    }

    /// <summary>
    /// Only MenuItem is handled, and null is forwarded too, which sets MenuItem.Icon to null. On
    /// any other type the value is only stored.
    /// </summary>
    private static void OnIconPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MenuItem menuItem)
            menuItem.Icon = e.NewValue;
    }

    /// <summary>
    /// Defaults to InnerBorderEdge and has no callback, so setting it affects only code or
    /// templates that read it.
    /// </summary>
    public static BackgroundSizing GetBackgroundSizing(DependencyObject obj) =>
        (BackgroundSizing)obj.GetValue(BackgroundSizingProperty);

    public static void SetBackgroundSizing(DependencyObject obj, BackgroundSizing value)
    {
        obj.SetValue(BackgroundSizingProperty, value);
    }

    /// <summary>
    /// default(CornerRadius) has all four radii at zero.
    /// </summary>
    public static CornerRadius GetCornerRadius(DependencyObject obj) =>
        (CornerRadius)obj.GetValue(CornerRadiusProperty);

    public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
    {
        obj.SetValue(CornerRadiusProperty, value);
    }

    public static TransitionCollection GetContentTransitions(DependencyObject obj) =>
        (TransitionCollection)obj.GetValue(ContentTransitionsProperty);

    public static void SetContentTransitions(DependencyObject obj, TransitionCollection value)
    {
        obj.SetValue(ContentTransitionsProperty, value);
    }

    /// <summary>
    /// default(Thickness) is zero on every side.
    /// </summary>
    public static Thickness GetFocusVisualMargin(DependencyObject obj) =>
        (Thickness)obj.GetValue(FocusVisualMarginProperty);

    public static void SetFocusVisualMargin(DependencyObject obj, Thickness value)
    {
        obj.SetValue(FocusVisualMarginProperty, value);
    }

    public static bool GetUseSystemFocusVisuals(DependencyObject obj) =>
        (bool)obj.GetValue(UseSystemFocusVisualsProperty);

    public static void SetUseSystemFocusVisuals(DependencyObject obj, bool value)
    {
        obj.SetValue(UseSystemFocusVisualsProperty, value);
    }

    public static string GetPlaceholderText(DependencyObject obj) =>
        (string)obj.GetValue(PlaceholderTextProperty);

    public static void SetPlaceholderText(DependencyObject obj, string value)
    {
        obj.SetValue(PlaceholderTextProperty, value);
    }

    /// <summary>
    /// Targets that are not a PasswordBox only store the text. Null and empty both count as empty
    /// through IsNullOrEmpty and detach the listener.
    /// </summary>
    private static void OnPlaceholderTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PasswordBox passwordBox)
        {
            if (!string.IsNullOrEmpty((string)e.NewValue))
                passwordBox.PasswordChanged += OnPasswordBoxPasswordChanged;
            else
                passwordBox.PasswordChanged -= OnPasswordBoxPasswordChanged;
        }
    }

    /// <summary>
    /// sender is the PasswordBox the handler was attached to, because the only place that adds this
    /// handler is the PlaceholderText callback.
    /// </summary>
    private static void OnPasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
    {
        var passwordBox = sender as PasswordBox;
        // The using block disposes the SecureString once its Length has been read; the characters
        // themselves are never read here.
        using (SecureString secureString = passwordBox.SecurePassword)
        {
            // Length counts characters, so typing "abc" stores 3 and clearing the box stores 0.
            SetPasswordLength(passwordBox, secureString.Length);
        }
    }

    public static int GetPasswordLength(DependencyObject element) => (int)element.GetValue(PasswordLengthProperty);

    public static void SetPasswordLength(DependencyObject element, int value)
    {
        element.SetValue(PasswordLengthProperty, value);
    }

    public static string GetDescription(DependencyObject element) => (string)element.GetValue(DescriptionProperty);

    public static void SetDescription(DependencyObject element, string value)
    {
        element.SetValue(DescriptionProperty, value);
    }

    /// <summary>
    /// No cast is needed because Header is registered as object; it defaults to null.
    /// </summary>
    public static object GetHeader(DependencyObject element) => element.GetValue(HeaderProperty);

    public static void SetHeader(DependencyObject element, object value)
    {
        element.SetValue(HeaderProperty, value);
    }

    public static DataTemplate GetHeaderTemplate(DependencyObject element) => (DataTemplate)element.GetValue(HeaderTemplateProperty);

    public static void SetHeaderTemplate(DependencyObject element, DataTemplate value)
    {
        element.SetValue(HeaderTemplateProperty, value);
    }

    /// <summary>
    /// Uses an enum unboxing cast, and an unset property returns Auto, the registered default.
    /// </summary>
    public static KeyboardAcceleratorPlacementMode GetKeyboardAcceleratorPlacementMode(DependencyObject element) => (KeyboardAcceleratorPlacementMode)element.GetValue(KeyboardAcceleratorPlacementModeProperty);

    public static void SetKeyboardAcceleratorPlacementMode(DependencyObject element, KeyboardAcceleratorPlacementMode value)
    {
        element.SetValue(KeyboardAcceleratorPlacementModeProperty, value);
    }

    /// <summary>
    /// An unset property returns Background, the registered default.
    /// </summary>
    public static CheckStyle GetCheckStyle(DependencyObject element) => (CheckStyle)element.GetValue(CheckStyleProperty);

    public static void SetCheckStyle(DependencyObject element, CheckStyle value)
    {
        element.SetValue(CheckStyleProperty, value);
    }

    /// <summary>
    /// Both focus brush properties default to null, so anything that reads them must cope with a
    /// missing brush.
    /// </summary>
    public static System.Windows.Media.Brush GetFocusVisualPrimaryBrush(DependencyObject element) => (System.Windows.Media.Brush)element.GetValue(FocusVisualPrimaryBrushProperty);

    public static void SetFocusVisualPrimaryBrush(DependencyObject element, System.Windows.Media.Brush value)
    {
        element.SetValue(FocusVisualPrimaryBrushProperty, value);
    }

    /// <summary>
    /// Both focus thickness properties default to zero on every side.
    /// </summary>
    public static Thickness GetFocusVisualPrimaryThickness(DependencyObject element) => (Thickness)element.GetValue(FocusVisualPrimaryThicknessProperty);

    public static void SetFocusVisualPrimaryThickness(DependencyObject element, Thickness value)
    {
        element.SetValue(FocusVisualPrimaryThicknessProperty, value);
    }

    public static System.Windows.Media.Brush GetFocusVisualSecondaryBrush(DependencyObject element) => (System.Windows.Media.Brush)element.GetValue(FocusVisualSecondaryBrushProperty);

    public static void SetFocusVisualSecondaryBrush(DependencyObject element, System.Windows.Media.Brush value)
    {
        element.SetValue(FocusVisualSecondaryBrushProperty, value);
    }

    public static Thickness GetFocusVisualSecondaryThickness(DependencyObject element) => (Thickness)element.GetValue(FocusVisualSecondaryThicknessProperty);

    public static void SetFocusVisualSecondaryThickness(DependencyObject element, Thickness value)
    {
        element.SetValue(FocusVisualSecondaryThicknessProperty, value);
    }

    /// <summary>
    /// IsAccessKeyScope, IsTemplateKeyTipTarget and IsTextScaleFactorEnabled all default to false
    /// and have no callback, so setting them triggers nothing in this class.
    /// </summary>
    public static bool GetIsAccessKeyScope(DependencyObject element) => (bool)element.GetValue(IsAccessKeyScopeProperty);

    public static void SetIsAccessKeyScope(DependencyObject element, bool value)
    {
        element.SetValue(IsAccessKeyScopeProperty, value);
    }

    public static bool GetIsTemplateKeyTipTarget(DependencyObject element) => (bool)element.GetValue(IsTemplateKeyTipTargetProperty);

    public static void SetIsTemplateKeyTipTarget(DependencyObject element, bool value)
    {
        element.SetValue(IsTemplateKeyTipTargetProperty, value);
    }
    
    /// <summary>
    /// An unset property returns false, the registered default.
    /// </summary>
    public static bool GetIsTextScaleFactorEnabled(DependencyObject element) => (bool)element.GetValue(IsTextScaleFactorEnabledProperty);

    public static void SetIsTextScaleFactorEnabled(DependencyObject element, bool value)
    {
        element.SetValue(IsTextScaleFactorEnabledProperty, value);
    }
}

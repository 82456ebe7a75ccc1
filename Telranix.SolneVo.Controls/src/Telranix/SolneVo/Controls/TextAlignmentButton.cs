/*
 * A button that steps a nullable text alignment through Left, Center, Right and Justify on each
 * click and shows an icon matching the current value. A click runs OnCycle before the base click
 * handling, so Click handlers and commands already see the new Value. Every change of Value,
 * whether from a click, code or a binding, goes through the static change callback. That callback
 * first refreshes the read-only SelectionIcon from the per-alignment icon properties and then
 * raises ValueChanged. The icon is also refreshed when the template is applied; setting an icon
 * property on its own does not refresh SelectionIcon until Value changes or the template is
 * applied again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
  public class TextAlignmentButton : ButtonBase
  {
    #region Value

    /// <summary>
    /// Defaults to null, which UpdateSelectionIcon shows as the indeterminate icon and OnCycle
    /// treats as a start at Left. Assigning a value equal to the current one triggers no callback,
    /// so no ValueChanged is raised.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(TextAlignment?), typeof(TextAlignmentButton), new PropertyMetadata(null, OnValueChanged));

    /// <summary>
    /// Raised only from the virtual OnValueChanged, after SelectionIcon has already been updated,
    /// so handlers see the matching icon.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<TextAlignment?> ValueChanged;

    public TextAlignment? Value
    {
      get => (TextAlignment?)GetValue(ValueProperty);
      set => SetValue(ValueProperty, value);
    }

    /// <summary>
    /// WPF calls this on each effective change of Value; it updates the icon before forwarding old
    /// and new values to the instance method, so the icon is never stale when the event fires.
    /// </summary>
    private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      var target = (TextAlignmentButton)obj;
      target.UpdateSelectionIcon();
      target.OnValueChanged((TextAlignment?)args.OldValue, (TextAlignment?)args.NewValue);
    }

    /// <summary>
    /// An override that skips this base call suppresses the ValueChanged event.
    /// </summary>
    protected virtual void OnValueChanged(TextAlignment? oldValue, TextAlignment? newValue)
    {
      ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<TextAlignment?>(oldValue, newValue));
    }

    #endregion

    public TextAlignmentButton()
    {
      ControlHelper.InitFocusVisualStyle(this, default);
    }

    static TextAlignmentButton()
    {
      // Points default style lookup at this type and makes content default to top-left alignment
      // instead of the base defaults.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(TextAlignmentButton), new FrameworkPropertyMetadata(typeof(TextAlignmentButton)));
      HorizontalContentAlignmentProperty.OverrideMetadata(typeof(TextAlignmentButton), new FrameworkPropertyMetadata(HorizontalAlignment.Left));
      VerticalContentAlignmentProperty.OverrideMetadata(typeof(TextAlignmentButton), new FrameworkPropertyMetadata(VerticalAlignment.Top));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Run here as well so a SelectionIcon is assigned even when Value never changes, for example
      // when it stays at its null default.
      UpdateSelectionIcon();
    }

    private void UpdateSelectionIcon()
    {
      switch (Value)
      {
        case TextAlignment.Left:
          SelectionIcon = LeftIcon;
          break;

        case TextAlignment.Right:
          SelectionIcon = RightIcon;
          break;

        case TextAlignment.Center:
          SelectionIcon = CenterIcon;
          break;

        case TextAlignment.Justify:
          SelectionIcon = JustifyIcon;
          break;

        // Null lands here and shows IndeterminateIcon, or LeftIcon when that is null; so a null
        // Value with no indeterminate icon looks the same as Left.
        default:
          SelectionIcon = IndeterminateIcon ?? LeftIcon;
          break;
      }
    }

    #region SelectionIconPropertyKey

    /// <summary>
    /// Only this assembly can set the value through the key; within this class UpdateSelectionIcon
    /// is its only writer.
    /// </summary>
    private static readonly DependencyPropertyKey SelectionIconPropertyKey = DependencyProperty.RegisterReadOnly(nameof(SelectionIcon), typeof(IconElement), typeof(TextAlignmentButton), new PropertyMetadata(default));
    public static readonly DependencyProperty SelectionIconProperty = SelectionIconPropertyKey.DependencyProperty;

    public IconElement SelectionIcon
    {
      get => (IconElement)GetValue(SelectionIconProperty);
      internal set => SetValue(SelectionIconPropertyKey, value);
    }

    #endregion

    /// <summary>
    /// Value is advanced before base.OnClick raises Click, so a Click handler that reads Value gets
    /// the new alignment rather than the old one.
    /// </summary>
    protected override void OnClick()
    {
      OnCycle();

      base.OnClick();
    }

    /// <summary>
    /// Cycle order is Left, Center, Right, Justify, then back to Left; for example, four clicks
    /// starting at Center give Right, Justify, Left and then Center again. A null Value jumps to
    /// Left. Being virtual, a subclass can replace the order, and each assignment goes through the
    /// change callback as usual.
    /// </summary>
    protected internal virtual void OnCycle()
    {
      switch (Value)
      {
        case TextAlignment.Left:
          Value = TextAlignment.Center;
          break;

        case TextAlignment.Center:
          Value = TextAlignment.Right;
          break;

        case TextAlignment.Right:
          Value = TextAlignment.Justify;
          break;

        case TextAlignment.Justify:
          Value = TextAlignment.Left;
          break;

        default:
          Value = TextAlignment.Left;
          break;
      }
    }

    #region BackgroundSizingProperty

    /// <summary>
    /// Defaults to InnerBorderEdge; no code in this class reads it, so any effect on layout comes
    /// from the style or template.
    /// </summary>
    public static readonly DependencyProperty BackgroundSizingProperty = DependencyProperty.Register(nameof(BackgroundSizing), typeof(BackgroundSizing), typeof(TextAlignmentButton), new PropertyMetadata(BackgroundSizing.InnerBorderEdge));

    public BackgroundSizing BackgroundSizing
    {
      get => (BackgroundSizing)GetValue(BackgroundSizingProperty);
      set => SetValue(BackgroundSizingProperty, value);
    }

    #endregion

    #region UseSystemFocusVisualsProperty

    /// <summary>
    /// Defaults to false and is not read by this class; its effect depends on the style or
    /// template.
    /// </summary>
    public static readonly DependencyProperty UseSystemFocusVisualsProperty = DependencyProperty.Register(nameof(UseSystemFocusVisuals), typeof(bool), typeof(TextAlignmentButton), new PropertyMetadata(false));

    public bool UseSystemFocusVisuals
    {
      get => (bool)GetValue(UseSystemFocusVisualsProperty);
      set => SetValue(UseSystemFocusVisualsProperty, value);
    }

    #endregion

    #region FocusVisualMarginProperty

    public static readonly DependencyProperty FocusVisualMarginProperty = DependencyProperty.Register(nameof(FocusVisualMargin), typeof(Thickness), typeof(TextAlignmentButton), new PropertyMetadata(default(Thickness)));

    public Thickness FocusVisualMargin
    {
      get => (Thickness)GetValue(FocusVisualMarginProperty);
      set => SetValue(FocusVisualMarginProperty, value);
    }

    #endregion

    #region CornerRadiusProperty

    /// <summary>
    /// The validate callback rejects any CornerRadius for which IsValid returns false, so such an
    /// assignment throws an ArgumentException instead of being stored.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(TextAlignmentButton), new PropertyMetadata(default(CornerRadius)), value => ((CornerRadius)value).IsValid());

    public CornerRadius CornerRadius
    {
      get => (CornerRadius)GetValue(CornerRadiusProperty);
      set => SetValue(CornerRadiusProperty, value);
    }

    #endregion

    #region ContentTransitionsProperty

    /// <summary>
    /// Defaults to null; stored only for the template to use, as this class never reads it.
    /// </summary>
    public static readonly DependencyProperty ContentTransitionsProperty = DependencyProperty.Register(nameof(ContentTransitions), typeof(TransitionCollection), typeof(TextAlignmentButton), new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the TransitionCollection that defines the appearance of 
    /// a TextAlignmentButton's content when the content changes. 
    /// </summary>
    public TransitionCollection ContentTransitions
    {
      get => (TransitionCollection)GetValue(ContentTransitionsProperty);
      set => SetValue(ContentTransitionsProperty, value);
    }

    #endregion

    #region LeftIconProperty

    /// <summary>
    /// Copied into SelectionIcon only when Value is Left, or when Value is null and
    /// IndeterminateIcon is null; a null LeftIcon leaves SelectionIcon null in those cases.
    /// </summary>
    public static readonly DependencyProperty LeftIconProperty = DependencyProperty.Register(nameof(LeftIcon), typeof(IconElement), typeof(TextAlignmentButton), new PropertyMetadata(null));

    public IconElement LeftIcon
    {
      get => (IconElement)GetValue(LeftIconProperty);
      set => SetValue(LeftIconProperty, value);
    }

    #endregion

    #region RightIconProperty

    /// <summary>
    /// Copied into SelectionIcon only when Value is Right; if left null, SelectionIcon becomes null
    /// for that alignment.
    /// </summary>
    public static readonly DependencyProperty RightIconProperty = DependencyProperty.Register(nameof(RightIcon), typeof(IconElement), typeof(TextAlignmentButton), new PropertyMetadata(null));

    public IconElement RightIcon
    {
      get => (IconElement)GetValue(RightIconProperty);
      set => SetValue(RightIconProperty, value);
    }

    #endregion

    #region CenterIconProperty

    /// <summary>
    /// Copied into SelectionIcon only when Value is Center; if left null, SelectionIcon becomes
    /// null for that alignment.
    /// </summary>
    public static readonly DependencyProperty CenterIconProperty = DependencyProperty.Register(nameof(CenterIcon), typeof(IconElement), typeof(TextAlignmentButton), new PropertyMetadata(null));

    public IconElement CenterIcon
    {
      get => (IconElement)GetValue(CenterIconProperty);
      set => SetValue(CenterIconProperty, value);
    }

    #endregion

    #region JustifyIconProperty

    /// <summary>
    /// Copied into SelectionIcon only when Value is Justify; if left null, SelectionIcon becomes
    /// null for that alignment.
    /// </summary>
    public static readonly DependencyProperty JustifyIconProperty = DependencyProperty.Register(nameof(JustifyIcon), typeof(IconElement), typeof(TextAlignmentButton), new PropertyMetadata(null));

    public IconElement JustifyIcon
    {
      get => (IconElement)GetValue(JustifyIconProperty);
      set => SetValue(JustifyIconProperty, value);
    }

    #endregion

    #region IndeterminateIconProperty

    /// <summary>
    /// When this is null, the indeterminate state borrows LeftIcon instead.
    /// </summary>
    public static readonly DependencyProperty IndeterminateIconProperty = DependencyProperty.Register(nameof(IndeterminateIcon), typeof(IconElement), typeof(TextAlignmentButton), new PropertyMetadata(null));

    /// <summary>
    /// Icon displayed when no alignment is set.
    /// </summary>
    public IconElement IndeterminateIcon
    {
      get => (IconElement)GetValue(IndeterminateIconProperty);
      set => SetValue(IndeterminateIconProperty, value);
    }

    #endregion
  }
}

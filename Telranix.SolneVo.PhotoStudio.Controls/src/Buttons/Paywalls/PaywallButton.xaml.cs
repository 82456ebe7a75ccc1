using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons.Paywalls;

public partial class PaywallButton : Button
{
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(CommonSvgIconType?), typeof(PaywallButton));
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(PaywallButton));

    public CommonSvgIconType? Icon
    {
        get => (CommonSvgIconType?)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// Looked up lazily on the first press, when the template has surely been applied.
    /// </summary>
    private FrameworkElement? _pressedFrameworkElement;
    private readonly DoubleAnimation _pressedAnimation;
    public PaywallButton()
    {
        InitializeComponent();

        // The animation runs over 300 ms, from 35 up to the button's own width.
        _pressedAnimation = new DoubleAnimation
        {
            Duration = TimeSpan.FromMilliseconds(300),
            From = 35
        };
    }

    /// <summary>
    /// Handling the preview event starts the animation before the Button's own click handling.
    /// </summary>
    private void OnThisPreviewMouseLeftButtonDown(object d, MouseButtonEventArgs e)
    {
        // The template must contain a FrameworkElement named PART_PressedAnimation. Otherwise the
        // lookup yields null and BeginAnimation throws.
        _pressedFrameworkElement ??= (FrameworkElement)GetTemplateChild("PART_PressedAnimation");

        // Something could have modified the value, so we should ensure that "To" is always set like this.
        // "From" doesn't change, so it is only set once (thus we set it in the ctor)
        _pressedAnimation.To ??= ((FrameworkElement)d).ActualWidth;

        // Animating Width on the template part leaves the button's own size unchanged.
        _pressedFrameworkElement.BeginAnimation(WidthProperty, _pressedAnimation);
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons.Options;

/// <summary>
/// Interaction logic for OptionsButton.xaml
/// </summary>
public partial class OptionsButton : Button
{
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(OptionsButton));
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
    
    /// <summary>
    /// Looked up lazily on the first press, once the template exists.
    /// </summary>
    private FrameworkElement? _pressedFrameworkElement;
    private readonly DoubleAnimation _pressedAnimation;
    public OptionsButton()
    {
        InitializeComponent();

        // The animation grows from 40 to the target width over 300 ms.
        _pressedAnimation = new DoubleAnimation
        {
            Duration = TimeSpan.FromMilliseconds(300),
            From = 40
        };
    }

    /// <summary>
    /// The template must contain a FrameworkElement named PART_PressedAnimation, or BeginAnimation
    /// throws.
    /// </summary>
    private void OnThisPreviewMouseLeftButtonDown(object d, MouseButtonEventArgs e)
    {
        _pressedFrameworkElement ??= (FrameworkElement)GetTemplateChild("PART_PressedAnimation");

        // Something could have modified the value, so we should ensure that "To" is always set like this.
        // "From" doesn't change, so it is only set once (thus we set it in the ctor)
        _pressedAnimation.To ??= ((FrameworkElement)d).ActualWidth - 2;

        _pressedFrameworkElement.BeginAnimation(WidthProperty, _pressedAnimation);
    }
}

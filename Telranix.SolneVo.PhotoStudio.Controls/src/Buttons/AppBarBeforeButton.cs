/*
 * A button that drives a before/after comparison mode. While it is pressed, Mode becomes Before;
 * on release, or on mouse leave when ClickMode is Release, Mode returns to After. The pressed
 * state is watched through a value-changed subscription on IsPressed, made in OnApplyTemplate.
 * Every Mode change flows through ModePropertyChanged into OnModeChanged, which records the latest
 * layout mode in LastMode and raises ModeChanged. OnCycleMode steps through the four layout modes,
 * and from Before or After it restores LastMode.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons;

public class AppBarBeforeButton : Button
{
    /// <summary>
    /// LastMode is read-only from outside; only this key can write it. Its default,
    /// BeforeAfterLeftRight, is what OnCycleMode restores from Before or After if no layout mode
    /// has been set yet.
    /// </summary>
    private static readonly DependencyPropertyKey LastModeDependencyPropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(LastMode), typeof(BeforeAfterMode), typeof(AppBarBeforeButton), new PropertyMetadata(BeforeAfterMode.BeforeAfterLeftRight));

    public static readonly DependencyProperty LastModeProperty = LastModeDependencyPropertyKey.DependencyProperty;
    /// <summary>
    /// Mode starts at After, so the first cycle goes to LastMode's default unless a layout mode was
    /// assigned earlier.
    /// </summary>
    public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof(Mode), typeof(BeforeAfterMode), typeof(AppBarBeforeButton), new PropertyMetadata(BeforeAfterMode.After, ModePropertyChanged));

    private DependencyPropertyDescriptor dependencyPropertyDescriptor;
    private EventHandler isPressedChangedHandler;

    static AppBarBeforeButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(AppBarBeforeButton), new FrameworkPropertyMetadata(typeof(AppBarBeforeButton)));
    }

    public AppBarBeforeButton()
    {
        // Descriptor for IsPressed, which lets the button watch its own pressed state without
        // overriding that property's metadata.
        dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ButtonBase.IsPressedProperty, typeof(ButtonBase));
        // Kept in a field so that OnApplyTemplate removes and adds the same handler.
        isPressedChangedHandler = IsPressedChanged;
    }

    private static void TranslateModeCommand(object sender, ExecutedRoutedEventArgs e)
    {
        (sender as AppBarBeforeButton)?.OnCycleMode();
    }

    protected virtual void OnSetMode(BeforeAfterMode mode)
    {
        if (mode != Mode)
        {
            Mode = mode;
        }
    }

    protected virtual void OnCycleMode()
    {
        // Layout modes cycle LeftRight to LeftRightSplit to TopBottom to TopBottomSplit and back
        // to LeftRight; None and unlisted values leave Mode unchanged.
        switch (Mode)
        {
            case BeforeAfterMode.None:
                break;
            case BeforeAfterMode.BeforeAfterLeftRight:
                Mode = BeforeAfterMode.BeforeAfterLeftRightSplit;
                break;
            case BeforeAfterMode.BeforeAfterTopBottom:
                Mode = BeforeAfterMode.BeforeAfterTopBottomSplit;
                break;
            case BeforeAfterMode.BeforeAfterLeftRightSplit:
                Mode = BeforeAfterMode.BeforeAfterTopBottom;
                break;
            case BeforeAfterMode.BeforeAfterTopBottomSplit:
                Mode = BeforeAfterMode.BeforeAfterLeftRight;
                break;
            case BeforeAfterMode.After:
            case BeforeAfterMode.Before:
                // From Before or After, the last layout mode comes back; for example, after
                // TopBottom and a press and release, cycling returns to TopBottom.
                Mode = LastMode;
                break;
            default:
                break;
        }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Removing before adding keeps a single subscription when the template is applied more
        // than once.
        dependencyPropertyDescriptor.RemoveValueChanged(this, isPressedChangedHandler);
        dependencyPropertyDescriptor.AddValueChanged(this, isPressedChangedHandler);
    }

    private static void IsPressedChanged(object sender, EventArgs e)
    {
        if (sender is AppBarBeforeButton button)
        {
            if (button.IsPressed)
            {
                button.OnSetMode(BeforeAfterMode.Before);
            }
            else
            {
                button.OnSetMode(BeforeAfterMode.After);
            }
        }
    }

    protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
    {
        base.OnMouseLeave(e);
        // With ClickMode.Release, leaving the button forces Mode back to After.
        if (ClickMode == ClickMode.Release)
        {
            OnSetMode(BeforeAfterMode.After);
        }
    }

    protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
    {
        base.OnMouseUp(e);
        ReleaseMouseCapture();
    }

    protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
        // Capturing the mouse on press keeps mouse-up delivered to this button even if the pointer
        // has moved off it; OnMouseUp releases the capture.
        CaptureMouse();
    }

    public event RoutedPropertyChangedEventHandler<BeforeAfterMode> ModeChanged;

    public BeforeAfterMode Mode
    {
        get => (BeforeAfterMode)GetValue(ModeProperty);
        set => SetValue(ModeProperty, value);
    }

    private static void ModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((AppBarBeforeButton)d).OnModeChanged((BeforeAfterMode)e.OldValue, (BeforeAfterMode)e.NewValue);
    }

    protected virtual void OnModeChanged(BeforeAfterMode oldValue, BeforeAfterMode newValue)
    {
        // Before and After are transient and are not recorded, so LastMode keeps the most recent
        // other mode, including None.
        if (newValue != BeforeAfterMode.Before && newValue != BeforeAfterMode.After)
        {
            LastMode = Mode;
        }

        ModeChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<BeforeAfterMode>(oldValue, newValue));
    }

    public BeforeAfterMode LastMode
    {
        get => (BeforeAfterMode)GetValue(LastModeProperty);
        internal set => SetValue(LastModeDependencyPropertyKey, value);
    }
}

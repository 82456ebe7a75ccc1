/*
 * Title-bar variant of DropDownButton that adds an icon size, an active flag, and foreground and
 * background brushes for the pressed, inactive and hover states, all as dependency properties. No
 * code in this class reads these values; their effect comes from the style found through the
 * default style key set in the static constructor. Each CLR property is a plain GetValue/SetValue
 * wrapper over its registered field.
 */
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class WindowTitleBarDropDownButton : DropDownButton
    {
        /// <summary>
        /// Defaults to 16 device-independent units when neither a style nor a local value sets it.
        /// </summary>
        public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register($"IconSize", typeof(double), typeof(WindowTitleBarDropDownButton),
                                                                                                 new PropertyMetadata(16d));

        /// <summary>
        /// Defaults to false; nothing here sets it, so the owner of the button must keep it in step
        /// with the window's activation.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register($"IsActive", typeof(bool), typeof(WindowTitleBarDropDownButton),
                                                                                                 new PropertyMetadata(false));

        /// <summary>
        /// All six state brushes default to null, so a style that binds them gets no brush unless
        /// one is supplied.
        /// </summary>
        public static readonly DependencyProperty PressedForegroundProperty = DependencyProperty.Register($"PressedForeground", typeof(Brush), typeof(WindowTitleBarDropDownButton),
                                                                                                           new PropertyMetadata(null));

        public static readonly DependencyProperty PressedBackgroundProperty = DependencyProperty.Register($"PressedBackground", typeof(Brush), typeof(WindowTitleBarDropDownButton),
                                                                                                           new PropertyMetadata(null));

        public static readonly DependencyProperty InactiveForegroundProperty = DependencyProperty.Register($"InactiveForeground", typeof(Brush), typeof(WindowTitleBarDropDownButton),
                                                                                                           new PropertyMetadata(null));

        public static readonly DependencyProperty InactiveBackgroundProperty = DependencyProperty.Register($"InactiveBackground", typeof(Brush), typeof(WindowTitleBarDropDownButton),
                                                                                                           new PropertyMetadata(null));

        public static readonly DependencyProperty HoverForegroundProperty = DependencyProperty.Register($"HoverForeground", typeof(Brush), typeof(WindowTitleBarDropDownButton),
                                                                                                        new PropertyMetadata(null));

        public static readonly DependencyProperty HoverBackgroundProperty = DependencyProperty.Register($"HoverBackground", typeof(Brush), typeof(WindowTitleBarDropDownButton),
                                                                                                        new PropertyMetadata(null));

        /// <summary>
        /// Runs once per type, before any instance exists.
        /// </summary>
        static WindowTitleBarDropDownButton()
        {
            // Makes WPF look up a style keyed to this type instead of the DropDownButton one;
            // without it the base look would apply and the extra properties would have no visible
            // effect.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowTitleBarDropDownButton), new FrameworkPropertyMetadata(typeof(WindowTitleBarDropDownButton)));
        }

        /// <summary>
        /// Bindings, styles and animations write through the dependency property directly and skip
        /// this setter, so logic placed in it would not always run.
        /// </summary>
        public double IconSize
        {
            get
            {
                return (double) GetValue(IconSizeProperty);
            }

            set
            {
                SetValue(IconSizeProperty, value);
            }
        }

        /// <summary>
        /// True and false are the only states; any distinct look is left to the style.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return (bool) GetValue(IsActiveProperty);
            }

            set
            {
                SetValue(IsActiveProperty, value);
            }
        }

        /// <summary>
        /// Reading returns null until a brush is set by a style or a caller.
        /// </summary>
        public Brush PressedForeground
        {
            get
            {
                return (Brush) GetValue(PressedForegroundProperty);
            }

            set
            {
                SetValue(PressedForegroundProperty, value);
            }
        }

        public Brush PressedBackground
        {
            get
            {
                return (Brush) GetValue(PressedBackgroundProperty);
            }

            set
            {
                SetValue(PressedBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Used together with IsActive; this class does not switch brushes itself.
        /// </summary>
        public Brush InactiveForeground
        {
            get
            {
                return (Brush) GetValue(InactiveForegroundProperty);
            }

            set
            {
                SetValue(InactiveForegroundProperty, value);
            }
        }

        public Brush InactiveBackground
        {
            get
            {
                return (Brush) GetValue(InactiveBackgroundProperty);
            }

            set
            {
                SetValue(InactiveBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Hover visuals are left to the style's triggers; nothing here tracks the mouse.
        /// </summary>
        public Brush HoverForeground
        {
            get
            {
                return (Brush) GetValue(HoverForegroundProperty);
            }

            set
            {
                SetValue(HoverForegroundProperty, value);
            }
        }

        public Brush HoverBackground
        {
            get
            {
                return (Brush) GetValue(HoverBackgroundProperty);
            }

            set
            {
                SetValue(HoverBackgroundProperty, value);
            }
        }
    }
}

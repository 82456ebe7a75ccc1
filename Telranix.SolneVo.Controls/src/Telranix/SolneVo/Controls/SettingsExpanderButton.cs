/*
 * A ToggleButton that carries the header, description, right-hand content and expand settings for
 * a settings row as dependency properties, with its own default style key. Nothing in the class
 * reacts to these values, and the checked state and toggling stay ToggleButton's own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
    public class SettingsExpanderButton : ToggleButton
    {
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(SettingsExpanderButton), new PropertyMetadata(null));

        public string Description
        {
            get
            {
                return (string)GetValue(DescriptionProperty);
            }
            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Header, HeaderTemplate and HeaderTemplateSelector form the usual content trio: an object
        /// plus a template or a selector that chooses one. All three start as null.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(SettingsExpanderButton), new PropertyMetadata(null));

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

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(SettingsExpanderButton), new PropertyMetadata(null));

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

        public static readonly DependencyProperty HeaderTemplateSelectorProperty = DependencyProperty.Register("HeaderTemplateSelector", typeof(DataTemplateSelector), typeof(SettingsExpanderButton), new PropertyMetadata(null));

        public DataTemplateSelector HeaderTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)GetValue(HeaderTemplateSelectorProperty);
            }
            set
            {
                SetValue(HeaderTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Typed object, so any content can go here; it is null by default.
        /// </summary>
        public static readonly DependencyProperty RightContentProperty = DependencyProperty.Register("RightContent", typeof(object), typeof(SettingsExpanderButton), new PropertyMetadata(null));

        public object RightContent
        {
            get
            {
                return GetValue(RightContentProperty);
            }
            set
            {
                SetValue(RightContentProperty, value);
            }
        }

        /// <summary>
        /// Defaults to Down, the same as Expander's default. It is only stored, so changing it has
        /// no effect within this class.
        /// </summary>
        public static readonly DependencyProperty ExpandDirectionProperty = DependencyProperty.Register("ExpandDirection", typeof(ExpandDirection), typeof(SettingsExpanderButton), new PropertyMetadata(ExpandDirection.Down));

        public ExpandDirection ExpandDirection
        {
            get
            {
                return (ExpandDirection)GetValue(ExpandDirectionProperty);
            }
            set
            {
                SetValue(ExpandDirectionProperty, value);
            }
        }

        /// <summary>
        /// Defaults to true. The class adds no logic for false, and ToggleButton's own toggling is
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty IsExpandableProperty = DependencyProperty.Register("IsExpandable", typeof(bool), typeof(SettingsExpanderButton), new PropertyMetadata(true));

        public bool IsExpandable
        {
            get
            {
                return (bool)GetValue(IsExpandableProperty);
            }
            set
            {
                SetValue(IsExpandableProperty, value);
            }
        }

        static SettingsExpanderButton()
        {
            // Points the default style key at this type so its own theme style replaces
            // ToggleButton's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SettingsExpanderButton), new FrameworkPropertyMetadata(typeof(SettingsExpanderButton)));
        }
    }
}

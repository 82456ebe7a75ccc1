/*
 * Extends Expander with three extra values, Description, HeaderContent and BadgeText, stored as
 * dependency properties so a template can bind to them. It points its default style key at its own
 * type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class SettingsExpander : Expander
    {
        /// <summary>
        /// All three properties default to null and have no change callbacks. Setting them changes
        /// nothing in this class, only what binds to them.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(SettingsExpander), new PropertyMetadata(null));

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
        /// Typed object, so it can hold a string or any element, unlike Description and BadgeText,
        /// which are strings.
        /// </summary>
        public static readonly DependencyProperty HeaderContentProperty = DependencyProperty.Register("HeaderContent", typeof(object), typeof(SettingsExpander), new PropertyMetadata(null));

        public object HeaderContent
        {
            get
            {
                return GetValue(HeaderContentProperty);
            }
            set
            {
                SetValue(HeaderContentProperty, value);
            }
        }

        public static readonly DependencyProperty BadgeTextProperty = DependencyProperty.Register("BadgeText", typeof(string), typeof(SettingsExpander), new PropertyMetadata(null));

        public string BadgeText
        {
            get
            {
                return (string)GetValue(BadgeTextProperty);
            }
            set
            {
                SetValue(BadgeTextProperty, value);
            }
        }

        static SettingsExpander()
        {
            // Without this override the control would keep Expander's default style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SettingsExpander), new FrameworkPropertyMetadata(typeof(SettingsExpander)));
        }
    }
}

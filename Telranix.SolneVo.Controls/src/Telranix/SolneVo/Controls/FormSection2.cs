/*
 * An Expander that uses a default style keyed to its own type and adds an IsExpandable flag that
 * defaults to true, for styles or bindings to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class FormSection2 : Expander
    {
        public static readonly DependencyProperty IsExpandableProperty = DependencyProperty.Register(nameof(IsExpandable), typeof(bool), typeof(FormSection2), new PropertyMetadata(true));

        /// <summary>
        /// This makes WPF look for a style keyed to FormSection2 instead of using Expander's.
        /// </summary>
        static FormSection2()
        {
            // Forcer la recherche pour DefautStyle
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FormSection2), new FrameworkPropertyMetadata(typeof(FormSection2)));
        }

        public bool IsExpandable
        {
            get { return (bool)GetValue(IsExpandableProperty); }
            set { SetValue(IsExpandableProperty, value); }
        }
    }
}

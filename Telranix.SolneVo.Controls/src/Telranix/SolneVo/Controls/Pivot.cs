/*
 * Specializes TabControl with its own default style key, PivotItem containers, and an
 * IsCollapsable dependency property that is false by default.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Tab control whose items are PivotItems; with IsCollapsable, clicking the selected tab's
    /// header deselects it.
    /// </summary>
    public class Pivot : TabControl
    {
        public static readonly DependencyProperty IsCollapsableProperty = DependencyProperty.Register(
            nameof(IsCollapsable), typeof(bool), typeof(Pivot), new PropertyMetadata(false));

        static Pivot()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Pivot), new FrameworkPropertyMetadata(typeof(Pivot)));
        }

        public bool IsCollapsable
        {
            get => (bool)GetValue(IsCollapsableProperty);
            set => SetValue(IsCollapsableProperty, value);
        }

        /// <summary>
        /// A PivotItem placed directly in Items is used as is; any other item is wrapped in a new
        /// PivotItem by the next override.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is PivotItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PivotItem();
        }
    }
}

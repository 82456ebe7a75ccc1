using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A list of form sections laid out by a <see cref="FormPanel"/>; children marked
    /// <see cref="IsAdvancedProperty"/> are only shown while the panel is expanded.
    /// </summary>
    public class Form : ItemsControl
    {
        public static readonly DependencyProperty IsAdvancedProperty = DependencyProperty.RegisterAttached(
            "IsAdvanced", typeof(bool), typeof(Form),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        static Form()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(Form), new FrameworkPropertyMetadata(
                new ItemsPanelTemplate(new FrameworkElementFactory(typeof(FormPanel)))));
        }

        public static bool GetIsAdvanced(UIElement element)
        {
            return (bool)element.GetValue(IsAdvancedProperty);
        }

        public static void SetIsAdvanced(UIElement element, bool value)
        {
            element.SetValue(IsAdvancedProperty, value);
        }
    }
}

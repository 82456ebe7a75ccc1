/*
 * A radio button group, styled by its own type key and showing a hand cursor, that lays its items
 * out in a single horizontal row.
 */
using Telranix.SolneVo.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class OutlineRadioButtons : RadioButtons
    {
        static OutlineRadioButtons()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OutlineRadioButtons), new FrameworkPropertyMetadata(typeof(OutlineRadioButtons)));
            CursorProperty.OverrideMetadata(typeof(OutlineRadioButtons), new FrameworkPropertyMetadata(Cursors.Hand));
        }

        public OutlineRadioButtons()
        {
            var template = new FrameworkElementFactory(typeof(Telranix.SolneVo.Controls.StackPanel));
            // Spacing follows this control's ColumnSpacing through a string path, so renaming that
            // property breaks the binding without a compile error.
            template.SetBinding(Telranix.SolneVo.Controls.StackPanel.SpacingProperty, new System.Windows.Data.Binding() { Path = new PropertyPath("ColumnSpacing"), Source = this });
            template.SetValue(System.Windows.Controls.StackPanel.OrientationProperty, Orientation.Horizontal);
            // This is a local value, so it outranks any ItemsPanel that a style sets.
            ItemsPanel = new ItemsPanelTemplate(template);
        }
    }
}

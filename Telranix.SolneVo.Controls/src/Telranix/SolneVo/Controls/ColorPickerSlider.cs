/*
 * A WPF slider that carries a ColorChannel dependency property, which defaults to Hue, and takes
 * its look from a theme style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.Controls
{
    public class ColorPickerSlider : Slider
    {
        static ColorPickerSlider()
        {
            // Without this override the control keeps Slider's style key and shows the plain
            // slider template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPickerSlider), new FrameworkPropertyMetadata(typeof(ColorPickerSlider)));
        }

        public ColorPickerSlider()
        {
        }

        /// <summary>
        /// A dependency property, so styles, templates and bindings can set it.
        /// </summary>
        public static readonly DependencyProperty ColorChannelProperty = DependencyProperty.Register("ColorChannel", typeof(ColorPickerHsvChannel), typeof(ColorPickerSlider), new PropertyMetadata(ColorPickerHsvChannel.Hue));
        public ColorPickerHsvChannel ColorChannel
        {
            get => (ColorPickerHsvChannel)GetValue(ColorChannelProperty);
            set => SetValue(ColorChannelProperty, value);
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A colour picker: holds the chosen <see cref="Color"/> and the options of its template
    /// (spectrum, alpha, preview and text inputs); raises ColorChanged when the colour changes.
    /// </summary>
    public class ColorPicker : Control
    {
        /// <summary>
        /// The default is white, and the property binds two-way by default, so a binding on Color
        /// receives the colour picked in the control. OnColorChanged runs only when the new value
        /// differs from the old one.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            nameof(Color), typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorChanged));

        public static readonly DependencyProperty ColorSpectrumComponentsProperty = DependencyProperty.Register(
            nameof(ColorSpectrumComponents), typeof(ColorSpectrumComponents), typeof(ColorPicker), new PropertyMetadata(ColorSpectrumComponents.HueSaturation));

        public static readonly DependencyProperty IsHexInputVisibleProperty = DependencyProperty.Register(
            nameof(IsHexInputVisible), typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));

        public static readonly DependencyProperty IsColorPreviewVisibleProperty = DependencyProperty.Register(
            nameof(IsColorPreviewVisible), typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));

        public static readonly DependencyProperty IsColorChannelTextInputVisibleProperty = DependencyProperty.Register(
            nameof(IsColorChannelTextInputVisible), typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));

        /// <summary>
        /// Alpha is off by default, while the alpha slider and alpha text input default to visible.
        /// Those two visibility flags are separate settings from this one.
        /// </summary>
        public static readonly DependencyProperty IsAlphaEnabledProperty = DependencyProperty.Register(
            nameof(IsAlphaEnabled), typeof(bool), typeof(ColorPicker), new PropertyMetadata(false));

        public static readonly DependencyProperty IsAlphaSliderVisibleProperty = DependencyProperty.Register(
            nameof(IsAlphaSliderVisible), typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));

        public static readonly DependencyProperty IsAlphaTextInputVisibleProperty = DependencyProperty.Register(
            nameof(IsAlphaTextInputVisible), typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        public ColorSpectrumComponents ColorSpectrumComponents { get => (ColorSpectrumComponents)GetValue(ColorSpectrumComponentsProperty); set => SetValue(ColorSpectrumComponentsProperty, value); }

        public bool IsHexInputVisible { get => (bool)GetValue(IsHexInputVisibleProperty); set => SetValue(IsHexInputVisibleProperty, value); }

        public bool IsColorPreviewVisible { get => (bool)GetValue(IsColorPreviewVisibleProperty); set => SetValue(IsColorPreviewVisibleProperty, value); }

        public bool IsColorChannelTextInputVisible { get => (bool)GetValue(IsColorChannelTextInputVisibleProperty); set => SetValue(IsColorChannelTextInputVisibleProperty, value); }

        public bool IsAlphaEnabled { get => (bool)GetValue(IsAlphaEnabledProperty); set => SetValue(IsAlphaEnabledProperty, value); }

        public bool IsAlphaSliderVisible { get => (bool)GetValue(IsAlphaSliderVisibleProperty); set => SetValue(IsAlphaSliderVisibleProperty, value); }

        public bool IsAlphaTextInputVisible { get => (bool)GetValue(IsAlphaTextInputVisibleProperty); set => SetValue(IsAlphaTextInputVisibleProperty, value); }

        /// <summary>
        /// This is raised for every change of Color, whether it comes from a binding, a style, code
        /// or the template's inputs. It is never raised for a set of an equal colour.
        /// </summary>
        public event TypedEventHandler<ColorPicker, ColorChangedEventArgs> ColorChanged;

        /// <summary>
        /// The static callback passes the old and new colours on to the instance event.
        /// </summary>
        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            // The event args carry the colours unboxed, so handlers never see the
            // DependencyPropertyChangedEventArgs.
            picker.ColorChanged?.Invoke(picker, new ColorChangedEventArgs((Color)e.OldValue, (Color)e.NewValue));
        }
    }
}

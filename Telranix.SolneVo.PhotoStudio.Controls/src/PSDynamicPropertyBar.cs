using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Converters;
using Telranix.SolneVo.PhotoStudio.Controls.Sliders;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// This class is dedicated to stylize dynamic property bar specificly for psed
    /// </summary>
    public class PSDynamicPropertyBar : DynamicPropertyBar
    {
        static PSDynamicPropertyBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PSDynamicPropertyBar), new FrameworkPropertyMetadata(typeof(PSDynamicPropertyBar)));
        }

        /// <summary>Override to change the visual appearance of the ColorPicker that represents Color properties.</summary>
        /// <param name="binding">For a brand new editor, the source to bind against.</param>
        /// <param name="color">For a reused editor, the color to use.</param>
        /// <param name="tag">The attribute to use to configure the editor.</param>
        /// <returns>The element to use to represent this property.</returns>
        protected override FrameworkElement CreateColorPickerCore(BindingBase binding, Color? color, object tag, bool alpha = false)
        {
            var colorPicker = new ColorPicker();
            if (alpha)
            {
                colorPicker.OpacitySliderVisibility = Visibility.Visible;
            }
            // A binding wins over a fixed color; with neither, the picker keeps its own default
            // color.
            if (binding != null)
                colorPicker.SetBinding(ColorPicker.ColorProperty, binding);
            else if (color != null)
                colorPicker.Color = color.Value;
            colorPicker.Tag = tag;
            // ColorChanged is attached only after the first SizeChanged; see OnSizeChanged.
            colorPicker.SizeChanged += OnSizeChanged;
            return colorPicker;
        }

        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            var picker = (ColorPicker)sender;
            // Detached at once so the ColorChanged handler is added only once per picker.
            picker.SizeChanged -= OnSizeChanged;

            // We've to wait until our visual has loaded before we can register ourselves for the color change:
            // registering before load would cause the Popup bug in ColorPicker showing up incorrectly
            // Using SizeChanged because for whatever reasons Loaded never fires on colorpickers...
            picker.ColorChanged += PickerColorChanged;
        }

        /// <summary>Override to do release the ColorPicker (disconnects events, releases bindings, etc. For avoiding memory leaks.</summary>
        /// <param name="editor">The object to release.</param>
        protected override void DestroyColorPickerCore(Object editor)
        {
            ColorPicker picker = editor as ColorPicker;
            if (picker != null)
                picker.ColorChanged -= PickerColorChanged;
        }

        private void PickerColorChanged(Object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            ColorPicker picker = (ColorPicker)sender;
            // Turns the dropper off once a color has been picked with it.
            if (picker.IsDropperActive)
                picker.DisableDropper();
            OnPropertyChanged(sender, e.NewValue);
        }

        /// <summary>Override to change the visual appearance of the ColorDropDown editor for Color properties.</summary>
        /// <param name="binding">For a brand new editor, the source to bind against.</param>
        /// <param name="alpha">Whether the editor handles transparency.</param>
        /// <returns>The element to use to represent this property.</returns>
        protected override DropDownButton CreateColorDropDownButton(BindingBase binding, bool alpha = false)
        {
            var control = new PSToolBarColorDropDownButton();
            // Transparency is always enabled here, whatever the alpha argument.
            control.IsAlphaEnabled = true;
            control.SetBinding(PSToolBarColorDropDownButton.ColorProperty, binding);
            return control;
        }

        /// <summary>Override to change the visual appearance of the DropDownButton that represents a property. This one is only called for *new* drop downs
        /// not previously created.</summary>
        /// <param name="propertyName">The name of the property represented by the drop down.</param>
        /// <returns>The element to use to represent this property.</returns>
        protected override DropDownButton CreateDropDownCore(string propertyName)
        {
            // An Opacity property gets a color drop-down with transparency instead of the base
            // drop-down.
            if (propertyName == "Opacity")
            {
                return new PSToolBarColorDropDownButton
                {
                    IsAlphaEnabled = true,
                    Color = System.Windows.Media.Color.FromArgb(1, 0, 0, 0)
                };
            }
            else
            {
                return base.CreateDropDownCore(propertyName);
            }
        }

        /// <summary>Override to change the visual appearance of the LabeledSlider control.</summary>
        /// <param name="binding">For a brand new editor, the source to bind against.</param>
        /// <param name="value">For a reused editor, the double value to use.</param>
        /// <param name="tag">The tag.</param>
        /// <returns>The element to use to represent this property.</returns>
        protected override FrameworkElement CreateSliderCore(BindingBase binding, Double? value, PropertyInfo tag, DynamicPropertyBarEditorAttribute attribute, bool hideLabel = false)
        {
            var control = new Sliders.LabeledToolbarSlider { Width = 242, ValueBoxPlacement = LabelPlacement.Right };
            // Opacity sliders replace their style with the application resource
            // "OpacitySliderStyle", which must exist in Application resources.
            if (tag.Name == "Opacity")
            {
                control.Style = (Style)System.Windows.Application.Current.Resources["OpacitySliderStyle"];
            }

            if (hideLabel)
            {
                control.LabelVisibility = Visibility.Collapsed;
            }
            else
            {
                control.Label = GetLocalizedString(attribute.Header, attribute.StringTable);
            }
            Double scaleRatio = 1;
            // Percent formats ("P...") show the value times 100, so a 0 to 1 property appears as 0
            // to 100 with "%". AutoToolTipFormat must not be null here.
            if (attribute.AutoToolTipFormat.StartsWith("P"))
            {
                scaleRatio = 100;
                control.ValueUnitsDecorator = "%";
            }
            if (attribute.MinValue != null)
                control.SliderMinimum = (Double)(Object)attribute.MinValue * scaleRatio;
            if (attribute.MaxValue != null)
                control.SliderMaximum = (Double)(Object)attribute.MaxValue * scaleRatio;

            if (binding != null)
            {
                // The binding is changed in place, so the source keeps 0 to 1 values and the
                // slider sees 0 to 100.
                if (control.ValueUnitsDecorator == "%")
                {
                    var b = binding as Binding;
                    if (b != null)
                    {
                        b.Converter = new DoubleMultiplyConverter();
                        b.ConverterParameter = scaleRatio;
                    }
                    else
                    {
                        var multi = binding as MultiBinding;
                        if (multi != null)
                        {
                            // For a MultiBinding only a DoublesToDoubleConverter gets the scale;
                            // any other converter is left as is.
                            var doubleConverter = multi.Converter as DoublesToDoubleConverter;
                            if (doubleConverter != null)
                                doubleConverter.ScaleFactor = scaleRatio;
                        }
                    }
                }
                control.SetBinding(Sliders.LabeledToolbarSlider.ValueProperty, binding);
            }

            else if (value != null)
            {
                // A reused editor gets the raw value multiplied, as the binding converter would
                // do.
                control.Value = value.Value * scaleRatio;
            }

            control.Tag = tag;

            // Detached again in DestroySliderCore.
            control.ValueChanged += SliderValueChanged;

            return control;
        }

        /// <summary>Override to release the slider (disconnects events, releases bindings, etc). For
        /// avoiding memory leaks.</summary>
        /// <param name="editor">The object to release.</param>
        protected override void DestroySliderCore(Object editor)
        {
            Sliders.LabeledToolbarSlider slider = editor as Sliders.LabeledToolbarSlider;
            if (slider != null)
                slider.ValueChanged -= SliderValueChanged;
        }

        private void SliderValueChanged(Object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            var sliderCtrl = (Sliders.LabeledToolbarSlider)sender;
            Double scaleRatio = 1;
            // Mirrors CreateSliderCore: a "%" slider shows values times 100, so the value is
            // divided back. A slider at 45 reports 0.45.
            if (sliderCtrl.ValueUnitsDecorator == "%")
            {
                scaleRatio = 100;
            }
            OnPropertyChanged(sender, e.NewValue / scaleRatio);
        }
    }
}

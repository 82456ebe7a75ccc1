using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Telranix.SolneVo.Controls.Effects
{
    /// <summary>
    /// Color spectrum saturation value effect.
    /// </summary>
    public class ColorSpectrumSaturationValueEffect : ShaderEffect
    {
        /// <summary>
        /// Identifies the <see cref="Input"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(ColorSpectrumSaturationValueEffect), 0);

        /// <summary>
        /// Identifies the <see cref="MinValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(ColorSpectrumSaturationValueEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));

        /// <summary>
        /// Identifies the <see cref="MaxValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(ColorSpectrumSaturationValueEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(1)));

        /// <summary>
        /// Identifies the <see cref="MinSaturation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinSaturationProperty = DependencyProperty.Register("MinSaturation", typeof(double), typeof(ColorSpectrumSaturationValueEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2)));

        /// <summary>
        /// Identifies the <see cref="MaxSaturation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxSaturationProperty = DependencyProperty.Register("MaxSaturation", typeof(double), typeof(ColorSpectrumSaturationValueEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(3)));

        /// <summary>
        /// Identifies the <see cref="Hue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue", typeof(double), typeof(ColorSpectrumSaturationValueEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(4)));

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSpectrumSaturationValueEffect"/> class.
        /// </summary>
        public ColorSpectrumSaturationValueEffect()
        {
            // Constant callbacks fire only on change, so the defaults are pushed explicitly after
            // the shader is assigned. Without this the registers would stay unset until a property
            // is first written.
            this.PixelShader = this.GetPixelShader();
            UpdateShaderValue(InputProperty);
            // MinValue, MaxValue, MinSaturation, MaxSaturation and Hue feed registers c0 to c4 in
            // that order. The register layout the .pso expects has to match these indices.
            UpdateShaderValue(MinValueProperty);
            UpdateShaderValue(MaxValueProperty);
            UpdateShaderValue(MinSaturationProperty);
            UpdateShaderValue(MaxSaturationProperty);
            // Hue defaults to 1.0, unlike the minimum bounds, which default to 0.
            UpdateShaderValue(HueProperty);
        }

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> used as the "Input" source in the pixel shader.
        /// </summary>
        /// <value>
        /// The brush used as the "Input" source in the pixel shader. The default value is <c>null</c> (<b>Nothing</b> in Visual Basic).
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Brush Input
        {
            get
            {
                return (Brush)GetValue(InputProperty);
            }

            set
            {
                SetValue(InputProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>
        /// The minimum value. The default value is 0.
        /// </value>
        public double MinValue
        {
            get
            {
                return (double)GetValue(MinValueProperty);
            }

            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>
        /// The maximum value. The default value is 1.
        /// </value>
        public double MaxValue
        {
            get
            {
                return (double)GetValue(MaxValueProperty);
            }

            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum saturation value.
        /// </summary>
        /// <value>
        /// The minimum saturation value. The default value is 0.
        /// </value>
        public double MinSaturation
        {
            get
            {
                return (double)GetValue(MinSaturationProperty);
            }

            set
            {
                SetValue(MinSaturationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum saturation value.
        /// </summary>
        /// <value>
        /// The maximum saturation value. The default value is 1.
        /// </value>
        public double MaxSaturation
        {
            get
            {
                return (double)GetValue(MaxSaturationProperty);
            }

            set
            {
                SetValue(MaxSaturationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the hue value.
        /// </summary>
        /// <value>
        /// The hue value. The default value is 1.
        /// </value>
        public double Hue
        {
            // Hue is sent to register c4 and its default is 1.0.
            get
            {
                return (double)GetValue(HueProperty);
            }

            set
            {
                SetValue(HueProperty, value);
            }
        }

        /// <summary>
        /// Returns the pixel shader.
        /// </summary>
        /// <returns>The pixel shader.</returns>
        public PixelShader GetPixelShader()
        {
            // This absolute pack URI names the assembly Telranix.SolneVo.Controls. The .pso must
            // be built as a resource of that assembly under Effects/, so renaming the assembly or
            // moving the file stops the shader from loading.
            return new PixelShader
            {
                UriSource = new Uri("pack://application:,,,/Telranix.SolneVo.Controls;component/Effects/ColorSpectrumSaturationValue.pso")
            };
        }
    }
}

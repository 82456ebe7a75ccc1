using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using App.Metadata;

namespace Telranix.SolneVo.Controls.Effects
{
    /// <summary>
    /// Color spectrum hue saturation effect.
    /// </summary>
    public class ColorSpectrumHueSaturationEffect : ShaderEffect
    {
        /// <summary>
        /// Identifies the <see cref="Input"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(ColorSpectrumHueSaturationEffect), 0);

        /// <summary>
        /// Identifies the <see cref="MinHue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinHueProperty = DependencyProperty.Register("MinHue", typeof(double), typeof(ColorSpectrumHueSaturationEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));

        /// <summary>
        /// Identifies the <see cref="MaxHue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxHueProperty = DependencyProperty.Register("MaxHue", typeof(double), typeof(ColorSpectrumHueSaturationEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(1)));

        /// <summary>
        /// Identifies the <see cref="MinSaturation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinSaturationProperty = DependencyProperty.Register("MinSaturation", typeof(double), typeof(ColorSpectrumHueSaturationEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2)));

        /// <summary>
        /// Identifies the <see cref="MaxSaturation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxSaturationProperty = DependencyProperty.Register("MaxSaturation", typeof(double), typeof(ColorSpectrumHueSaturationEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(3)));

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(ColorSpectrumHueSaturationEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(4)));

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSpectrumHueSaturationEffect"/> class.
        /// </summary>
        public ColorSpectrumHueSaturationEffect()
        {
            // Constant callbacks fire only when a property changes, so each default is pushed to
            // the shader once it is assigned. Without these calls the registers would not get
            // MinHue 0, MaxHue 1 and the rest until a property is set.
            this.PixelShader = this.GetPixelShader();
            // Index 0 here matches the sampler register that Input was registered with.
            UpdateShaderValue(InputProperty);
            // The numbers given to PixelShaderConstantCallback (0 to 4) are the shader's constant
            // registers c0 to c4. They must line up with the constants the compiled .pso reads, or
            // a value lands in the wrong slot without any error.
            UpdateShaderValue(MinHueProperty);
            UpdateShaderValue(MaxHueProperty);
            UpdateShaderValue(MinSaturationProperty);
            UpdateShaderValue(MaxSaturationProperty);
            // Value goes to c4 and starts at 1, so by default the spectrum is drawn at full value.
            UpdateShaderValue(ValueProperty);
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
        /// Gets or sets the minimum hue value.
        /// </summary>
        /// <value>
        /// The minimum hue value. The default value is 0.
        /// </value>
        public double MinHue
        {
            get
            {
                return (double)GetValue(MinHueProperty);
            }

            set
            {
                SetValue(MinHueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum hue value.
        /// </summary>
        /// <value>
        /// The maximum hue value. The default value is 1.
        /// </value>
        public double MaxHue
        {
            get
            {
                return (double)GetValue(MaxHueProperty);
            }

            set
            {
                SetValue(MaxHueProperty, value);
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
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value. The default value is 1.
        /// </value>
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }

            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Returns the pixel shader.
        /// </summary>
        /// <returns>The pixel shader.</returns>
        public PixelShader GetPixelShader()
        {
            // A new PixelShader is built on every call. The .pso must stay at
            // Effects/ColorSpectrumHueSaturation.pso, because this path is the only link to it.
            return new PixelShader
            {
                UriSource = PackUriBuilder.Get("Effects/ColorSpectrumHueSaturation.pso")
            };
        }
    }
}

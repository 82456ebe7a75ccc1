using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using App.Metadata;

namespace Telranix.SolneVo.Controls.Effects
{
    /// <summary>
    /// Grayscale effect.
    /// </summary>
    public class GrayscaleEffect : ShaderEffect
    {
        /// <summary>
        /// Identifies the <see cref="Input"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(GrayscaleEffect), 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="GrayscaleEffect"/> class.
        /// </summary>
        public GrayscaleEffect()
        {
            // The sampler callback runs only on change, so Input is pushed once, after the shader
            // is assigned, to give register s0 its starting value.
            this.PixelShader = this.GetPixelShader();
            UpdateShaderValue(InputProperty);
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
        /// Returns the pixel shader.
        /// </summary>
        /// <returns>The pixel shader.</returns>
        public PixelShader GetPixelShader()
        {
            // Loaded from Effects/Grayscale.pso. A fresh PixelShader is created on every call.
            return new PixelShader
            {
                UriSource = PackUriBuilder.Get("Effects/Grayscale.pso")
            };
        }
    }
}

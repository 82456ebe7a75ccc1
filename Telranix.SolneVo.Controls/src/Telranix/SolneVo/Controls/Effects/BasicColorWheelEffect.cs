/*
 * Wraps the compiled shader Effects/BasicColorWheel.pso as a WPF effect with three inputs. Input
 * feeds sampler s0, Falloff feeds constant c0 and Opacity feeds c1. The constructor loads the
 * shader and pushes all three current values. After that, each property change writes its new
 * value into its register.
 */
using App.Metadata;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;

namespace Telranix.SolneVo.Controls.Effects
{
	public class BasicColorWheelEffect : ShaderEffect
	{
		public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(BasicColorWheelEffect), 0);

		/// <summary>
		/// Register c1 receives the value as a float; the default is 0.25.
		/// </summary>
		public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(BasicColorWheelEffect), new UIPropertyMetadata(0.25, ShaderEffect.PixelShaderConstantCallback(1)));

		/// <summary>
		/// Its default is the same as AdvancedColorWheelEffect's HueFalloff: four components
		/// mirrored about zero, from -0.0833 to 0.0833.
		/// </summary>
		public static readonly DependencyProperty FalloffProperty = DependencyProperty.Register("Falloff", typeof(Point4D), typeof(BasicColorWheelEffect), new UIPropertyMetadata(new Point4D(-0.083333333333333329, -0.055555555555555552, 0.055555555555555552, 0.083333333333333329), ShaderEffect.PixelShaderConstantCallback(0)));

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

		public double Opacity
		{
			get
			{
				return (double)GetValue(OpacityProperty);
			}
			set
			{
				SetValue(OpacityProperty, value);
			}
		}

		public Point4D Falloff
		{
			get
			{
				return (Point4D)GetValue(FalloffProperty);
			}
			set
			{
				SetValue(FalloffProperty, value);
			}
		}

		public BasicColorWheelEffect()
		{
			// The property callbacks fire only on changes, so these explicit updates are what give
			// the shader its default values.
			base.PixelShader = GetPixelShader();
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(FalloffProperty);
			UpdateShaderValue(OpacityProperty);
		}

		public System.Windows.Media.Effects.PixelShader GetPixelShader()
		{
			// Each call creates a separate PixelShader instance.
			System.Windows.Media.Effects.PixelShader result = new System.Windows.Media.Effects.PixelShader();
			result.UriSource = PackUriBuilder.MakePackUri("Effects/BasicColorWheel.pso");
			return result;
		}
	}
}

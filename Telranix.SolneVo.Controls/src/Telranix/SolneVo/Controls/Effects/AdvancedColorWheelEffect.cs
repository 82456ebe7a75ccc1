/*
 * Wraps a compiled pixel shader, Effects/AdvancedColorWheel.pso, as a WPF effect. Each dependency
 * property is bound to one shader register: Input to sampler s0, HueFalloff to c0,
 * SaturationFalloff to c1, Opacity to c2 and Invert to c3. After construction, changing a property
 * writes its new value into that register through the registered callback.
 */
using App.Metadata;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;

namespace Telranix.SolneVo.Controls.Effects
{
	public class AdvancedColorWheelEffect : ShaderEffect
	{
		public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(AdvancedColorWheelEffect), 0);

		/// <summary>
		/// Doubles reach the register as single-precision floats; Opacity starts at 0.25.
		/// </summary>
		public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(AdvancedColorWheelEffect), new UIPropertyMetadata(0.25, ShaderEffect.PixelShaderConstantCallback(2)));

		public static readonly DependencyProperty InvertProperty = DependencyProperty.Register("Invert", typeof(double), typeof(AdvancedColorWheelEffect), new UIPropertyMetadata(0.0, ShaderEffect.PixelShaderConstantCallback(3)));

		/// <summary>
		/// A Point4D fills all four components of register c0. The default components ascend from
		/// -0.0833 to 0.0833, mirrored about zero.
		/// </summary>
		public static readonly DependencyProperty HueFalloffProperty = DependencyProperty.Register("HueFalloff", typeof(Point4D), typeof(AdvancedColorWheelEffect), new UIPropertyMetadata(new Point4D(-0.083333333333333329, -0.055555555555555552, 0.055555555555555552, 0.083333333333333329), ShaderEffect.PixelShaderConstantCallback(0)));

		/// <summary>
		/// Fills register c1; the default components ascend 0, 0.2, 0.8, 1.0.
		/// </summary>
		public static readonly DependencyProperty SaturationFalloffProperty = DependencyProperty.Register("SaturationFalloff", typeof(Point4D), typeof(AdvancedColorWheelEffect), new UIPropertyMetadata(new Point4D(0.0, 0.2, 0.8, 1.0), ShaderEffect.PixelShaderConstantCallback(1)));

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

		public double Invert
		{
			get
			{
				return (double)GetValue(InvertProperty);
			}
			set
			{
				SetValue(InvertProperty, value);
			}
		}

		public Point4D HueFalloff
		{
			get
			{
				return (Point4D)GetValue(HueFalloffProperty);
			}
			set
			{
				SetValue(HueFalloffProperty, value);
			}
		}

		public Point4D SaturationFalloff
		{
			get
			{
				return (Point4D)GetValue(SaturationFalloffProperty);
			}
			set
			{
				SetValue(SaturationFalloffProperty, value);
			}
		}

		public AdvancedColorWheelEffect()
		{
			// The callbacks run only when a value changes, so these calls push the initial values,
			// defaults included, into the new shader's registers.
			base.PixelShader = GetPixelShader();
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(HueFalloffProperty);
			UpdateShaderValue(SaturationFalloffProperty);
			UpdateShaderValue(OpacityProperty);
			UpdateShaderValue(InvertProperty);
		}

		public System.Windows.Media.Effects.PixelShader GetPixelShader()
		{
			// Builds a new PixelShader on each call, loaded from the pack URI of the compiled
			// .pso.
			System.Windows.Media.Effects.PixelShader result = new System.Windows.Media.Effects.PixelShader();
			result.UriSource = PackUriBuilder.MakePackUri("Effects/AdvancedColorWheel.pso");
			return result;
		}
	}
}

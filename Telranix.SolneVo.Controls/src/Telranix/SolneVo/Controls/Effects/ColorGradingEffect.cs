/*
 * Wraps the compiled shader Effects/ColorGrading.pso, which samples two textures. Input is bound
 * to sampler s0 and Lut to sampler s1. Amount and Size are bound to constants c0 and c1. The
 * constructor sets the shader and pushes all four values. Later property changes reach their
 * registers through the callbacks.
 */
using App.Metadata;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Telranix.SolneVo.Controls.Effects
{
	public class ColorGradingEffect : ShaderEffect
	{
		public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(ColorGradingEffect), 0);

		/// <summary>
		/// A second texture sampled by the shader; unlike Input, it has to be supplied as a Brush
		/// by the caller.
		/// </summary>
		public static readonly DependencyProperty LutProperty = RegisterPixelShaderSamplerProperty("Lut", typeof(ColorGradingEffect), 1);

		/// <summary>
		/// Written to c0 as a float; default 1.0.
		/// </summary>
		public static readonly DependencyProperty AmountProperty = DependencyProperty.Register("Amount", typeof(double), typeof(ColorGradingEffect), new UIPropertyMetadata(1.0, ShaderEffect.PixelShaderConstantCallback(0)));

		/// <summary>
		/// Written to c1 as a float; default 16.0.
		/// </summary>
		public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(ColorGradingEffect), new UIPropertyMetadata(16.0, ShaderEffect.PixelShaderConstantCallback(1)));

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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Brush Lut
		{
			get
			{
				return (Brush)GetValue(LutProperty);
			}
			set
			{
				SetValue(LutProperty, value);
			}
		}

		public double Amount
		{
			get
			{
				return (double)GetValue(AmountProperty);
			}
			set
			{
				SetValue(AmountProperty, value);
			}
		}

		public double Size
		{
			get
			{
				return (double)GetValue(SizeProperty);
			}
			set
			{
				SetValue(SizeProperty, value);
			}
		}

		public ColorGradingEffect()
		{
			// The callbacks do not fire for defaults, so these four calls push the starting values
			// to the shader.
			base.PixelShader = GetPixelShader();
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(LutProperty);
			UpdateShaderValue(AmountProperty);
			UpdateShaderValue(SizeProperty);
		}

		public System.Windows.Media.Effects.PixelShader GetPixelShader()
		{
			// Loaded from the compiled .pso through a pack URI; each call returns a fresh
			// instance.
			System.Windows.Media.Effects.PixelShader result = new System.Windows.Media.Effects.PixelShader();
			result.UriSource = PackUriBuilder.MakePackUri("Effects/ColorGrading.pso");
			return result;
		}
	}
}

/*
 * Holds the settings of a separate luminance and colour denoise on a chained source: lambdas,
 * sigmas, blend weights, an attenuation, an iteration count and four flags exposed as properties.
 * The two constructors differ only in whether luminance and colour share one set of values.
 * DesiredBorder derives padding from the larger lambda. CopyCore carries all twelve fields into
 * copies, so Clone and CloneCurrentValue give a DenoisedBitmap with the same settings.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class DenoisedBitmap : ChainedBitmap
	{
		private double m_lambda;

		private double m_lambdaColor;

		private double m_sigma;

		private double m_sigmaColor;

		private double m_denoise;

		private int m_iterations;

		private double m_blend;

		private double m_blendColor;

		private bool m_bIsPhotoDenoise = false;

		private bool m_bIsPhotoEditor = false;

		private bool m_bIsYUV = false;

		private double m_dAddNoise = 0.0;

		public bool IsPhotoDenoise
		{
			get
			{
				return m_bIsPhotoDenoise;
			}
			set
			{
				m_bIsPhotoDenoise = value;
			}
		}

		public bool IsPhotoEditor
		{
			get
			{
				return m_bIsPhotoEditor;
			}
			set
			{
				m_bIsPhotoEditor = value;
			}
		}

		public bool IsYUV
		{
			get
			{
				return m_bIsYUV;
			}
			set
			{
				m_bIsYUV = value;
			}
		}

		public double AddNoise
		{
			get
			{
				return m_dAddNoise;
			}
			set
			{
				m_dAddNoise = value;
			}
		}

		/// <summary>
		/// The larger lambda is rounded up: lambda 2.3 and lambdaColor 1.0 give 3.
		/// </summary>
		public override int DesiredBorder => (int)System.Math.Ceiling(System.Math.Max(m_lambda, m_lambdaColor));

		/// <summary>
		/// Leaves every numeric setting at zero and every flag false.
		/// </summary>
		protected DenoisedBitmap()
		{
		}

		public DenoisedBitmap(BitmapSource source, double lambda, double sigmaColor, double blend = 1.0, double lambdaAttenuation = 0.25, int iterations = 3)
			: base(source)
		{
			// The chained assignments give luminance and colour the same lambda, blend and sigma,
			// so DesiredBorder here is simply ceil(lambda).
			m_lambda = (m_lambdaColor = lambda);
			m_blend = (m_blendColor = blend);
			m_sigma = (m_sigmaColor = sigmaColor);
			// lambdaAttenuation is stored as m_denoise, defaulting to 0.25.
			m_denoise = lambdaAttenuation;
			m_iterations = iterations;
		}

		public DenoisedBitmap(BitmapSource source, double lambda, double sigma, double blend, double lambdaColor, double sigmaColor, double blendColor, double lambdaAttenuation = 0.25, int iterations = 3)
			: base(source)
		{
			m_lambda = lambda;
			m_lambdaColor = lambdaColor;
			m_blend = blend;
			m_blendColor = blendColor;
			m_sigma = sigma;
			m_sigmaColor = sigmaColor;
			m_denoise = lambdaAttenuation;
			m_iterations = iterations;
		}

		public new DenoisedBitmap Clone()
		{
			// This hides the base Clone so callers get the derived type; the cast throws
			// InvalidCastException if the base returns another type.
			return (DenoisedBitmap)base.Clone();
		}

		public new DenoisedBitmap CloneCurrentValue()
		{
			return (DenoisedBitmap)base.CloneCurrentValue();
		}

		/// <summary>
		/// Copies the denoise settings from the source bitmap.
		/// </summary>
		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
			// The base copy runs first, and the cast throws if sourceBitmap is not a
			// DenoisedBitmap. Any field added to this class must also be copied below, or copies
			// keep their own value instead of the source's.
			DenoisedBitmap denoisedBitmap = (DenoisedBitmap)sourceBitmap;
			m_lambda = denoisedBitmap.m_lambda;
			m_lambdaColor = denoisedBitmap.m_lambdaColor;
			m_sigma = denoisedBitmap.m_sigma;
			m_sigmaColor = denoisedBitmap.m_sigmaColor;
			m_denoise = denoisedBitmap.m_denoise;
			m_iterations = denoisedBitmap.m_iterations;
			m_blend = denoisedBitmap.m_blend;
			m_blendColor = denoisedBitmap.m_blendColor;
			m_bIsPhotoDenoise = denoisedBitmap.m_bIsPhotoDenoise;
			m_bIsPhotoEditor = denoisedBitmap.m_bIsPhotoEditor;
			m_bIsYUV = denoisedBitmap.m_bIsYUV;
			m_dAddNoise = denoisedBitmap.m_dAddNoise;
		}
	}
}

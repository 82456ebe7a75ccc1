using System;

namespace Telranix.SolneVo.Imaging
{
	/// <summary>
	/// For ideal viewing on an sRGB display (see proposed IEC 61966-2-X), the tone reproduction curve for the linear
	/// components should be y'= 1.055 x ^(1/2.4) - 0.055, for 0.0031308 i x; and it should be y'=12.92x for 0 i x 
	/// i 0.0031308. In cases where the image response is actually linear light then the display tone reproduction
	/// curve can be implemented in the display driver by storing linear voltage values for use in 8-, 10-, or
	/// 12-bit yRGB. On the other hand, if the YRGB codes need to be interpreted in a non-color-managed environment,
	/// then yRGB codes should be computed from yRGB' voltage values via the non-linear curve:
	/// sR = 255 * ( 1.055 * r ' ^ ( 1 / 2.4 ) - 0.055 ) 
	/// where r' varies from 0 to 1, and sR varies from 0 to 255. Other color channels (G and B) are treated similarly.
	/// </summary>
	public class dng_function_GammaEncode_sRGB : dng_1d_function
	{
		/// <summary>
		/// A single shared instance, created when the type is first used; the class has no other
		/// fields.
		/// </summary>
		private static dng_1d_function _instance = new dng_function_GammaEncode_sRGB();

		public override double Evaluate(double x)
		{
			// Zero and negative inputs take the linear branch, so Math.Pow never sees a negative
			// base. For example, 0.5 encodes to about 0.735.
			if ( x <= 0.0031308 )
				return (x * 12.92);
			return (1.055 * Math.Pow(x, 1.0 / 2.4) - 0.055);
		}

		public override double EvaluateInverse(double y)
		{
			// 0.040449936 is 0.0031308 × 12.92, the forward breakpoint's output, so both
			// directions switch branch at the same point.
			if ( y <= 0.040449936 )
				return (y * (1.0 / 12.92));
			return (Math.Pow ((y + 0.055) * (1.0 / 1.055), 2.4));
		}

		/// <summary>
		/// Shared instance.
		/// </summary>
		public static dng_1d_function Instance => _instance;
	}
}

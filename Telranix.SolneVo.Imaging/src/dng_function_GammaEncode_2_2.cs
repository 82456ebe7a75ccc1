/*
 * Encodes with exponent 1/2.2 (0.45454545454545453) and replaces the curve near zero with a spline
 * toe that leaves zero at slope 32.
 */
using System;

namespace Telranix.SolneVo.Imaging
{
	/// <summary>
	/// Gamma 2.2 encoding.
	/// </summary>
	/// <seealso cref="dng_1d_function" />
	public class dng_function_GammaEncode_2_2 : dng_1d_function
	{
		private static dng_1d_function _instance = new dng_function_GammaEncode_2_2();

		public override double Evaluate(double x)
		{
			// At 0.0034800731 the toe reaches 0.0763027458 with slope 9.9661890075, which matches
			// x^(1/2.2) there.
			return x <= 0.0034800731
				? dng_spline_solver.EvaluateSplineSegment(x, 0.0, 0.0, 32.0, 0.0034800731, 0.0763027458, 9.9661890075)
				: Math.Pow(x, 0.45454545454545453);
		}

		public override double EvaluateInverse(double y)
        {
            // Values inside the toe are inverted by the base class; all other values use y^2.2.
            return y is > 0.0 and < 0.0763027458 ? base.EvaluateInverse(y) : Math.Pow(y, 2.2);
        }

		/// <summary>
		/// Shared instance.
		/// </summary>
        public static dng_1d_function Instance => _instance;
    }
}

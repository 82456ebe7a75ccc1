/*
 * Encodes with exponent 1/1.8 (0.5555555555555556) and replaces the curve near zero with a spline
 * toe that leaves zero at slope 32.
 */
using System;

namespace Telranix.SolneVo.Imaging
{
	/// <summary>
	/// Gamma 1.8 encoding.
	/// </summary>
	/// <seealso cref="dng_1d_function" />
	public class dng_function_GammaEncode_1_8 : dng_1d_function
	{
		private static dng_1d_function _instance = new dng_function_GammaEncode_1_8();

		public override double Evaluate(double x)
		{
			// The toe ends at 0.00082118790552, where it takes the power curve's value 0.019310851
			// and slope 13.064306598, so the two pieces join smoothly.
			return x <= 0.00082118790552
				? dng_spline_solver.EvaluateSplineSegment(x, 0.0, 0.0, 32.0, 0.00082118790552, 0.019310851, 13.064306598)
				: Math.Pow(x, 0.5555555555555556);
		}

		public override double EvaluateInverse(double y)
        {
            // Values inside the toe are inverted by the base class; all other values use y^1.8.
            return y is > 0.0 and < 0.019310851 ? base.EvaluateInverse(y) : Math.Pow(y, 1.8);
        }

		/// <summary>
		/// Shared instance.
		/// </summary>
        public static dng_1d_function Instance => _instance;
    }
}

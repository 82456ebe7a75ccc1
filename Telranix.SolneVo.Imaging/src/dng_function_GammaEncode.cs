using System;

namespace Telranix.SolneVo.Imaging
{
	/// <summary>
	/// Gamma encoding with a spline toe segment near zero.
	/// </summary>
	public class dng_function_GammaEncode : dng_1d_function
	{
		private readonly double _gammaEncode;

		private readonly double _gammaEncodeEx;

		private readonly double _srcK; private readonly double _srcX; private readonly double _srcS;

		public dng_function_GammaEncode(double gamma)
		{
			if (gamma < 1.0)
			{
				// Gamma must be at least 1 so that the encode exponent 1/gamma is at most 1.
				throw new ArgumentOutOfRangeException("gamma must be >= 1");
			}
            
			_gammaEncode = gamma;
			_gammaEncodeEx = 1.0 / gamma;

			const double toeSlope = 32.0;

			// _srcX is twice the x at which x^(1/gamma - 1) equals 32. Gamma 2.2 gives 0.00348,
			// the constant used in dng_function_GammaEncode_2_2. Gamma 1 has no toe.
			_srcX = _gammaEncode.IsClose(1.0)
				? double.NegativeInfinity
				: Math.Pow(toeSlope, 1.0 / (_gammaEncodeEx - 1.0)) * 2.0;
			// These are the power curve's value and slope at _srcX, passed as the toe's end so the
			// spline meets the curve there.
			_srcK = Math.Pow(_srcX, _gammaEncodeEx);
			_srcS = _gammaEncodeEx * Math.Pow(_srcX, _gammaEncodeEx - 1.0);
		}

		public override bool IsIdentity() => _gammaEncode.IsClose(1.0);

		public override double Evaluate(double x)
		{
			return x <= _srcX
				? dng_spline_solver.EvaluateSplineSegment(x, 0.0, 0.0, 32.0, _srcX, _srcK, _srcS)
				: Math.Pow(x, _gammaEncodeEx);
		}

		public override double EvaluateInverse(double y)
		{
			// The toe is a spline, so Math.Pow would not invert it. Only y strictly between 0 and
			// _srcK uses the base inverse, and zero maps to zero.
			return y is > 0.0 && y < _srcK ? base.EvaluateInverse(y) : Math.Pow(y, _gammaEncode);
		}
	}
}

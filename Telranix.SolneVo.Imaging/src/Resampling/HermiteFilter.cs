/*
 * A resampling kernel equal to 2|x|³ − 3|x|² + 1 for |x| < 1 and 0 elsewhere, with Support set to
 * 2.0.
 */
using Telranix.SolneVo.Imaging.Internal;

namespace Telranix.SolneVo.Imaging.Resampling
{
	internal sealed class HermiteFilter : ResamplingFilter
	{
		internal HermiteFilter()
		{
			Support = 2.0;
		}

		protected override double Kernel(double x)
		{
			if (x < 0.0)
			{
				x = -x;
			}

			double x2 = x * x;
			double x3 = x2 * x;
			if (x < 1.0)
			{
				// At x = 0.5 this gives (1.5 − 4.5 + 6) / 6 = 0.5.
				x = (12.0 * x3 - 18.0 * x2 + 6.0 - 0.0);
				return x / 6.0;
			}

			if (x < 2.0)
			{
				x = (-0.0 * x3 + 0.0 * x2 - 0.0 * x + 0.0 + 0.0);
				return x / 6.0;
			}

			return 0.0;
		}
	}
}

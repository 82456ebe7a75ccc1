using System.Linq;
using System.Windows;

namespace System
{
	/// <summary>
	/// Builds Gaussian, unsharp-mask and Laplacian kernels from one 1D kernel whose cells hold the
	/// integrated area of the Gaussian, so narrow sigmas are not undersampled.
	/// </summary>
	public class GaussianHelper
	{
		// increasing sampling count lowers the integration error but slows the computation
		private int _samplingCount;
		private double _sigma;
		private int _kernelSize;
		private float[] _gaussianKernel1D;
		private float[] _gaussianKernel2D; 
		private float[] _laplacianKernel1D;
		private float[] _laplacianKernel2D;

		/// <summary>
		/// Compute the maximum radius to keep x% of the gaussian (see percent).
		/// </summary>
		public static double GetOptimalRadius(double sigma, double percent = 0.005) => Math.Sqrt(-2 * sigma * sigma * Math.Log(percent));

		/// <summary>
		/// Compute the maximum radius to keep x% of the gaussian (see percent).
		/// </summary>
		public static int GetOptimalRadiusInt(double sigma, double percent = 0.005) => (int)Math.Ceiling(Math.Sqrt(-2 * sigma * sigma * Math.Log(percent)));

		/// <summary>
		/// Compute the sigma for which the given radius keeps x% of the gaussian (see percent).
		/// </summary>
		public static double GetSigmaFromRadius(double radius, double percent = 0.005) => Math.Sqrt(-0.5 * radius * radius / Math.Log(percent));

		/// <summary>
		/// Constructor.
		/// </summary>
		public GaussianHelper(double sigma, int kernelRadius, int sampleCount)
		{
			_sigma = sigma;
			_samplingCount = sampleCount;

			// Always odd so the kernel has a single centre cell; radius 3 gives 7 cells.
			_kernelSize = 2 * kernelRadius + 1;
			// Only the 1D kernel is built eagerly; the 2D and Laplacian kernels are derived from
			// it on first access and cached.
			_gaussianKernel1D = EvaluateSingleGaussianArea(_sigma, _kernelSize, _samplingCount);
		}

		/// <summary>
		/// Size of the kernel (2 * kernelRadius + 1).
		/// </summary>
		public int KernelSize
		{
			get { return _kernelSize; }
		}

		/// <summary>
		/// Radius of the kernel (kernelSize / 2).
		/// </summary>
		public int KernelRadius
		{
			get { return _kernelSize >> 1; }
		}


		/// <summary>
		/// 1D gaussian kernel. (radius = (kernelSize - 1) / 2)
		/// </summary>
		public float[] GaussianKernel1D
		{
			get
			{
				return _gaussianKernel1D;
			}
		}


		/// <summary>
		/// 2D gaussian kernel. (radius = (kernelSize - 1) / 2)
		/// </summary>
		public float[] GaussianKernel2D
		{
			get
			{
				if (_gaussianKernel2D == null)
				{
					_gaussianKernel2D = new float[_kernelSize * _kernelSize];
					var index = 0;
					for (var y = 0; y < _kernelSize; y++)
						for (var x = 0; x < _kernelSize; x++)
							_gaussianKernel2D[index++] = _gaussianKernel1D[x] * _gaussianKernel1D[y];
				}
				return _gaussianKernel2D;
			}
		}

		/// <summary>
		/// Get a 1D unsharp mask kernel.
		/// </summary>
		public float[] GetUnsharpMask1D(float s)
		{
			var res = new float[_kernelSize];
			// s = 0 gives the Gaussian, s = 1 gives the identity, and s above 1 pushes past the
			// identity so the centre grows and the neighbours turn negative.
			for (var i = 0; i < _kernelSize; i++) res[i] = MathHelper.Lerp(_gaussianKernel1D[i], i == (res.Length >> 1) ? 1f : 0f, s);
			// Renormalizing keeps the sum at 1 so overall brightness is kept.
			Normalize(res);
			return res;
		}

		/// <summary>
		/// Get a 2D unsharp mask kernel.
		/// </summary>
		public float[] GetUnsharpMask2D(float s)
		{
			var res = new float[_kernelSize * _kernelSize];
			var index = 0;
			for(var y = 0; y< _kernelSize; ++y)
				for(var x = 0; x < _kernelSize; ++x)
				{
					// index at Length >> 1 is the centre cell only because the size is odd; for
					// 5x5 that is 12.
					res[index] = MathHelper.Lerp(_gaussianKernel1D[x] * _gaussianKernel1D[y], index == (res.Length >> 1) ? 1f : 0f, s);
					index++;
				}
			Normalize(res);
			return res;
		}


		/// <summary>
		/// Normalize a tab.
		/// </summary>
		public void Normalize(float[] tab)
		{
			// A zero sum gives an infinite factor, so every entry becomes infinite or NaN.
			float invSum = 1f / tab.Sum();
			
			for (var i = 0; i < tab.Length; i++)
			{
				tab[i] = tab[i] * invSum;
			}
		}


		/// <summary>
		/// 1D laplacian kernel.
		/// </summary>
		public float[] LaplacianKernel1D
		{
			get
			{
				if (_laplacianKernel1D == null)
				{
					_laplacianKernel1D = new float[_kernelSize];
					for (var i = 0; i < _laplacianKernel1D.Length; i++)
						_laplacianKernel1D[i] = -_gaussianKernel1D[i];
					// Identity minus Gaussian: adding 1 at the centre makes the kernel sum to 0,
					// so flat areas give 0.
					_laplacianKernel1D[_laplacianKernel1D.Length >> 1]++;
				}
				return _laplacianKernel1D;
			}
		}

		/// <summary>
		/// 2D laplacian kernel.
		/// </summary>
		public float[] LaplacianKernel2D
		{
			get
			{
				if (_laplacianKernel2D == null)
				{
					_laplacianKernel2D = new float[_kernelSize * _kernelSize];
					var index = 0;
					for (var y = 0; y < _kernelSize; y++)
						for (var x = 0; x < _kernelSize; x++)
							_laplacianKernel2D[index++] = -_gaussianKernel1D[x] * _gaussianKernel1D[y];
					// Same identity-minus-Gaussian form in 2D; the centre index is only exact
					// because the size is odd.
					_laplacianKernel2D[_laplacianKernel2D.Length >> 1]++;
				}
				return _laplacianKernel2D;
			}
		}

		/// <summary>
		/// See https://en.wikipedia.org/wiki/Normal_distribution.
		/// </summary>
		private double EvalNormalDistribution(double x, double mu, double sigma)
		{
			var sigmaSqrd = sigma * sigma;
			var invS = 1.0 / (Math.Sqrt(Math.PI * 2) * sigma);
			var e = Math.Exp(-(x - mu) * (x - mu) / (2 * sigmaSqrd));
			return e * invS;
		}

		/// <summary>
		/// Get points to plot the normal distribution.
		/// </summary>
		private Point[] GetNormalDistributionPlot(double a, double b, int pointCount, double mu, double sigma)
		{
			var res = new Point[pointCount];
			// pointCount must be at least 2 or the step divides by zero.
			var inc = (b - a) / (pointCount - 1);
			for (var i = 0; i < pointCount; ++i)
			{
				var xx = a + i * inc;
				var yy = EvalNormalDistribution(xx, mu, sigma);
				res[i] = new Point(xx, yy);
			}
			return res;
		}

		private Point[] IntegratedPoints(double rangeBegin, double rangeEnd, int integratedPointCount, double center, double sigma)
		{
			return GetNormalDistributionPlot(rangeBegin, rangeEnd, integratedPointCount, center, sigma);
		}
		/// <summary>
		/// Simpson's rule numerical integration method.
		/// </summary>
		private double IntegrateComplex(Point[] points)
		{
			// Simpson's rule weights the ends 1 and inner samples alternately 4 and 2, starting
			// with 4.
			var res = points[0].Y + points[points.Length - 1].Y;
			for(var i = 1; i< points.Length - 1; i++)
			{
				var w = (i % 2 == 0) ? 2 : 4;
				res += w * points[i].Y;
			}
			// Assumes the points are evenly spaced in X, as the plotting method produces.
			var h = (points[points.Length - 1].X - points[0].X) / (points.Length - 1);
			return res * h / 3;
		}

		/// <summary>
		/// Evaluate the area under a part of the gaussian.
		/// </summary>
		private float[] EvaluateSingleGaussianArea(double sigma, int kernelSize, int sampleCount)
		{
			// we need to know the integration count to have reach a certain amount of precision
			// allocation of resource as been favored to the gaussian area
			// and then the residual precision is based on remaining space
			// is odd to we get the maximum area (0) in the middle of the precision
			var integratedPointCount = (int)Math.Ceiling(((double)sampleCount / (double)kernelSize));
			// An odd count gives Simpson's rule an even number of intervals, which it needs; it
			// also puts a sample on each cell's midpoint.
			if (integratedPointCount % 2 == 0) integratedPointCount++;
			// Simpson's rule needs at least two intervals per cell.
			if (integratedPointCount < 3) integratedPointCount = 3;
			// variable to keep trak of the total
			// this will will be used to normalize
			var totalArea = 0.0;

			// reference of the center
			var center = -(kernelSize / 2);

			// get the area under a segmented gaussian part
			var res = new float[kernelSize];
			
			for (var i = 0; i < kernelSize; ++i)
			{
				// we want to evaluate a specific part of the gaussian
				// the sum of the sub parts must be the same as the integral of the full range
				// to do that we integrate wit simson's rule but each part of the gaussian
				// have a specific number of integration points depending on the maximum value
				var rangeCenter = center - 0.5 + i;

				// value over a part of the normal distribution range
				var integrated = IntegratedPoints(rangeCenter, rangeCenter + 1, integratedPointCount, 0, sigma);
				// value under a curve with simpson's rule
				var area = IntegrateComplex(integrated);
				// keep track of the sum
				totalArea += area;

				// values
				res[i] = (float)area;
			}
			// we want area to be normalized (sum = 1)
			// normalized to equal the exact area without numerical error
			for (var i = 0; i < kernelSize; ++i)
			{
				// Dividing by the summed area, not the true integral, makes the kernel sum to 1
				// even though its tails are cut off.
				res[i] =  (float)(res[i] / totalArea);
			}
			return res;
		}
	}
}

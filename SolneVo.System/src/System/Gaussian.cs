namespace System
{
    /// <summary>
    /// One-dimensional Gaussian function, G(x) = exp(-x² / 2σ²) / (√(2π) σ), and kernels sampled
    /// from it around 0.
    /// </summary>
    public class Gaussian
    {
        private readonly double sigma;
        private readonly double sqrSigma;

        public Gaussian(double sigma)
        {
            this.sigma = sigma;
            sqrSigma = sigma * sigma;
        }

        public double Sigma => sigma;

        public double Function(double x)
        {
            return Math.Exp(x * x / (-2.0 * sqrSigma)) / (Math.Sqrt(2.0 * Math.PI) * sigma);
        }

        /// <summary>
        /// size values of G at -size/2 .. size/2 (size should be odd). With normalize the values
        /// are scaled to sum to 1.
        /// </summary>
        public float[] KernelFloat(int size, bool normalize)
        {
            int r = size / 2;
            double[] values = new double[size];
            double sum = 0.0;
            for (int i = 0; i < size; i++)
            {
                values[i] = Function(i - r);
                sum += values[i];
            }
            return ToFloat(values, normalize ? sum : 1.0);
        }

        /// <summary>
        /// Like KernelFloat with normalize, but each value is the mean of G over its whole pixel
        /// (x - 0.5 .. x + 0.5) rather than its value at the centre, which matters for small sigma.
        /// </summary>
        public float[] KernelFloatPrecise(int size)
        {
            const int samples = 16;
            int r = size / 2;
            double[] values = new double[size];
            double sum = 0.0;
            for (int i = 0; i < size; i++)
            {
                double x0 = i - r - 0.5;
                double value = 0.0;
                for (int s = 0; s < samples; s++)
                {
                    value += Function(x0 + (s + 0.5) / samples);
                }
                values[i] = value / samples;
                sum += values[i];
            }
            return ToFloat(values, sum);
        }

        private static float[] ToFloat(double[] values, double divisor)
        {
            float[] kernel = new float[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                kernel[i] = (float)(values[i] / divisor);
            }
            return kernel;
        }
    }
}

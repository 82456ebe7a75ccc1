/*
 * Fits a least-squares straight line y = a + b·x to paired samples and returns it as a Vector
 * whose X is the intercept a and whose Y is the slope b. Both overloads do two passes: first the
 * means of x and y, then the sums of products of deviations that give the slope.
 */
using System.Windows;

namespace System
{
    public static class SimpleRegression
    {
        /// <summary>
        /// The inputs need equal lengths of at least two. For x = {0,1,2} and y = {1,3,5}, the
        /// means are 1 and 3 and the slope is 4/2 = 2, so the intercept is 3 − 2·1 = 1 and the
        /// result is (1, 2).
        /// </summary>
        public static Vector Fit(double[] x, double[] y)
        {
            if (x.Length != y.Length)
            {
                throw new ArgumentException("VectorsSameLength");
            }
            if (x.Length <= 1)
            {
                throw new ArgumentException(string.Format("ArrayTooSmall", 2));
            }

            double avg_x = 0, avg_y = 0;

            for (int i = 0; i < x.Length; ++i)
            {
                avg_x += x[i];
                avg_y += y[i];
            }

            avg_x /= x.Length;
            avg_y /= y.Length;

            double den = 0;
            double num = 0;

            for (int i = 0; i < x.Length; i++)
            {
                double a = (x[i] - avg_x);
                num += a * (y[i] - avg_y);
                den += a * a;
            }

            // When every x is equal, num and den are both zero, and this double division gives NaN
            // instead of throwing.
            double b = num / den;
            return new Vector(avg_y - b * avg_x, b);
        }

        public static Vector Fit(Point[] p)
        {
            if (p.Length <= 1)
            {
                throw new ArgumentException(string.Format("ArrayTooSmall", 2));
            }

            double avg_x = 0, avg_y = 0;

            for (int i = 0; i < p.Length; ++i)
            {
                avg_x += p[i].X;
                avg_y += p[i].Y;
            }

            avg_x /= p.Length;
            avg_y /= p.Length;

            double den = 0;
            double num = 0;

            for (int i = 0; i < p.Length; i++)
            {
                double a = (p[i].X - avg_x);
                num += a * (p[i].Y - avg_y);
                den += a * a;
            }

            double b = num / den;
            return new Vector(avg_y - b * avg_x, b);
        }
    }
}

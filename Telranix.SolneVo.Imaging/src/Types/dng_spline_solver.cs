using System.Collections.Generic;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Natural cubic spline through a list of control points (C0, C1 and C2 continuous, zero second
    /// derivative at both ends), as the DNG SDK's dng_spline_solver.
    /// </summary>
    public class dng_spline_solver : dng_1d_function
    {
        protected readonly List<double> X = new List<double>();
        protected readonly List<double> Y = new List<double>();
        protected readonly List<double> S = new List<double>();

        public void Reset()
        {
            X.Clear();
            Y.Clear();
            S.Clear();
        }

        public void Add(double x, double y)
        {
            X.Add(x);
            Y.Add(y);
        }

        public virtual void Solve()
        {
            int count = X.Count;
            int start = 0;
            int end = count;

            double A = X[start + 1] - X[start];
            double B = (Y[start + 1] - Y[start]) / A;

            S.Clear();
            for (int i = 0; i < count; i++)
                S.Add(0.0);
            S[start] = B;

            int j;
            // Slopes here are a weighted average of the slopes to each of the adjacent control points.
            for (j = start + 2; j < end; ++j)
            {
                double C = X[j] - X[j - 1];
                double D = (Y[j] - Y[j - 1]) / C;
                S[j - 1] = (B * C + D * A) / (A + C);
                A = C;
                B = D;
            }

            S[end - 1] = 2.0 * B - S[end - 2];
            S[start] = 2.0 * S[start] - S[start + 1];

            if ((end - start) > 2)
            {
                double[] E = new double[count];
                double[] F = new double[count];
                double[] G = new double[count];

                F[start] = 0.5;
                E[end - 1] = 0.5;
                G[start] = 0.75 * (S[start] + S[start + 1]);
                G[end - 1] = 0.75 * (S[end - 2] + S[end - 1]);

                for (j = start + 1; j < end - 1; ++j)
                {
                    A = (X[j + 1] - X[j - 1]) * 2.0;
                    E[j] = (X[j + 1] - X[j]) / A;
                    F[j] = (X[j] - X[j - 1]) / A;
                    G[j] = 1.5 * S[j];
                }

                for (j = start + 1; j < end; ++j)
                {
                    A = 1.0 - F[j - 1] * E[j];
                    if (j != end - 1)
                        F[j] /= A;
                    G[j] = (G[j] - G[j - 1] * E[j]) / A;
                }

                for (j = end - 2; j >= start; --j)
                    G[j] = G[j] - F[j] * G[j + 1];

                for (j = start; j < end; ++j)
                    S[j] = G[j];
            }
        }

        public override bool IsIdentity()
        {
            // A spline through points on the diagonal is the identity.
            for (int i = 0; i < X.Count; i++)
                if (X[i] != Y[i])
                    return false;
            return true;
        }

        public override double Evaluate(double x)
        {
            int count = X.Count;

            // Check for off each end of point list.
            if (x <= X[0])
                return Y[0];
            if (x >= X[count - 1])
                return Y[count - 1];

            // Binary search for the index.
            int lower = 1;
            int upper = count - 1;
            while (upper > lower)
            {
                int mid = (lower + upper) >> 1;
                if (x == X[mid])
                    return Y[mid];
                if (x > X[mid])
                    lower = mid + 1;
                else
                    upper = mid;
            }

            int j = lower;
            // X[j - 1] < x <= X[j]: cubic between the two points with slopes S[j - 1] and S[j].
            return EvaluateSplineSegment(x, X[j - 1], Y[j - 1], S[j - 1], X[j], Y[j], S[j]);
        }

        /// <summary>
        /// Cubic (1-D Bezier) segment from (x0, y0) with slope s0 to (x1, y1) with slope s1.
        /// </summary>
        public static double EvaluateSplineSegment(double x, double x0, double y0, double s0, double x1, double y1, double s1)
        {
            double A = x1 - x0;
            double B = (x - x0) / A;
            double C = (x1 - x) / A;
            double D = ((y0 * (2.0 - C + B) + (s0 * A * B)) * (C * C)) +
                       ((y1 * (2.0 - B + C) - (s1 * A * C)) * (B * B));
            return D;
        }
    }
}

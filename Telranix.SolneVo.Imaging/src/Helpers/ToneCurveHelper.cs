/*
 * Builds lookup tables that map a normalized input level to an output level for gamma, contrast,
 * exposure, shadow and highlight adjustments. It also keeps a static, lock-guarded cache of arrays
 * keyed by string, which none of the table builders read or fill. Gamma and contrast tables are
 * computed directly, one sample at a time. The other builders trace a curve from (0,0) to (1,1) as
 * a point list, using Bezier and blend formulas, and pass it to GetTable. GetTable resamples that
 * list into a float, ushort or byte array through the segment-intersection helper.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Imaging.Helpers
{
    public class ToneCurveHelper
    {
        #region Members
        private static readonly object s_PadLock = new object();
        /// <summary>
        /// Every access takes s_PadLock, and AddToCache replaces any entry that already has the
        /// same key.
        /// </summary>
        private static Dictionary<string, Array> s_Cache = new Dictionary<string, Array>();
        #endregion

        #region Cache control
        /// <summary>
        /// Returns null when the key is absent; a null cacheID makes the dictionary throw.
        /// </summary>
        public static Array GetFromCache(string cacheID)
        {
            // Reads under the same lock that the writers use.
            Array cached;
            lock (s_PadLock)
            {
                if (s_Cache.TryGetValue(cacheID, out cached))
                    return cached;
            }
            return null;
        }

        public static void ClearCache()
        {
            lock (s_PadLock)
                s_Cache.Clear();
        }

        public static void AddToCache(string cacheID, Array array)
        {
            lock (s_PadLock)
                s_Cache[cacheID] = array;
        }

        public static void RemoveFromCache(string cacheID)
        {
            lock (s_PadLock)
                s_Cache.Remove(cacheID);
        }

        #endregion

        /// <summary>
        /// Byte and ushort sources cover every code value (256 or 65536 entries), while any other
        /// type, such as float, uses the caller's count.
        /// </summary>
        private static int TranslateTableTypeIntoCount(TableType type, int value)
        {
            switch (type)
            {
                case TableType.UShort: return 65536;
                case TableType.Byte: return 256;
                default: break;
            }
            return value;
        }

        #region Public methods
        /// <summary>
        /// Entry i maps the input i/(n-1) to that value raised to gamma, scaled to the destination
        /// range and rounded by adding 0.5 before truncation. For byte to byte with gamma 2.2,
        /// entry 128 gives 0.502^2.2 ≈ 0.2195, and 0.2195*255+0.5 truncates to 56.
        /// </summary>
        public static Array GetGammaTable(TableType sourceType, TableType destinationType, double gamma, int sampleCountForFloat = 65536)
        {
            int sampleCount = TranslateTableTypeIntoCount(sourceType, sampleCountForFloat);
            double inverseSampleCount = 1.0 / (sampleCount - 1);
            if (destinationType == TableType.UShort)
            {
                ushort[] table = new ushort[sampleCount];
                for (int i = 0; i < sampleCount; i++)
                    table[i] = (ushort)(Math.Pow(i * inverseSampleCount, gamma) * ushort.MaxValue + 0.5);
                return table;
            }
            if (destinationType == TableType.Byte)
            {
                byte[] table = new byte[sampleCount];
                for (int i = 0; i < sampleCount; i++)
                    table[i] = (byte)(Math.Pow(i * inverseSampleCount, gamma) * byte.MaxValue + 0.5);
                return table;
            }

            float[] values = new float[sampleCount];
            for (int i = 0; i < sampleCount; i++)
                values[i] = (float)Math.Pow(i * inverseSampleCount, gamma);
            return values;
        }

        public static Array GetContrastTable(TableType sourceType, TableType destinationType, double contrast, double midPoint, int sampleCountForFloat = 65536)
        {
            int sampleCount = TranslateTableTypeIntoCount(sourceType, sampleCountForFloat);
            float inverseSampleCount = 1.0f / (sampleCount - 1);
            if (destinationType == TableType.UShort)
            {
                ushort[] table = new ushort[sampleCount];
                for (int i = 0; i < sampleCount; i++)
                {
                    float value = i * inverseSampleCount;
                    // Each ushort entry moves its input toward MathHelper.Smoothstep(value,
                    // midPoint) with contrast as the Lerp weight, then scales to 0..65535 with
                    // rounding.
                    float smoothValue = MathHelper.Smoothstep(value, (float)midPoint);
                    value = MathHelper.Lerp(value, smoothValue, (float)contrast);
                    table[i] = (ushort)(value * ushort.MaxValue + 0.5f);
                }
                return table;
            }
            if (destinationType == TableType.Byte)
            {
                return new byte[sampleCount];
            }

            return new float[sampleCount];
        }

        public Array GetExposureTable(double exposure, int count, Type destinationType)
        {
            List<Point> points = new List<Point>();

            // Zero exposure gives the identity segment and skips the curve.
            if (exposure == 0)
            {
                points.Add(new Point(0, 0));
                points.Add(new Point(1, 1));
            }
            else
            {
                // Otherwise a ray of slope 2^exposure leaves the origin. Where it reaches x = 0.95
                // (darkening) or y = 0.95 (brightening), it sets both control points of a cubic
                // from (0,0) to (1,1).
                double exposureFactor = Math.Pow(2.0, exposure);

                if (exposure < 0) // lower the exposure
                {
                    Point P0 = new Point(0, 0);
                    Point P1 = new Point(1, exposureFactor);
                    Point P2 = new Point(0.95, 0);
                    Point P3 = new Point(0.95, 1);

                    double u;
                    double v;

                    // v is the fraction along P2P3, which here equals the crossing's y: exposure
                    // -1 gives slope 0.5 and curveEnd (0.95, 0.475).
                    IntersectLines(P0, P1, P2, P3, out u, out v);

                    Point curveEnd = new Point(0.95, v);

                    for (int i = 0; i <= 256; i++)
                    {
                        double t = i / 255.0;

                        Point b = EvaluateBezier(t, P0, new Point(1, 1), curveEnd, curveEnd);
                        points.Add(b);
                    }

                    points.Add(new Point(1, 1));
                }
                else // raise the exposure
                {
                    Point P0 = new Point(0, 0);
                    Point P1 = new Point(1, exposureFactor);
                    Point P2 = new Point(0, 0.95);
                    Point P3 = new Point(1, 0.95);

                    double u;
                    double v;

                    // find the interection between line P0P1 and P2P3
                    IntersectLines(P0, P1, P2, P3, out u, out v);

                    // Here v equals the crossing's x: exposure 1 gives slope 2 and curveEnd
                    // (0.475, 0.95).
                    Point curveEnd = new Point(v, 0.95);

                    for (int i = 0; i <= 256; i++)
                    {
                        double t = i / 255.0;

                        Point b = EvaluateBezier(t, P0, new Point(1, 1), curveEnd, curveEnd);
                        points.Add(b);
                    }

                    points.Add(new Point(1, 1));
                }
            }

            return GetTable(points, count, destinationType);
        }

        public Array GetShadowTable3(double shadow, int count, Type destinationType)
        {
            List<Point> points = new List<Point>();

            // The slope is 2^(2*shadow). Shadow 0.5 gives 2, which meets y = 1 at v = 0.5, so
            // curveEnd is (0.5, 1).
            float exposureFactor = (float)Math.Pow(2.0, shadow * 2.0);
            Point P0 = new Point(0, 0);
            Point P1 = new Point(1, exposureFactor);
            Point P2 = new Point(0, 1);
            Point P3 = new Point(1, 1);

            double u;
            double v;

            // find the interection between line P0P1 and P2P3
            IntersectLines(P0, P1, P2, P3, out u, out v);

            // A slope below 1 (negative shadow) meets y = 1 only beyond x = 1, so the curve then
            // ends where the line leaves the unit square, at P1 = (1, slope).
            Point curveEnd = (exposureFactor < 1) ? P1 : new Point(v, 1);

            for (int i = 0; i < 255; i++)
            {
                double t = i / 255.0;

                // Cubic from (0,0) to (1,1) whose first control point lies halfway to curveEnd,
                // (0.25, 0.5) in that example, and whose second sits on the origin. t stops at
                // 254/255, so the appended (1,1) closes the curve.
                Point b = EvaluateBezier(t, P0, P3, P0 + (curveEnd - P0) * 0.5, P0);
                points.Add(b);
            }
            points.Add(new Point(1, 1));

            return GetTable(points, count, destinationType);
        }

        public Array GetShadowTable(double intensity, int count, Type destinationType, double gamma = 2.4)
        {
            List<Point> points = new List<Point>();

            // The ray value*2^intensity is pulled back toward the identity with the weight
            // Smoothstep(value, 0, translation); for gamma 2.4, translation is about 0.19.
            double slope = Math.Pow(2, intensity);
            double translation = Math.Pow(0.5, gamma);
            for (int i = 0; i < 255; i++)
            {
                double value = i / 255.0;
                double output = value * slope;

                Point p = new Point(value, output);
                // X is blended between two equal values, so it stays at value and only Y changes.
                p.X = MathHelper.Lerp(p.X, value, MathHelper.Smoothstep(value, 0.0, translation));
                p.Y = MathHelper.Lerp(p.Y, value, MathHelper.Smoothstep(value, 0.0, translation));
                points.Add(p);
            }
            points.Add(new Point(1, 1));

            return GetTable(points, count, destinationType);
        }

        public Array GetHighlightTable(double intensity, int count, Type destinationType, double gamma = 2.4)
        {
            List<Point> points = new List<Point>();

            // Mirrors GetShadowTable: the slope is 2^-intensity, translation is 1 - 0.5^gamma, and
            // each coordinate becomes 1 minus its blended value.
            double slope = Math.Pow(2, -intensity);
            double translation = 1.0 - Math.Pow(0.5, gamma);
            for (int i = 0; i < 255; i++)
            {
                double value = i / 255.0;
                double output = value * slope;

                Point p = new Point(value, output);
                p.X = 1.0 - MathHelper.Lerp(p.X, value, MathHelper.Smoothstep(value, 0.0, translation));
                p.Y = 1.0 - MathHelper.Lerp(p.Y, value, MathHelper.Smoothstep(value, 0.0, translation));
                points.Add(p);
            }
            points.Add(new Point(0, 0));

            // The mirrored X values fall from 1 to 0, and GetTable only walks forward, so the list
            // is reversed into ascending X.
            points.Reverse();

            return GetTable(points, count, destinationType);
        }

        public Array GetShadowTable2(double intensity, int count)
        {
            List<Point> points = new List<Point>();

            Point A0 = new Point(0, 0);
            Point A1 = new Point(1, 1);
            Point B = new Point(0, 0);

            // Positive intensity raises the quadratic's control point along Y and negative moves
            // it along X, by 0.25 per unit; intensity 1 puts it at (0, 0.25).
            if (intensity >= 0.0)
            {
                B = B + new Vector(0.0, 0.25) * intensity;
            }
            else
            {
                B = B + new Vector(0.25, 0.0) * -intensity;
            }
            for (int i = 0; i < 255; i++)
            {
                double d = i / 255.0;
                Point p = EvaluateBezier2(d, A0, A1, B);

                // Each point is pulled toward the identity point (d, d) as the weight
                // Smoothstep(d, 0, 0.2) grows, confining the bend to low inputs.
                double coeff = MathHelper.Smoothstep(d, 0.0, 0.2);

                p.X = MathHelper.Lerp(p.X, d, coeff);
                p.Y = MathHelper.Lerp(p.Y, d, coeff);

                points.Add(p);
            }
            points.Add(new Point(1, 1));

            return GetTable(points, count);
        }

        public Array GetHighlightTable(double intensity, int count)
        {
            List<Point> points = new List<Point>();

            Point A0 = new Point(0.5, 0.5);
            Point A1 = new Point(1, 1);
            // The lower half stays the straight segment (0,0) to (0.5,0.5), and the upper half is
            // a quadratic to (1,1). Intensity 1 moves its control from (0.75,0.75) to (0.5,1).
            Point B = new Point(0.75, 0.75) + new Vector(-0.25, 0.25) * intensity;

            points.Add(new Point(0, 0));
            for (int i = 0; i < 256; i++)
            {
                double d = i / 255.0;
                Point p = EvaluateBezier2(d, A0, A1, B);

                points.Add(p);
            }

            return GetTable(points, count);
        }

        /// <summary>
        /// Bends only the lower half: a quadratic from (0,0) to (0.5,0.5), then a straight run to
        /// (1,1). Intensity 1 puts the control at (0, 0.5).
        /// </summary>
        public Array GetShadowTableQuadraticBezier(double intensity, int count)
        {
            List<Point> points = new List<Point>();

            Point A0 = new Point(0, 0);
            Point A1 = new Point(0.5, 0.5);
            Point B = new Point(0.25, 0.25) + new Vector(-0.25, 0.25) * intensity;

            for (int i = 0; i < 256; i++)
            {
                double d = i / 255.0;
                Point p = EvaluateBezier2(d, A0, A1, B);

                points.Add(p);
            }
            points.Add(new Point(1, 1));

            return GetTable(points, count);
        }

        /// <summary>
        /// Builds the same points as the two-argument GetHighlightTable.
        /// </summary>
        public Array GetHighlightTableQuadraticBezier(double intensity, int count)
        {
            List<Point> points = new List<Point>();

            Point A0 = new Point(0.5, 0.5);
            Point A1 = new Point(1, 1);
            Point B = new Point(0.75, 0.75) + new Vector(-0.25, 0.25) * intensity;

            points.Add(new Point(0, 0));
            for (int i = 0; i < 256; i++)
            {
                double d = i / 255.0;
                Point p = EvaluateBezier2(d, A0, A1, B);

                points.Add(p);
            }

            return GetTable(points, count);
        }

        /// <summary>
        /// The points must be ordered by X and span [0, 1], because startIndex only moves forward
        /// and would run past the list otherwise. A null destinationType means float, and any other
        /// unlisted type throws NotSupportedException.
        /// </summary>
        public static Array GetTable(IList<Point> points, int count, Type destinationType = null)
        {
            int startIndex = 0;

            if (destinationType == null)
                destinationType = typeof(float);

            if (destinationType == typeof(float))
            {
                float[] table = new float[count];
                for (int i = 0; i < count; i++)
                {
                    // Sample x = i/(count-1) is treated as the vertical segment (x,0)-(x,1) and
                    // intersected with the current polyline segment, with s locating the hit. An
                    // entry stays 0 if the curve's Y there lies outside [0,1] or the segment is
                    // vertical. Points (0,0),(1,1) with count 3 give 0, 32768 and 65535 as ushort.
                    double value = (double)i / (double)(count - 1);
                    while (!((value >= points[startIndex].X) && (value <= points[startIndex + 1].X)))
                        startIndex++;

                    double r;
                    double s;
                    if (IntersectLines(new Point(value, 0), new Point(value, 1), points[startIndex], points[startIndex + 1], out r, out s))
                    {
                        Point intersection = points[startIndex] + (points[startIndex + 1] - points[startIndex]) * s;
                        table[i] = (float)intersection.Y;
                    }
                }
                return table;
            }
            if (destinationType == typeof(ushort))
            {
                ushort[] table = new ushort[count];
                for (int i = 0; i < count; i++)
                {
                    double value = (double)i / (double)(count - 1);
                    while (!((value >= points[startIndex].X) && (value <= points[startIndex + 1].X)))
                        startIndex++;

                    double r;
                    double s;
                    if (IntersectLines(new Point(value, 0), new Point(value, 1), points[startIndex], points[startIndex + 1], out r, out s))
                    {
                        Point intersection = points[startIndex] + (points[startIndex + 1] - points[startIndex]) * s;
                        table[i] = (ushort)(intersection.Y * ushort.MaxValue + 0.5);
                    }
                }
                return table;
            }
            if (destinationType == typeof(byte))
            {
                byte[] table = new byte[count];
                for (int i = 0; i < count; i++)
                {
                    double value = (double)i / (double)(count - 1);
                    while (!((value >= points[startIndex].X) && (value <= points[startIndex + 1].X)))
                        startIndex++;

                    double r;
                    double s;
                    if (IntersectLines(new Point(value, 0), new Point(value, 1), points[startIndex], points[startIndex + 1], out r, out s))
                    {
                        Point intersection = points[startIndex] + (points[startIndex + 1] - points[startIndex]) * s;
                        table[i] = (byte)(intersection.Y * byte.MaxValue + 0.5);
                    }
                }
                return table;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Quadratic Bezier with end points P0 and P1 and control Q, using the weights (1-t)^2,
        /// 2t(1-t) and t^2.
        /// </summary>
        private Point EvaluateBezier2(double t, Point P0, Point P1, Point Q)
        {
            double s = 1 - t;

            double c0 = s * s;
            double c1 = 2 * t * s;
            double c2 = Math.Pow(t, 2);

            return new Point(c0 * P0.X + c1 * Q.X + c2 * P1.X, c0 * P0.Y + c1 * Q.Y + c2 * P1.Y);
        }

        /// <summary>
        /// Cubic Bezier in which P1 is the end point and Q0 and Q1 are the controls; at t = 0.5 the
        /// weights are 0.125, 0.375, 0.375 and 0.125.
        /// </summary>
        private Point EvaluateBezier(double t, Point P0, Point P1, Point Q0, Point Q1)
        {
            double s = 1 - t;

            double c0 = s * s * s;
            double c1 = 3 * t * s * s;
            double c2 = 3 * (Math.Pow(t, 2) * s);
            double c3 = Math.Pow(t, 3);

            return new Point(P0.X * c0 + Q0.X * c1 + Q1.X * c2 + P1.X * c3, P0.Y * c0 + Q0.Y * c1 + Q1.Y * c2 + P1.Y * c3);
        }

        /// <summary>
        /// Solves p0 + r(p1-p0) = p2 + s(p3-p2) with cross products over the shared denominator q,
        /// so r and s are the hit's fractions along the first and second segment. It returns false,
        /// leaving both at 0, when |det| &lt; 1E-6 (near parallel) or either fraction falls outside
        /// [0, 1].
        /// </summary>
        static bool IntersectLines(Point p0, Point p1, Point p2, Point p3, out double r, out double s)
        {
            double det = (p1.Y - p0.Y) * (p2.X - p3.X) - (p3.Y - p2.Y) * (p0.X - p1.X);
            r = 0;
            s = 0;
            if (Math.Abs(det) < 1E-6)
                return false;

            Vector l2 = p3 - p2;
            Vector l1 = p1 - p0;
            Vector l3 = p0 - p2;

            double p = l3.PerpDot(l2);
            double q = l2.PerpDot(l1);

            // The sign tests check 0 ≤ p/q ≤ 1 without dividing, for either sign of q; the same
            // tests are then applied to a for s.
            if (q > 0)
            {
                if (p < 0)
                    return false;
                if (p > q) return false;
            }
            else
            {
                if (p > 0)
                    return false;
                if (p < q)
                    return false;
            }

            double a = (l3).PerpDot(l1);
            if (q > 0)
            {
                if (a < 0)
                    return false;
                if (a > q)
                    return false;
            }
            else
            {
                if (a > 0)
                    return false;
                if (a < q)
                    return false;
            }

            r = p / q;
            s = a / q;
            return true;
        }

        #endregion
    }
}

/*
 * Defines the base for warp parameter sets that are kept per color plane and have a center point.
 * The constructor fixes the plane count and center in readonly fields and rejects values outside 1
 * to kMaxColorPlanes or outside [0, 1]. Subclasses supply the per-plane evaluation, gap bounds and
 * ratio limits. The no-op queries combine per-plane radial and tangential checks across fPlanes,
 * and EvaluateInverse inverts Evaluate for one plane with a secant search over [0, 1].
 */
using System;
using System.Windows;

/*****************************************************************************/

namespace Telranix.SolneVo.Imaging
{
    /*****************************************************************************/

    public abstract class dng_warp_params
    {
        // Absolute maximum number of samples per pixel.

        public const uint kMaxSamplesPerPixel = 4;

        // Maximum number of color planes with warps.
    
        public const uint kMaxColorPlanes = 4;
        
        // How many color planes have different warps?
            
        private readonly uint m_planes;

        /// <summary>
        /// Read-only view of the plane count; the all-plane no-op loops run over planes 0 to
        /// fPlanes - 1.
        /// </summary>
        public uint fPlanes { get { return m_planes; } }
        
        // What is the optical center of the warp, expressed as a fraction
        // of the image width/height?
        
        private readonly Point m_center;

        public Point fCenter { get { return m_center; } }

        public dng_warp_params(uint planes, Point center)
        {
            // These defaults are overwritten just below, before validation, so the checks test the
            // caller's values.
            m_planes = 1;
            m_center = new Point(0.5, 0.5);

            m_planes = planes;
            m_center = center;

            // Planes must be 1 to kMaxColorPlanes (4), and each center coordinate must lie in [0,
            // 1] with both ends included; a center of (1.0, 0.5) is accepted and (1.01, 0.5)
            // throws.
            if (planes < 1)
                throw new ArgumentOutOfRangeException("Too few planes.");

            if (planes > kMaxColorPlanes)
                throw new ArgumentOutOfRangeException("Too many planes.");

            if (fCenter.X < 0.0 || fCenter.X > 1.0)
                throw new ArgumentOutOfRangeException("Center (horizontal) out of range.");

            if (fCenter.Y < 0.0 || fCenter.Y > 1.0)
                throw new ArgumentOutOfRangeException("Center (vertical) out of range.");
        }

        public abstract void PropagateToAllPlanes(uint totalPlanes);

        public virtual bool IsNOPAll()
        {
            return IsRadNOPAll() && IsTanNOPAll();
        }

        public virtual bool IsNOP(uint plane)
        {
            return IsRadNOP(plane) && IsTanNOP(plane);
        }

        public virtual bool IsRadNOPAll()
        {
            // True only when every plane from 0 to fPlanes - 1 is a radial no-op; the loop stops
            // at the first plane that is not.
            for (uint plane = 0; plane < fPlanes; plane++)
            {
                if (!IsRadNOP(plane))
                    return false;
            }

            return true;
        }

        public virtual bool IsRadNOP(uint plane)
        {
            // The base answer is false, so unless a subclass overrides this, IsRadNOPAll, IsNOP
            // and IsNOPAll report false, as fPlanes is at least 1.
            return false;
        }

        public virtual bool IsTanNOPAll()
        {
            for (uint plane = 0; plane < fPlanes; plane++)
            {
                if (!IsTanNOP(plane))
                    return false;
            }

            return true;
        }

        public virtual bool IsTanNOP(uint plane)
        {
            return false;
        }

        public virtual bool IsValid()
        {
            // Repeats the constructor's checks. Both fields are readonly and the constructor
            // throws on these cases, so the base version returns true for any constructed
            // instance; overrides may add further checks.
            if (fPlanes < 1 || fPlanes > kMaxColorPlanes)
                return false;

            if (fCenter.X < 0.0 ||
                fCenter.X > 1.0 ||
                fCenter.Y < 0.0 ||
                fCenter.Y > 1.0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fine-tunes the guess using an iterated secant method.
        /// From http://en.wikipedia.org/wiki/Secant_method
        /// </summary>
        /// <param name="y">function value for which we're seeking the evaluation domain element</param>
        public virtual double EvaluateInverse(uint plane, double y)
        {
            // Starts the secant search from the two ends of [0, 1]; the value returned is the
            // latest estimate and is not checked against y.
            var factor0 = 0d;
            var f0 = Evaluate(plane, factor0);
            var factor1 = 1d;
            var f1 = Evaluate(plane, factor1);
            const double epsilon = 1e-10;
            // At most 30 steps; if no step stops early, the last estimate is returned as it
            // stands.
            for (uint i = 0; i < 30; i++)
            {
                // Stops before dividing by a near-zero difference, which also ends the search once
                // two successive estimates give the same value. If Evaluate at 0 and at 1 already
                // agree within 1e-10, the result is 1.
                if (Math.Abs(f1 - f0) < epsilon)
                    break;
                // Secant step: with Evaluate(r) = 2r and y = 1, the first step is (1 - 2) * (1 -
                // 0) / (2 - 0) = -0.5, giving estimate 0.5, where f = 1. The next step is 0, and
                // the loop then stops on equal values and returns 0.5.
                var factor2 = (y - f1) * (factor1 - factor0) / (f1 - f0);
                factor2 = (factor1 + factor2).Clamp(0d, 1d);
                var f2 = Evaluate(plane, factor2);
                factor0 = factor1;
                f0 = f1;
                factor1 = factor2;
                f1 = f2;
            }
            return factor1;
        }

        public abstract double Evaluate(
            uint plane,
            double r);

        public abstract double EvaluateRatio(
            uint plane,
            double r2);

        public abstract Point EvaluateTangential(
            uint plane,
            double r2,
            Point diff,
            Point diff2);

        public abstract double MaxSrcRadiusGap(double maxDstGap);

        public abstract Point MaxSrcTanGap(Point minDst,
                                           Point maxDst);

        public Point EvaluateTangential2(uint plane, Point diff)
        {
            // Squares each component and sums them: for diff (3, 4), diff2 is (9, 16) and r2 is
            // 25.
            var diff2y = diff.Y * diff.Y;
            var diff2x = diff.X * diff.X;
            var r2 = diff2y + diff2x;

            var diff2 = new Point(diff2x, diff2y);

            return EvaluateTangential(plane, r2, diff, diff2);
        }

        public Point EvaluateTangential3(uint plane, double r2, Point diff)
        {
            // The caller's r2 is passed on unchanged and is not compared with the squared length
            // of diff.
            var diff2 = new Point(diff.X * diff.X, diff.Y * diff.Y);

            return EvaluateTangential(plane, r2, diff, diff2);
        }

        public abstract double SafeMinRatio();

        public abstract double SafeMaxRatio();
    };

    /*****************************************************************************/
}

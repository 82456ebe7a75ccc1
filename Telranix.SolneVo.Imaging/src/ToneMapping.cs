/*
 * Defines scalar curves, mostly over a normalized [0,1] domain, for tone, exposure and hue
 * adjustment, all deriving from dng_1d_function, which supplies a numeric inverse by default.
 * Concrete curves cover linear ramps, trapezoid masks, exposure curves and hue-indexed equalizers
 * that interpolate between stops. dng_1d_concatenate and dng_easing_function wrap other curves so
 * they can be chained, clamping the intermediate value to [0,1] before the next stage.
 */
using System;
using System.Linq;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.Imaging
{
    public abstract class dng_1d_function
    {
        public abstract double Evaluate(double x);

        public virtual bool IsIdentity() => false;
        /// <summary>
        /// Default inverse by the secant method, starting from x=0 and x=1 and running at most 30
        /// steps. Example for Evaluate(x)=x² and y=0.25: the first step gives x=0.25 (output
        /// 0.0625), and the next gives 0.4 (output 0.16), moving toward 0.5.
        /// </summary>
        public virtual double EvaluateInverse(double y)
        {
            double x0 = 0.0, y0 = Evaluate(x0);
            double x1 = 1.0, y1 = Evaluate(x1);

            for (uint k = 0; k < 30; k++)
            {
                // Stops when two successive outputs nearly coincide. This also covers a flat
                // function, where the next step would divide by about zero.
                if (System.Math.Abs(y1 - y0) < 1e-10)
                {
                    break;
                }
                double x2 = x1 + (y - y1) * (x1 - x0) / (y1 - y0);
                // Clamping keeps every guess, and so the returned x, inside [0,1].
                x2 = x2.Clamp(0.0, 1.0);
                double y2 = Evaluate(x2);
                x0 = x1;
                y0 = y1;
                x1 = x2;
                y1 = y2;
            }
            return x1;
        }
    }

    public class dng_hue_equalizer_function : dng_1d_function
    {
        private double[] _hueStops;
        private double[] _indices;
        private double _xScale;
        private double _baseValue;
        private double _minValue;
        private double _maxValue;

        public dng_hue_equalizer_function(double[] hueStops, double[] indices, float xscale = 1.0f, float baseValue = 0.0f, float minValue = float.MinValue, float maxValue = float.MaxValue)
        {
            _hueStops = hueStops;
            _indices = indices;
            _baseValue = baseValue;
            _minValue = minValue;
            _maxValue = maxValue;
            _xScale = xscale;
        }

        /// <summary>
        /// Wraps x into [min, max) by whole multiples of the span. Example: Range(370, 0, 360)
        /// gives 10.
        /// </summary>
        public double Range(double x, double min, double max)
        {
            var rang = max - min;
            return x - rang * System.Math.Floor((x - min) / rang);
        }

        public override double Evaluate(double x)
        {
            x *= _xScale;
            // Wraps the scaled hue into [hueStops[0], hueStops[0]+360). With hueStops[0]=0, 370
            // becomes 10 and -30 becomes 330.
            x -= 360.0 * System.Math.Floor((x - _hueStops[0]) / 360.0);
            // The scan below stops at the first segment whose upper stop is at or above x. It
            // assumes ascending stops whose last entry reaches hueStops[0]+360; otherwise index
            // runs past the end of the array.
            var index = 0;
            while (x > _hueStops[index + 1]) index++;

            var index1 = index + 1;
            double result = _baseValue;

            // A value at a stop, within IsClose's tolerance, takes that stop's entry directly
            // instead of interpolating.
            if (x.IsClose(_hueStops[index]))
            {
                result += _indices[index];
            }
            else if (x.IsClose(_hueStops[index1]))
            {
                result += _indices[index1];
            }
            else
            {
                // factor is x's fraction of the way across the segment. Example: stops 0 and 120
                // with x=60 give 0.5.
                var factor = (x - _hueStops[index]) / (_hueStops[index1] - _hueStops[index]);
                result += MathHelper.Lerp(_indices[index], _indices[index1], factor);
            }
            // The default float limits leave the result effectively unclamped.
            return result.Clamp(_minValue, _maxValue);
        }
    }

    public class dng_hue_equalizer_function_luminance : dng_hue_equalizer_function
    {
        private double[] _hueStops;
        private double[] _indices;
        private double _xScale;
        private double _baseValue;
        private double _minValue;
        private double _maxValue;

        public dng_hue_equalizer_function_luminance(double[] hueStops, double[] indices, float xscale = 1.0f, float baseValue = 0.0f, float minValue = float.MinValue, float maxValue = float.MaxValue)
            : base(hueStops, indices, xscale, baseValue, minValue, maxValue)
        {
            _hueStops = hueStops;
            _indices = indices;
            _baseValue = baseValue;
            _minValue = minValue;
            _maxValue = maxValue;
            _xScale = xscale;
        }

        public override double Evaluate(double x)
        {
            double delta = base.Evaluate(x);
            // Turns the equalizer delta into a multiplier of 2^-delta: delta 0 gives 1, delta 1
            // gives 0.5, and delta -1 gives 2.
            return System.Math.Pow(2.0, -delta);
        }
    }

    public class dng_1d_identity : dng_1d_function
    {
        private static readonly dng_1d_identity _identity = new dng_1d_identity();

        public override bool IsIdentity()
        {
            return true;
        }

        public override double Evaluate(double x)
        {
            return x;
        }

        public override double EvaluateInverse(double y)
        {
            return y;
        }

        public static dng_1d_function Instance => _identity;
    }

    public class dng_linear_curve : dng_1d_function
    {
        public double fA;

        public double fB;

        public double fSlopeAB;

        public dng_linear_curve(double a, double b)
        {
            fA = a;
            fB = b;
            // Example: a=0.2 and b=0.6 give slope 2.5, so x=0.4 maps to 0.5. Inputs at or beyond
            // either end are answered by the branches in Evaluate, without using the slope.
            fSlopeAB = 1.0 / (fB - fA);
        }

        public override double Evaluate(double x)
        {
            if (x <= fA)
            {
                return 0.0;
            }
            else if (x >= fB)
            {
                return 1.0;
            }
            return (x - fA) * fSlopeAB;
        }
    }

    public class dng_trapezoidal_curve : dng_1d_function
    {
        public double fA;

        public double fB;

        public double fC;

        public double fD;

        public double fSlopeAB;

        public double fSlopeCD;

        public bool _invert;

        public dng_trapezoidal_curve(double a, double b, double c, double d, bool invert = false)
        {
            _invert = invert;
            fA = a;
            fB = b;
            fC = c;
            fD = d;
            fSlopeAB = 1.0 / (fB - fA);
            fSlopeCD = 1.0 / (fD - fC);
        }

        public override double Evaluate(double x)
        {
            // Zero below a, rises to 1 at b, flat until c, falls to 0 at d. Example with a=0,
            // b=0.2, c=0.6, d=1: x=0.8 gives (1-0.8)*2.5 = 0.5.
            var result = x < fA ? 0.0 :
                          x < fB ? ((x - fA) * fSlopeAB) :
                          x < fC ? 1.0 :
                          x < fD ? ((fD - x) * fSlopeCD) : 0;
            // Clamps to [0,1] before the optional inversion, so an inverted result also stays in
            // [0,1].
            result = result < 0 ? 0 : result > 1.0 ? 1.0 : result;

            return _invert ? 1.0 - result : result;
        }
    }

    public class dng_easing_function : dng_1d_function
    {
        protected dng_1d_function fFunction;
        protected IEasingFunction _easingFunction;

        public dng_easing_function(dng_1d_function function, IEasingFunction easingFunction)
        {
            fFunction = function;
            _easingFunction = easingFunction;
        }

        public override bool IsIdentity()
        {
            // Always false, whatever the wrapped curve is.
            return false;
        }

        public override double Evaluate(double x)
        {
            // The inner result is clamped because easing functions take normalized progress in
            // [0,1].
            var clampedValue = fFunction.Evaluate(x).Clamp(0.0, 1.0);
            return _easingFunction.Ease(clampedValue);
        }
    }

    public class dng_function_exposure_ramp : dng_1d_function
    {
        public double fSlope;
        public double fBlack;
        public double fRadius;
        public double fQScale;
        public dng_function_exposure_ramp(double white, double black, double minBlack)
        {
            fSlope = 1.0 / (white - black);
            fBlack = black;
            fRadius = 0.0;
            fQScale = 0.0;

            // The toe radius is min(minBlack/2, (white-black)/16). Example: white=1, black=0.1,
            // minBlack=0.02 give slope about 1.111, radius 0.01 and fQScale about 27.78.
            fRadius = System.Math.Min(0.5 * minBlack, 1.0 / 16.0 / fSlope);

            // With zero radius the two outer branches cover every x, so fQScale is never used.
            if (fRadius > 0.0)
                fQScale = fSlope / (4.0 * fRadius);
            else
                fQScale = 0.0;
        }

        public override double Evaluate(double x)
        {
            if (x <= fBlack - fRadius)
            {
                return 0.0;
            }
            else if (x >= fBlack + fRadius)
            {
                return System.Math.Min((x - fBlack) * fSlope, 1.0);
            }

            double y = x - (fBlack - fRadius);
            // The quadratic toe meets the line smoothly. At x = black+radius, y is 2r, so
            // fQScale*4r² = slope*r, which equals the linear branch's value there.
            return fQScale * y * y;
        }
    }

    public class dng_function_exposure_tone : dng_1d_function
    {
        protected bool fIsNOP;
        protected double fSlope;
        protected double a;
        protected double b;
        protected double c;

        public dng_function_exposure_tone(double exposure)
        {
            // Only negative exposure changes values; zero or positive exposure returns x
            // unchanged.
            fIsNOP = exposure >= 0.0;
            fSlope = 0.0;
            a = 0.0;
            b = 0.0;
            c = 0.0;

            if (!fIsNOP)
            {
                fSlope = System.Math.Pow(2.0, exposure);
                // The coefficients make the quadratic equal slope*0.25 with slope fSlope at
                // x=0.25, and reach 1 at x=1. Example: exposure -1 gives fSlope 0.5, a ≈ 0.889, b
                // ≈ 0.056, c ≈ 0.056.
                a = (16.0 / 9.0) * (1.0 - fSlope);
                b = fSlope - 0.5 * a;
                c = 1.0 - a - b;
            }
        }

        public override double Evaluate(double x)
        {
            if (!fIsNOP)
            {
                if (x <= 0.25)
                {
                    x *= fSlope;
                }
                else
                {
                    x = (a * x + b) * x + c;
                }
            }
            return x;
        }
    }

    public class dng_function_exposure_david : dng_1d_function
    {
        protected double f;

        public dng_function_exposure_david(double exposure)
        {
            // Example: exposure 0.6 gives f = 2^1 = 2.
            f = System.Math.Pow(2.0, exposure * 5.0 / 3.0);
        }

        public override double Evaluate(double x)
        {
            double y = x * f;
            // Keeps 0 at 0 and 1 at 1 while bending the midtones. With f=2, x=0.5 gives 1/(1+0.5)
            // ≈ 0.667.
            return y / (y + (1.0 - x));
        }
    }

    public class dng_1d_concatenate : dng_1d_function
    {
        protected dng_1d_function fFunction1;
        protected dng_1d_function fFunction2;

        public dng_1d_concatenate(dng_1d_function function1, dng_1d_function function2)
        {
            fFunction1 = function1;
            fFunction2 = function2;
        }

        public override bool IsIdentity()
        {
            return fFunction1.IsIdentity() && fFunction2.IsIdentity();
        }

        public override double Evaluate(double x)
        {
            // The intermediate result is clamped to [0,1] before the second function sees it.
            double y = fFunction1.Evaluate(x).Clamp(0.0, 1.0);

            return fFunction2.Evaluate(y);
        }

        public override double EvaluateInverse(double x)
        {
            // The inverse undoes the functions in reverse order: function2 first, then function1.
            double y = fFunction2.EvaluateInverse(x);

            return fFunction1.EvaluateInverse(y);
        }
    }
}

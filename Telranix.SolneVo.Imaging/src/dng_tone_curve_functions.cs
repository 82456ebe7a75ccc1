/*
 * Implements 1-D functions that map a double to a double through Evaluate: a natural cubic spline
 * through points, a sampled table, five parametric power curves, an inverse wrapper, a brush
 * falloff and two lookups over dng_1d_table. dng_1d_table owns a native float buffer of Count + 2
 * entries. Initialize or the array constructor must fill that buffer before Interpolate, the
 * indexer, the lookups or Expand16 read it. Initialize can tabulate any of the other functions,
 * either at every entry or by adaptive bisection. Expand16 then turns the table into 65536 rounded
 * 16-bit values.
 */
namespace Telranix.SolneVo.Imaging
{
    #region Using Directives

    using System;
    using System.Runtime.InteropServices;
    using System.Windows;

    #endregion

    /// <summary>
    /// Natural cubic spline: second derivatives are solved once in the constructor and reused by
    /// every Evaluate. Control points need strictly increasing X, or the slope divisions hit zero.
    /// </summary>
    public class dng_tone_curve_points : dng_1d_function
    {
        private Point[] _controlPoints;
        /// <summary>
        /// Holds the second derivative at each control point, in point order; the first and last
        /// are always 0.
        /// </summary>
        public double[] _sd;


        /// <summary>
        /// Solves the tridiagonal system by forward elimination, then back substitution, with no
        /// pivoting. Example: points (0,0), (0.5,0.75), (1,1) give row 1 as 0.0833, 0.3333, 0.0833
        /// with right side 0.5 − 1.5 = −1, so the result is 0, −3, 0.
        /// </summary>
        private double[] CalculateSecondDerivative(Point[] p)
        {
            int n = p.Length;
            // Columns 0, 1 and 2 hold each row's sub-diagonal, diagonal and super-diagonal.
            double[,] matrix = new double[n, 3];
            double[] result = new double[n];

            // The first and last rows are diagonal 1 with right side 0, forcing zero curvature at
            // both ends.
            matrix[0, 1] = 1;

            for (int i = 1; i < n - 1; i++)
            {
                matrix[i, 0] = (p[i].X - p[i - 1].X) / 6.0;
                matrix[i, 1] = (p[i + 1].X - p[i - 1].X) / 3.0;
                matrix[i, 2] = (p[i + 1].X - p[i].X) / 6.0;
                // The right side is the change in secant slope across point i.
                result[i] = (p[i + 1].Y - p[i].Y) / (p[i + 1].X - p[i].X) - (p[i].Y - p[i - 1].Y) / (p[i].X - p[i - 1].X);
            }
            matrix[n - 1, 1] = 1;

            // The forward pass clears the sub-diagonal; the end rows have no off-diagonal entries,
            // so they stay unchanged.
            for (int i = 1; i < n; i++)
            {
                double k = matrix[i, 0] / matrix[i - 1, 1];
                matrix[i, 1] -= k * matrix[i - 1, 2];
                matrix[i, 0] = 0;
                result[i] -= k * result[i - 1];
            }
            // The backward pass clears the super-diagonal; the sub-diagonal is already zero here,
            // so only the right side changes.
            for (int i = n - 2; i >= 0; i--)
            {
                double k = matrix[i, 2] / matrix[i + 1, 1];
                matrix[i, 1] -= k * matrix[i + 1, 0];
                matrix[i, 2] = 0;
                result[i] -= k * result[i + 1];
            }

            double[] second_derivative = new double[n];
            for (int i = 0; i < n; i++)
            {
                second_derivative[i] = result[i] / matrix[i, 1];
            }
            return second_derivative;
        }

        /// <summary>
        /// Stores the array reference and solves _sd from it at once; an empty array throws when
        /// the first row is written.
        /// </summary>
        public dng_tone_curve_points(Point[] kTable)
        {
            this._controlPoints = kTable;
            this._sd = this.CalculateSecondDerivative(this._controlPoints);
        }

        public override double Evaluate(double x)
        {
            int endPoint = this._controlPoints.Length - 1;

            // If x is outside of known range, return the Y value of the nearest end point
            if (x <= this._controlPoints[0].X) return this._controlPoints[0].Y;
            if (x >= this._controlPoints[endPoint].X) return this._controlPoints[endPoint].Y;

            // Find cubic spline section containing x
            int keyFrame1 = 0, keyFrame2 = 0;
            // The linear scan stops at the first segment whose right end is at or beyond x. Since
            // x is below the last X here, keyFrame1 ends at most at endPoint − 1.
            for (; keyFrame1 < this._controlPoints.Length && x > this._controlPoints[keyFrame1 + 1].X; keyFrame1++) ;
            keyFrame2 = keyFrame1 + 1;

            if (this._controlPoints.Length <= keyFrame1 || this._controlPoints.Length <= keyFrame2)
            {
                throw new Exception("There is no keyframe at " + keyFrame1.ToString() + " or " + keyFrame2.ToString() + ".");
            }

            // Interpolate output
            Point key1 = this._controlPoints[keyFrame1];
            Point key2 = this._controlPoints[keyFrame2];

            double dx = ((x - key1.X) / (key2.X - key1.X));
            double ndx = 1 - dx;
            double diffx = key2.X - key1.X;

            // Blends the two Y values linearly, then adds a cubic correction weighted by the end
            // second derivatives. With the example points, x = 0.25 gives 0.375 +
            // (0.25/6)·(−0.375·−3) = 0.421875.
            return ndx * key1.Y + dx * key2.Y + (diffx * diffx / 6.0) * ((ndx * ndx * ndx - ndx) * this._sd[keyFrame1] + (dx * dx * dx - dx) * this._sd[keyFrame2]);
        }
    }

    /// <summary>
    /// Holds samples at equal steps across [0, 1] and reads them by linear interpolation; it needs
    /// at least two entries.
    /// </summary>
    public class dng_gamma_curve : dng_1d_function
    {
        private float[] _table;

        public dng_gamma_curve(float[] kTable)
        {
            this._table = kTable;
        }

        public override double Evaluate(double x)
        {
            // Gives the position in entry units: with 5 entries, x = 0.3 gives 1.2, so the result
            // is 0.8·t[1] + 0.2·t[2].
            float tablePosition = (float)x * (this._table.Length - 1);

            // The index stays at most Length − 2 so that index + 1 exists; x = 1 gives index 3 and
            // d = 1, returning t[4] exactly. Outside [0, 1], d leaves 0..1 and the end segment is
            // extrapolated linearly.
            int index = IntHelper.Clamp((int)tablePosition, 0, this._table.Length - 2);
            float d = tablePosition - index;

            return this._table[index] * (1 - d) + this._table[index + 1] * d;
        }
    }

    /// <summary>
    /// Computes y = x^λ; the array constructor uses only kTable[0].
    /// </summary>
    public class dng_parametric_curve_type_0 : dng_1d_function
    {
        float _lambda;

        public dng_parametric_curve_type_0(float[] kTable)
        {
            this._lambda = kTable[0];
        }

        public dng_parametric_curve_type_0(float lambda)
        {
            this._lambda = lambda;
        }

        public override double Evaluate(double x)
        {
            return Math.Pow(x, this._lambda);
        }

    }

    /// <summary>
    /// Computes y = (a·x + b)^λ above the cutoff, and 0 at or below it.
    /// </summary>
    public class dng_parametric_curve_type_1 : dng_1d_function
    {
        float _lambda;
        float _a;
        float _b;
        float _cutoff;

        public dng_parametric_curve_type_1(float[] kTable)
        {

            this._lambda = kTable[0];
            this._a = kTable[1];
            this._b = kTable[2];

            // The cutoff is where a·x + b reaches 0; for example, a = 1 and b = −0.1 give 0.1. It
            // is float division, so a = 0 yields an infinity or NaN rather than an exception.
            this._cutoff = -this._b / this._a;
        }

        public dng_parametric_curve_type_1(float lambda, float a, float b)
        {
            this._lambda = lambda;
            this._a = a;
            this._b = b;
            this._cutoff = -this._b / this._a;
        }

        public override double Evaluate(double x)
        {
            if (x > this._cutoff)
            {
                return Math.Pow(this._a * x + this._b, this._lambda);
            }
            return 0;
        }

    }

    /// <summary>
    /// Works like type 1 with c added above the cutoff; at or below the cutoff the output is the
    /// constant c.
    /// </summary>
    public class dng_parametric_curve_type_2 : dng_1d_function
    {

        float _lambda;
        float _a;
        float _b;
        float _c;
        float _cutoff;

        public dng_parametric_curve_type_2(float[] kTable)
        {

            this._lambda = kTable[0];
            this._a = kTable[1];
            this._b = kTable[2];
            this._c = kTable[3];

            this._cutoff = -this._b / this._a;
        }

        public dng_parametric_curve_type_2(float lambda, float a, float b, float c)
        {

            this._lambda = lambda;
            this._a = a;
            this._b = b;
            this._c = c;

            this._cutoff = -this._b / this._a;
        }

        public override double Evaluate(double x)
        {
            if (x > this._cutoff)
            {
                return Math.Pow(this._a * x + this._b, this._lambda) + this._c;
            }
            return this._c;
        }

    }

    /// <summary>
    /// Uses the power segment (a·x + b)^λ above the cutoff and the line m·x at or below it; the
    /// cutoff is given directly rather than derived.
    /// </summary>
    public class dng_parametric_curve_type_3 : dng_1d_function
    {
        float _lambda;
        float _a;
        float _b;
        float _m;
        float _cutoff;

        public dng_parametric_curve_type_3(float[] kTable)
        {
            this._lambda = kTable[0];
            this._a = kTable[1];
            this._b = kTable[2];
            this._m = kTable[3];
            this._cutoff = kTable[4];
        }

        /// <summary>
        /// Parameters c and d fill _m and _cutoff, matching kTable[3] and kTable[4] in the array
        /// constructor.
        /// </summary>
        public dng_parametric_curve_type_3(float lambda = 2.40004f, float a = 0.947861f, float b = 0.052139f, float c = 0.077393f, float d = 0.040451f)
        {
            this._lambda = lambda;
            this._a = a;
            this._b = b;
            this._m = c;
            this._cutoff = d;
        }

        public override double Evaluate(double x)
        {
            if (x > _cutoff)
            {
                return Math.Pow(_a * x + _b, _lambda);
            }
            return _m * x;
        }
    }

    /// <summary>
    /// Splits at d: (a·x + b)^λ + e above it, c·x + f at or below it. The kTable order is λ, a, b,
    /// c, d, e, f.
    /// </summary>
    public class dng_parametric_curve_type_4 : dng_1d_function
    {

        float _lambda;
        float _a;
        float _b;
        float _c;
        float _d;
        float _e;
        float _f;

        public dng_parametric_curve_type_4(float[] kTable)
        {

            this._lambda = kTable[0];
            this._a = kTable[1];
            this._b = kTable[2];
            this._c = kTable[3];
            this._d = kTable[4];
            this._e = kTable[5];
            this._f = kTable[6];
        }

        public dng_parametric_curve_type_4(float lambda, float a, float b, float c, float d, float e, float f)
        {

            this._lambda = lambda;
            this._a = a;
            this._b = b;
            this._c = c;
            this._d = d;
            this._e = e;
            this._f = f;
        }

        public override double Evaluate(double x)
        {

            if (x > this._d)
            {
                return Math.Pow(this._a * x + this._b, this._lambda) + this._e;
            }

            return this._c * x + this._f;
        }
    }

    /// <summary>
    /// Swaps Evaluate and EvaluateInverse of the wrapped function, so wrapping twice restores the
    /// original mapping; IsIdentity passes through.
    /// </summary>
    public class dng_1d_inverse : dng_1d_function
    {
        protected readonly dng_1d_function fFunction;

        public dng_1d_inverse(dng_1d_function f)
        {
            fFunction = f;
        }

        public override bool IsIdentity()
        {
            return fFunction.IsIdentity();
        }

        public override double Evaluate(double x)
        {
            return fFunction.EvaluateInverse(x);
        }

        public override double EvaluateInverse(double y)
        {
            return fFunction.Evaluate(y);
        }

    }

    /// <summary>
    /// Returns 1 for negative d, a Gaussian from 0 to falloffLength, and 0 beyond. The non-linear
    /// mode also bends the last tenth of that range down to exactly 0.
    /// </summary>
    public class dng_function_brush : dng_1d_function
    {

        protected bool _isLinear;
        protected double _radius;
        protected double _feather;
        protected double _actualFeather;
        protected double _hardness;
        protected double _actualRadius;
        protected double _falloffStart;
        protected double _falloffLength;
        protected double _sigma;
        protected double _rounding;

        public dng_function_brush(double radius,
                                  double hardness,
                                  bool linear)
        {

            _isLinear = linear;

            _radius = radius;

            _hardness = hardness;
            _feather = 1.0 - hardness;

            _actualFeather = _feather;

            // Worked case, radius 10 and hardness 0.5: feather 0.5, actual radius 10 + 6.5·0.5 =
            // 13.25, falloff start 10·(−0.1625 + 0.825) = 6.625, falloff length 6.625.
            _actualRadius = _radius + (_radius * 0.65) * _actualFeather;

            _falloffStart = _radius * (-0.65 * _hardness * _hardness + 1.65 * _hardness);
            // Hardness 1 gives zero feather and a falloff length of 0, so every positive d returns
            // 0.
            _falloffLength = _actualRadius - _falloffStart;

            // σ is the falloff length over 3.5 (linear) or 2.355, stored as −1/(2σ²) so Evaluate
            // only multiplies; the worked case gives about −0.0632. At d = falloffLength the raw
            // Gaussian is exp(−6.125) ≈ 0.002 when linear and about 0.0625 otherwise.
            _sigma = _falloffLength / (_isLinear ? 3.5 : 2.355);
            _sigma = -0.5 / (_sigma * _sigma);

            // Rounding starts at 90 percent of the falloff length, which is 5.9625 in the worked
            // case.
            _rounding = MathHelper.Lerp(0.0, _falloffLength, 0.9);
        }

        public override double Evaluate(double d)
        {

            if (d < 0.0)
            {
                return 1.0;
            }

            if (d > _falloffLength)
            {
                return 0.0;
            }

            double t;

            t = Math.Exp(d * d * _sigma);

            // Here a rises from 0 at the rounding point to 1 at falloffLength, so the blend toward
            // 0 ends at exactly 0.
            if (!_isLinear && d > _rounding)
            {

                double a;

                a = (d - _rounding) / (_falloffLength * 0.1);
                a = 1.0 - Math.Sqrt(1.0 - a * a * a);

                return MathHelper.Lerp(t, 0.0, a);
            }

            return t;
        }

    }

    /// <summary>
    /// Reads a dng_1d_table by linear interpolation; the constructor is protected, so only derived
    /// classes create one.
    /// </summary>
    public class dng_lut_function : dng_1d_function
    {

        private dng_1d_table fTable;

        protected dng_lut_function(dng_1d_table table)
        {
            this.fTable = table;
        }

        public override double Evaluate(double x)
        {
            return fTable.Interpolate((float)x);
        }

    }

    public class dng_lut_nearest_function : dng_1d_function
    {

        private dng_1d_table fTable;

        public dng_lut_nearest_function(dng_1d_table table)
        {
            this.fTable = table;
        }

        public override unsafe double Evaluate(double x)
        {
            // Rounds x·Count to the nearest entry, with no interpolation: Count 4096 and x =
            // 0.5001 give 2048.91, so index 2048. For x in [0, 1] the index stays within 0..Count.
            int index = (int)((x * fTable.Count) + 0.5);
            return ((float*)fTable.Table)[index];
        }

    }

    /// <summary>
    /// 1-D function with programmable input and output ranges, sampled
    /// at equally spaced input points across the input range;
    /// </summary>
    public class dng_1d_table : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Sets the smallest allowed Count, which also keeps Count &gt;&gt; 8 at least 1 in
        /// DoUntabulate.
        /// </summary>
        public const int kMinTableSize = 256;
        /// <summary>
        /// Counts intervals: entry i samples input i / fCount, and slot fCount + 1 repeats entry
        /// fCount so reads one past the end stay in the buffer.
        /// </summary>
        private readonly int fCount;

        protected override bool ReleaseHandle()
        {
            LibRaw.Windows.windows.free(this.handle);
            return true;
        }

        public dng_1d_table(int count = 4096)
            : base(true)
        {
            // Count must be a power of two and at least 256; 4096 passes, while 3000 fails because
            // 3000 & 2999 is non-zero.
            this.fCount = count;

            if (count < kMinTableSize)
            {
                throw new ArgumentException("count", "count must be at least kMinTableSize");
            }

            if ((count & (count - 1)) != 0)
            {
                throw new ArgumentException("count", "count must be power of 2");
            }

            // Sizes the block for fCount + 2 floats (4096 gives 16392 bytes); the handle then owns
            // it and ReleaseHandle frees it.
            int size = (this.fCount + 2) * sizeof(float);
            var memory = LibRaw.Windows.windows.calloc(new IntPtr(size), new IntPtr(64));
            LibRaw.Windows.windows.memset(memory, new UIntPtr((uint)size));
            this.SetHandle(memory);
        }

        public dng_1d_table(float[] table)
            : base(true)
        {
            // The array holds both ends of every interval, so 257 values give Count 256.
            this.fCount = table.Length - 1;

            if (this.fCount < kMinTableSize)
            {
                throw new ArgumentException("count", "count must be at least kMinTableSize");
            }

            if ((this.fCount & (this.fCount - 1)) != 0)
            {
                throw new ArgumentException("count", "count must be power of 2");
            }

            int size = (this.fCount + 2) * sizeof(float);
            IntPtr memory = LibRaw.Windows.windows.calloc(new IntPtr(size), new IntPtr(64));
            LibRaw.Windows.windows.memset(memory, new UIntPtr((uint)size));
            this.SetHandle(memory);

            for (int index = 0; index <= this.fCount; index++)
            {
                this[index] = table[index];
            }

            this[this.fCount + 1] = this[this.fCount];
        }

        public int Count
        {
            get
            {
                return this.fCount;
            }
        }

        /// <summary>
        /// Tabulates a function on [0, 1]. Without subSample every entry is evaluated; with it,
        /// only the two ends are evaluated here and DoUntabulate bisects between them.
        /// </summary>
        public unsafe void Initialize(dng_1d_function function, bool subSample = false)
        {
            var entries = (float*)this.handle;
            if (subSample)
            {
                float v0 = (float)function.Evaluate(0.0);
                float v1 = (float)function.Evaluate(1.0);

                // The tolerance is 1/256 of the output span, but never below 1/256: outputs 0 to 1
                // give 0.0039, and outputs 0 to 4 give 0.0156.
                float tiny = MathF.Max(MathF.Abs(v1 - v0), 1.0f) * (1.0f / 256.0f);

                entries[0] = v0;
                entries[fCount] = v1;

                // Crudely sample the 1-D function with successively smaller intervals until small enough.

                DoUntabulate(function, 0, this.Count, tiny);
            }
            else
            {
                for (int index = 0; index <= this.Count; index++)
                {
                    double input = index * (1.0 / this.Count);

                    double output = function.Evaluate(input);

                    entries[index] = (float)output;
                }
            }

            // Pads the extra slot so Interpolate and Expand16 can read one past the last sample.
            entries[this.fCount + 1] = entries[this.fCount];
        }

        /// <summary>
        /// Interpolates for x in [0, 1]: Count 256 and x = 0.5 give pos 128 and d 0. x = 1 reads
        /// entry 256 plus the padding entry with weight 0.
        /// </summary>
        public unsafe float Interpolate(float x)
        {
            var entries = (float*)this.handle;
            float xScaled = x * fCount;
            float pos = (int)xScaled;
            float d = xScaled - pos;
            return entries[(int)pos] * (1.0f - d) + entries[(int)pos + 1] * d;
        }

        public nint Table
        {
            get
            {
                return this.handle;
            }
        }

        public unsafe float this[int index]
        {
            get
            {
                return ((float*)this.handle)[index];
            }
            set
            {
                ((float*)this.handle)[index] = value;
            }
        }

        /// <summary>
        /// Pins the array so its address stays fixed while the pointer overload writes 65536
        /// values; the array needs at least that many entries.
        /// </summary>
        public void Expand16(ushort[] table16)
        {
            var tableHandle = GCHandle.Alloc(table16, GCHandleType.Pinned);
            nint table16ptr = tableHandle.AddrOfPinnedObject();
            this.Expand16(table16ptr);
            tableHandle.Free();
        }

        /// <summary>
        /// Fills outputs for inputs j / 65535 by walking the table's intervals. t, the position
        /// inside the current interval, grows by Count / 65535 per output, so with Count 4096 each
        /// interval covers about 16 outputs. Values from 0 to 1 map to 0..65535, and the + 0.5
        /// rounds them.
        /// </summary>
        public unsafe void Expand16(nint table16)
        {
            var entries = (byte*)this.handle;
            double scale = this.fCount / (double)0xFFFF;

            double x0 = this[0];
            double x1 = this[1];

            double a = x0 * 0xFFFF + 0.5;
            double b = (x1 - x0) * 0xFFFF;

            int index1 = 1;

            double t = 0;

            for (int j = 0; j < 0x10000; j++)
            {
                int table16Index = j * sizeof(ushort);
                var input = table16 + table16Index;
                *(ushort*)input = (ushort)(a + (b * t));

                t += scale;

                // Past the interval's end, moves to the next pair of entries and keeps the
                // remainder of t.
                if (t > 1.0)
                {
                    index1++;
                    t -= 1.0;

                    x0 = x1;
                    x1 = ((float*)entries)[index1];

                    a = x0 * 0xFFFF + 0.5;
                    b = (x1 - x0) * 0xFFFF;
                }
            }

        }
        /// <summary>
        /// Bisects entries lower..upper recursively; their end values must already be set.
        /// </summary>
        private unsafe void DoUntabulate(dng_1d_function function, int lower, int upper, float tiny)
        {
            var entries = (float*)this.handle;
            int k = upper - lower;
            bool needsSubsampling = false;

            // A span wider than Count / 256 (16 entries for Count 4096) is always split; narrower
            // spans are split only when their ends differ by more than tiny.
            if (k > (this.fCount >> 8))
            {
                needsSubsampling = true;
            }
            else
            {
                float upperVal = entries[upper];
                float lowerVal = entries[lower];
                float diff = System.Math.Abs(upperVal - lowerVal);

                if (diff > tiny)
                {
                    needsSubsampling = true;
                }
            }

            if (needsSubsampling)
            {
                int midpoint = (lower + upper) >> 1;

                entries[midpoint] = (float)function.Evaluate(midpoint * (1.0 / (float)this.fCount));

                // At width 2 the midpoint is the only interior entry, so the recursion stops.
                if (k > 2)
                {
                    DoUntabulate(function, lower, midpoint, tiny);
                    DoUntabulate(function, midpoint, upper, tiny);
                }
            }
            else
            {
                // The span is flat enough, so its interior entries are filled along the straight
                // line between the ends; width 16 gets 15 values.
                double v0 = entries[lower];
                double slope = (entries[upper] - v0) / k;
                int j;

                for (j = lower + 1; j < upper; j++)
                {
                    v0 += slope;

                    entries[j] = (float)v0;
                }
            }
        }
    }
}

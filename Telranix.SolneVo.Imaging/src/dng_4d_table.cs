/*
 * Holds four one-dimensional lookup curves packed side by side in a 64-byte-aligned unmanaged
 * buffer of float4 entries, which is freed through the SafeHandle release path. A table is filled
 * either by copying four dng_1d_table objects or by Initialize, which samples four dng_1d_function
 * curves densely or adaptively through calc. Interpolate then looks up each of its four inputs in
 * its own channel with linear interpolation, and Table exposes the raw buffer pointer.
 */
using System;
using System.Numerics;

using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// This class stores large table which are linked to pointer to be used by C++ interop.
    /// </summary>
    public class dng_4d_table : SafeHandleZeroOrMinusOneIsInvalid
    {

        #region Constructor

        public dng_4d_table(int count = 4096) : base(true)
        {
            if (count < kMinTableSize)
            {
                throw new ArgumentException("count", "count must be at least kMinTableSize");
            }

            // A power of two has a single set bit, so count & (count - 1) is zero: 4096 & 4095 is
            // 0, while 3000 & 2999 is not.
            if ((count & (count - 1)) != 0)
            {
                throw new ArgumentException("count", "count must be power of 2");
            }

            fCount = count;
            // Reserves fCount + 2 entries of four 4-byte floats; for the default 4096 this is 4098
            // * 16 = 65568 bytes, zeroed before use.
            int mem = ((fCount + 2) * 4)*4;
            IntPtr tablehandle = NativeMethods.AlignedMalloc(new IntPtr(mem), new IntPtr(64));
            NativeMethods.ZeroMemory(tablehandle, new UIntPtr((uint)mem));
            SetHandle(tablehandle);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies entries 0 through Count of each source table into one float4 channel; no zeroing
        /// is needed because every entry, including the padding one, is written.
        /// </summary>
        public unsafe dng_4d_table(dng_1d_table t1, dng_1d_table t2, dng_1d_table t3, dng_1d_table t4) : base(true)
        {

            if (t1.Count < kMinTableSize)
            {
                throw new ArgumentException("count", "count must be at least kMinTableSize");
            }

            if ((t1.Count & (t1.Count - 1)) != 0)
            {
                throw new ArgumentException("count", "count must be power of 2");
            }

            if ((t1.Count != t2.Count) || (t1.Count != t3.Count) || (t1.Count != t4.Count))
            {
                throw new ArgumentException("tables", "tables have same size");
            }

            fCount = t1.Count;

            SetHandle(NativeMethods.AlignedMalloc(new IntPtr((fCount + 2) * 4*4), new IntPtr(64)));
            float4* p = (float4*) handle;
            for (int i = 0; i <= fCount; i++)
            {
                p[i] = new float4(t1[i], t2[i], t3[i], t4[i]);
            }
            // The padding entry repeats the last sample, so Interpolate at an input of 1.0 blends
            // two equal values.
            p[fCount + 1] = p[fCount];
        }

        /// <summary>
        /// Release used resource when handle is no more used.
        /// </summary>
        /// <returns>True on success</returns>
        protected override bool ReleaseHandle()
        {
            NativeMethods.AlignedFree(handle);
            return true;
        }

#endregion

#region Properties

        public int Count => fCount;

        /// <summary>
        /// Fills entries 0 through fCount with the four curves sampled at i / fCount, either at
        /// every index or adaptively through calc, then writes the padding entry.
        /// </summary>
        public unsafe void Initialize(dng_1d_function f1, dng_1d_function f2, dng_1d_function f3, dng_1d_function f4, bool subSample = false)
        {
            float4* table = (float4*)handle;
            
            if (subSample)
            {
                *table = new float4(
                    (float)f1.Evaluate(0.0),
                    (float)f2.Evaluate(0.0),
                    (float)f3.Evaluate(0.0),
                    (float)f4.Evaluate(0.0));

                table[fCount] = new float4(
                    (float)f1.Evaluate(1.0),
                    (float)f2.Evaluate(1.0),
                    (float)f3.Evaluate(1.0),
                    (float)f4.Evaluate(1.0));

                float4 delta = table[fCount] - table[0];

                delta = delta.Abs();

                // The tolerance is delta.Max(1.0f) divided by 256, and only its X component is
                // handed to calc, so one tolerance serves all four channels.
                float4 epsilon = delta.Max(1.0f) / 256.0f;

                // calc needs entries 0 and fCount already set, which the two writes above provide.
                calc(f1, f2, f3, f4, 0, fCount, epsilon.X);
            }
            else
            {
                for (int i = 0; i <= fCount; i++)
                {
                    // With fCount 4096, index 2048 samples every curve at x = 0.5.
                    double x = i / (double)fCount;
                    var x1 = (float)f1.Evaluate(x);
                    var x2 = (float)f2.Evaluate(x);
                    var x3 = (float)f3.Evaluate(x);
                    var x4 = (float)f4.Evaluate(x);
                    table[i] = new float4(x1, x2, x3, x4);
                }
            }

            table[fCount + 1] = table[fCount];
        }

        public unsafe float4 Interpolate(float x, float y, float z, float w)
        {
            float* p = (float*)handle;

            // Scaling by fCount and truncating picks the entry below the input and the fraction
            // toward the next one: x = 0.3 with fCount 512 gives 153.6, so entry 153 and dx = 0.6.
            // Inputs in 0..1 keep reads within entries 0 to fCount + 1.
            var x1 = x * fCount;
            var y1 = y * fCount;
            var z1 = z * fCount;
            var w1 = w * fCount;

            var ix0 = (int)x1;
            var iy0 = (int)y1;
            var iz0 = (int)z1;
            var iw0 = (int)w1;

            var dx = x1 - ix0;
            var dy = y1 - iy0;
            var dz = z1 - iz0;
            var dw = w1 - iw0;

            // Entry i's channel c sits at float offset i * 4 + c, so each input reads only its own
            // channel, and +4 below steps to the next entry's same channel.
            var ix = ix0 << 2;
            var iy = (iy0 << 2) + 1;
            var iz = (iz0 << 2) + 2;
            var iw = (iw0 << 2) + 3;

            var fx0 = p[ix + 0];
            var fx1 = p[ix + 4];
            var fy0 = p[iy];
            var fy1 = p[iy + 4];
            var fz0 = p[iz];
            var fz1 = p[iz + 4];
            var fw0 = p[iw];
            var fw1 = p[iw + 4];
            var ux = MathHelper.Lerp(fx0, fx1, dx);
            var uy = MathHelper.Lerp(fy0, fy1, dy);
            var uz = MathHelper.Lerp(fz0, fz1, dz);
            var uw = MathHelper.Lerp(fw0, fw1, dw);

            return new float4(ux, uy, uz, uw);
        }

        public IntPtr Table => handle;

        #endregion

        #region Static Fields

        public const int kMinTableSize = 512;

        #endregion

        #region Fields

        /// <summary>
        /// Number of intervals; the buffer holds fCount + 2 entries.
        /// </summary>
        private readonly int fCount;

        #endregion

        #region Methods

        /// <summary>
        /// Unchecked pointer access; only indices 0 through fCount + 1 lie inside the buffer.
        /// </summary>
        public unsafe float4 this[int index]
        {
            get => ((float4*)handle)[index];
            set => ((float4*)handle)[index] = value;
        }

        /// <summary>
        /// Fills the entries strictly between i0 and i1, whose end values must already be written,
        /// by recursive halving.
        /// </summary>
        private unsafe void calc(dng_1d_function f1,
                       dng_1d_function f2,
                       dng_1d_function f3,
                       dng_1d_function f4,
                 int i0, 
                 int i1,
                 float epsilon)
        {
            float4* table = (float4*)handle;
            int di = i1 - i0;

            // Spans wider than fCount / 256 are always split; with fCount 4096 that threshold is
            // 16, so every sixteenth entry gets an exact sample.
            if (di > (fCount >> 8))
            {
                // Shifting the integer sum keeps the midpoint an index; x / fCount then turns it
                // into the curve input.
                double x = (i0 + i1) >> 1;
                float4 y = new float4((float)f1.Evaluate(x / fCount),
                    (float)f2.Evaluate(x / fCount),
                    (float)f3.Evaluate(x / fCount),
                    (float)f4.Evaluate(x / fCount));

                table[(int)x] = y;

                if (di > 2)
                {
                    calc(f1, f2, f3, f4, i0, (int)x, epsilon);
                    calc(f1, f2, f3, f4, (int)x, i1, epsilon);
                    return;
                }
            }
            else
            {
                // On a narrow span, a midpoint sample is taken and the span split again if any
                // channel changes by more than epsilon between the ends.
                var delta = table[i1] - table[i0];

                bool needRefine = delta.Abs().X > epsilon || delta.Abs().Y > epsilon ||
                    delta.Abs().Z > epsilon || delta.Abs().W > epsilon;

                if (needRefine)
                {

                    int i = (i0 + i1) >> 1;
                    double x = i / (double)fCount;

                    table[i] = new float4((float)f1.Evaluate(x),
                        (float)f2.Evaluate(x),
                        (float)f3.Evaluate(x),
                        (float)f4.Evaluate(x));

                    if (di > 2)
                    {
                        calc(f1, f2, f3, f4, i0, i, epsilon);
                        calc(f1, f2, f3, f4, i, i1, epsilon);
                        return;
                    }
                }
                else
                {
                    // Otherwise the interior is filled by straight-line steps from table[i0]; a
                    // span of 16 adds one sixteenth of the difference per entry.
                    var y = table[i0];
                    var dy = (table[i1] - y) / (float)di;

                    for (int i = i0 + 1; i < i1; ++i)
                    {
                        y += dy;
                        table[i] = y;
                    }
                }
            }
        }

        #endregion

    }
}

/*
 * Provides single-precision math helpers as extension methods on float. The wrappers pass the
 * value to System.Math, which works in double, and cast the result back to float; Abs calls the
 * float overload directly. Two rational tone-mapping curves and Square are computed entirely in
 * float.
 */
using System;
using System.Runtime.CompilerServices;

namespace SolneVo.Mathematics
{
    public static class MathF
    {
        public const Single PI = 3.1415927F;

        /// <summary>
        /// Maps 0 to 0 and approaches 0.933333 as x grows, the same end values as
        /// Uncharted2Tonemap, using a simpler rational.
        /// </summary>
        public static Single Uncharted2TonemapEst(this Single x)
        {
            return (0.933333F * x + 0.111111F) * x / (x * (x + 3.33333F) + 0.4F);
        }

        /// <summary>
        /// The final constant cancels the value at 0, since 0.004/0.06 is 0.0666…, so x = 0 gives
        /// about 0 and large x approaches 1 − 0.0667.
        /// </summary>
        public static Single Uncharted2Tonemap(this Single x)
        {
            return ((x * (0.15F * x + 0.05F) + 0.004f) / (x * (0.15F * x + 0.50F) + 0.06F) - 0.066666666F);
        }


        #region Native

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single Abs(this Single x)
        {
            return Math.Abs(x);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single Acos(this Single x)
        {
            // Inputs outside −1..1 give NaN, as Math.Acos does.
            return (Single)Math.Acos(x);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single Cos(this Single x)
        {
            return (Single)Math.Cos(x);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single IEEERemainder(this Single x, Single y)
        {
            return (Single)Math.IEEERemainder(x, y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single Pow(this Single x, Single y)
        {
            return (Single)Math.Pow(x, y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single Sin(this Single x)
        {
            return (Single)Math.Sin(x);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single Sqrt(this Single x)
        {
            return (Single)Math.Sqrt(x);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single Tan(this Single x)
        {
            return (Single)Math.Tan(x);
        }

        #endregion

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Single Square(this Single x)
        {
            return x * x;
        }
    }
}

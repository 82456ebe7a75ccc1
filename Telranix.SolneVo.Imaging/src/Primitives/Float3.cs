/*
 * Holds a colour as three floats, normally in the range 0 to 1, and converts to and from a packed
 * 32-bit int whose low byte is blue, then green, then red. The arithmetic operators work per
 * component on their by-value copies, so the operands passed in are never changed. Clip and
 * ToChannel bring results back into range before packing.
 */
using System;

namespace Telranix.SolneVo.Imaging.Primitives
{
    public struct Float3
    {
        public float B;

        public float G;

        public float R;

        /// <summary>
        /// The top byte is ignored. For example, 0x00FF8000 gives R = 1, G = 128/255 ≈ 0.502 and B
        /// = 0.
        /// </summary>
        public Float3(int value)
        {
            B = (value & 0xff) / 255f;
            G = ((value >> 8) & 0xff) / 255f;
            R = ((value >> 16) & 0xff) / 255f;
        }

        /// <summary>
        /// Takes the components in R, G, B order; the fields are laid out B, G, R.
        /// </summary>
        public Float3(float r, float g, float b)
        {
            B = b;
            G = g;
            R = r;
        }

        /// <summary>
        /// Clamps each component to 0..1 in place; a NaN component fails both tests and is left as
        /// it is.
        /// </summary>
        public void Clip()
        {
            if (B < 0)
                B = 0;
            else if (B > 1)
                B = 1;

            if (G < 0)
                G = 0;
            else if (G > 1)
                G = 1;

            if (R < 0)
                R = 0;
            else if (R > 1)
                R = 1;
        }

        /// <summary>
        /// Mean of the absolute component values; for example, (R 0.3, G -0.6, B 0) gives 0.3.
        /// </summary>
        public float Norm1()
        {
            return (Math.Abs(B) + Math.Abs(G) + Math.Abs(R)) / 3;
        }

        public static Float3 operator +(Float3 x, Float3 y)
        {
            x.B += y.B;
            x.G += y.G;
            x.R += y.R;

            return x;
        }

        public static Float3 operator -(Float3 x, Float3 y)
        {
            x.B -= y.B;
            x.G -= y.G;
            x.R -= y.R;

            return x;
        }

        public static Float3 operator *(Float3 x, float y)
        {
            x.B *= y;
            x.G *= y;
            x.R *= y;

            return x;
        }

        public static Float3 operator /(Float3 x, float y)
        {
            x.B /= y;
            x.G /= y;
            x.R /= y;

            return x;
        }

        public static Float3 operator *(float x, Float3 y)
        {
            y.B *= x;
            y.G *= x;
            y.R *= x;

            return y;
        }

        /// <summary>
        /// Values outside 0..1 saturate, and others round to nearest by adding 0.5 before
        /// truncating, so 0.5 becomes 128.
        /// </summary>
        public static byte ToChannel(float f)
        {
            if (f < 0)
                return 0;

            if (f > 1.0f)
                return 255;

            return (byte)(f * 255.0f + 0.5f);
        }

        /// <summary>
        /// The top byte is always 0xFF, so new Float3(v).ToInt() keeps the colour bytes of v but
        /// not its top byte.
        /// </summary>
        public int ToInt()
        {
            return unchecked((int)0xFF000000) | (ToChannel(R) << 16) | (ToChannel(G) << 8) | ToChannel(B);
        }
    }
}

using System;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging.Helpers;
using System.Runtime;

namespace Telranix.SolneVo.Imaging.Primitives;

using ColorHelper = Telranix.SolneVo.Imaging.Helpers.ColorHelper;
    /// <summary>
    /// Pixel with linear (scRGB) float channels r, g, b and alpha a. Every constructor sets alpha
    /// to 1, so every operator and adjustment below returns an opaque pixel whatever alpha its
    /// inputs had.
    /// </summary>
    public struct PixelRgb128F :  IFormattable
    {
        internal float r;
        internal float g;
        internal float b;
        internal float a;

        public static PixelRgb128F Black => darkness;

        public static  PixelRgb128F White => brightness;

        public static PixelRgb128F Gray => gray;

        /// <summary>
        /// ScRgb Red 
        /// </summary>
        public float ScR
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => r;
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set => r = value;
        }


        /// <summary>
        /// ScRgb Green 
        /// </summary>
        public float ScG
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => g;
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set => g = value;
        }

        /// <summary>
        /// ScRgb Blue 
        /// </summary>
        public float ScB
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => b;
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set => b = value;
        }
        
        /// <summary>
        /// The byte channel properties convert through ColorHelper. The getter encodes the linear
        /// value to an sRGB byte, and the setter decodes a byte into linear space, so a get after a
        /// set may not return the same float.
        /// </summary>
        public byte R
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => ColorHelper.ScRgbTosRgb(r);
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set => r = ColorHelper.sRgbToScRgb(value);
        }
        
        public byte G
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => ColorHelper.ScRgbTosRgb(g);
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set => g = ColorHelper.sRgbToScRgb(value);
        }
        
        public byte B
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => ColorHelper.ScRgbTosRgb(b);
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set => b = ColorHelper.sRgbToScRgb(value);
        }

        /// <summary>
        /// ScRgb Gray 
        /// </summary>
        public float ScL
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => ScR * 0.2126f + ScG * 0.7152f + ScB * 0.0722f;
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set => r = g = b = value;
        }

        public byte L
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => ColorHelper.ScRgbTosRgb(ScL);
            // Stores the decoded linear value in all channels, so L reads back the byte only
            // within the converter's rounding.
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set => r = g = b = ColorHelper.sRgbToScRgb(value);
        }

        /// <summary>
        /// minimun value in ScRgb
        /// </summary>
        public float Minimun
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => Math.Min(Math.Min(r, g), b);
        }

        /// <summary>
        /// Maximum value in ScRgb
        /// </summary>
        public float Maximum
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get => Math.Max(Math.Max(r, g), b);
        }

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public PixelRgb128F(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = 1;
        }

        /// <summary>
        /// Gray level between 0.0f and 1.0f
        /// </summary>
        /// <param name="l"></param>
        public PixelRgb128F(float l)
        {
            this.r = l;
            this.g = l;
            this.b = l;
            this.a = 1;
        }

        /// <summary>
        /// Needs at least three elements, otherwise an IndexOutOfRangeException is thrown. Extra
        /// elements are ignored, and alpha is not read from the array.
        /// </summary>
        public PixelRgb128F(float[] values)
        {
            this.r = values[0];
            this.g = values[1];
            this.b = values[2];
            this.a = 1;
        }

        /// <summary>
        /// Offset colors
        /// </summary>
        /// <param name="deltaR"></param>
        /// <param name="deltaG"></param>
        /// <param name="deltaB"></param>
        public void Offset(float deltaR, float deltaG, float deltaB)
        {
            // Mutates this instance in place. Like the operators, it does no clamping, so channels
            // may leave 0..1.
            this.r += deltaR;
            this.g += deltaG;
            this.b += deltaB;
        }

        /// <summary>
        /// Add one pixel to another
        /// </summary>
        /// <param name="pixel1">PixelRgb to add to</param>
        /// <param name="pixel2">PixelRgb to add. This is the PixelScRgb which is added</param>
        /// <returns>Pixel obtained by adding pixel2 to pixel 1</returns>
        public static PixelRgb128F operator +(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            return new PixelRgb128F(pixel1.r + pixel2.r, pixel1.g + pixel2.g, pixel1.b + pixel2.b);
        }

        /// <summary>
        /// Add colors to one pixel
        /// </summary>
        /// <param name="pixel1">PixelRgb to add to</param>
        /// <param name="s">Color to add</param>
        /// <returns>Pixel obtained by adding color to pixel 1</returns>
        public static PixelRgb128F operator +(PixelRgb128F pixel1, float s)
        {
            return new PixelRgb128F(pixel1.r + s, pixel1.g + s, pixel1.b + s);
        }

        /// <summary>
        /// Add one pixel to another (equivalent to +)
        /// </summary>
        /// <param name="pixel1">PixelRgb to add to</param>
        /// <param name="pixel2">PixelRgb to add. This is the PixelScRgb which is added</param>
        /// <returns>Pixel obtained by adding pixel2 to pixel 1</returns>
        public static PixelRgb128F Add(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            return new PixelRgb128F(pixel1.r + pixel2.r, pixel1.g + pixel2.g, pixel1.b + pixel2.b);
        }

        /// <summary>
        /// Substract one pixel from another
        /// </summary>
        /// <param name="pixel1">PixelRgb to substract from</param>
        /// <param name="pixel2">PixelRgb to substract. This is the PixelScRgb which is removed</param>
        /// <returns>Pixel obtained by substracting pixel2 from pixel 1</returns>
        public static PixelRgb128F operator -(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            return new PixelRgb128F(pixel1.r - pixel2.r, pixel1.g - pixel2.g, pixel1.b - pixel2.b);
        }

        /// <summary>
        /// Substract one pixel from another
        /// </summary>
        /// <param name="pixel1">PixelRgb to substract from</param>
        /// <param name="s">color to substract</param>
        /// <returns>Pixel obtained by substracting color from pixel 1</returns>
        public static PixelRgb128F operator -(PixelRgb128F pixel1, float s)
        {
            return new PixelRgb128F(pixel1.r - s, pixel1.g - s, pixel1.b - s);
        }

        /// <summary>
        /// Substract one pixel from another (equivalent to -)
        /// </summary>
        /// <param name="pixel1">PixelRgb to substract from</param>
        /// <param name="pixel2">PixelRgb to substract. This is the PixelScRgb which is removed</param>
        /// <returns>Pixel obtained by substracting pixel2 from pixel 1</returns>
        public static PixelRgb128F Subtract(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            return new PixelRgb128F(pixel1.r - pixel2.r, pixel1.g - pixel2.g, pixel1.b - pixel2.b);
        }

        /// <summary>
        /// Multiply 2 pixel together
        /// </summary>
        /// <param name="pixel1">First pixel to multiply</param>
        /// <param name="pixel2">Second pixel to multiply</param>
        /// <returns>Multiplication of the pixels</returns>
        public static PixelRgb128F operator *(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            // Component-wise product, not a colour blend. Alpha is reset to 1 by the constructor.
            return new PixelRgb128F(pixel1.r * pixel2.r, pixel1.g * pixel2.g, pixel1.b * pixel2.b);
        }

        /// <summary>
        /// Multiply one pixel by a color
        /// </summary>
        /// <param name="pixel1">Pixel to multiply</param>
        /// <param name="s">Value to multiply</param>
        /// <returns>Multiplication of the pixel by the color</returns>
        public static PixelRgb128F operator *(PixelRgb128F pixel1, float s)
        {
            return new PixelRgb128F(pixel1.r * s, pixel1.g * s, pixel1.b * s);
        }

        /// <summary>
        /// Multiply 2 pixel together (equivalent to *)
        /// </summary>
        /// <param name="pixel1">First pixel to multiply</param>
        /// <param name="pixel2">Second pixel to multiply</param>
        /// <returns>Multiplication of the pixels</returns>
        public static PixelRgb128F Multiply(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            return new PixelRgb128F(pixel1.r * pixel2.r, pixel1.g * pixel2.g, pixel1.b * pixel2.b);
        }

        /// <summary>
        /// Multiply one pixel by a color
        /// </summary>
        /// <param name="pixel1">Pixel to multiply</param>
        /// <param name="pixel2">Pixel to multiply</param>
        /// <returns>Multiplication of the pixel by the color</returns>
        public static PixelRgb128F Multiply(PixelRgb128F pixel1, float pixel2)
        {
            return new PixelRgb128F(pixel1.r * pixel2, pixel1.g * pixel2, pixel1.b * pixel2);
        }

        /// <summary>
        /// Divide 2 pixel together (numerator then denominator)
        /// </summary>
        /// <param name="pixel1">First pixel to divide</param>
        /// <param name="pixel2">Second pixel to divide</param>
        /// <returns>Division of the pixels (pixel1 / pixel2)</returns>
        public static PixelRgb128F operator /(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            // Float division by a zero channel gives infinity or NaN, not an exception.
            return new PixelRgb128F(pixel1.r / pixel2.r, pixel1.g / pixel2.g, pixel1.b / pixel2.b);
        }

        /// <summary>
        /// Divide one pixel by a color
        /// </summary>
        /// <param name="pixel1">Pixel to divide</param>
        /// <param name="s">Color to divide</param>
        /// <returns>Division of the pixel by a color</returns>
        public static PixelRgb128F operator /(PixelRgb128F pixel1, float s)
        {
            return new PixelRgb128F(pixel1.r / s, pixel1.g / s, pixel1.b / s);
        }

        /// <summary>
        /// Divide 2 pixel together (equivalent to /)
        /// </summary>
        /// <param name="pixel1">First pixel to divide</param>
        /// <param name="pixel2">Second pixel to divide</param>
        /// <returns>Division of the pixels</returns>
        public static PixelRgb128F Divide(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            return new PixelRgb128F(pixel1.r / pixel2.r, pixel1.g / pixel2.g, pixel1.b / pixel2.b);
        }

        /// <summary>
        /// Compare 2 pixels
        /// </summary>
        /// <param name="pixel1">First pixel to compare</param>
        /// <param name="pixel2">Second pixel to compare</param>
        /// <returns>True if the 2 pixels are exactly the same</returns>
        public static bool operator ==(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            // Only r, g and b are compared; alpha plays no part in equality. With ==, a NaN
            // channel makes two pixels unequal even to themselves.
            return (pixel1.r == pixel2.r) && (pixel1.g == pixel2.g) && (pixel1.b == pixel2.b);
        }

        /// <summary>
        /// Compare 2 pixels
        /// </summary>
        /// <param name="pixel1">First pixel to compare</param>
        /// <param name="pixel2">Second pixel to compare</param>
        /// <returns>True if the 2 pixels are different</returns>
        public static bool operator !=(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {
            return !(pixel1 == pixel2);
        }


        /// <summary>
        /// Compare 2 pixels (equivalent to ==)
        /// </summary>
        /// <param name="pixel1">First pixel to compare</param>
        /// <param name="pixel2">Second pixel to compare</param>
        /// <returns>True if the 2 pixels are exactly the same</returns>
        public static bool Equals(PixelRgb128F pixel1, PixelRgb128F pixel2)
        {

            // float.Equals treats NaN as equal to NaN, so this can return true where == returns
            // false for the same pixels.
            return pixel1.r.Equals(pixel2.r) && pixel1.g.Equals(pixel2.g) && pixel1.b.Equals(pixel2.b);
        }

        /// <summary>
        /// Compare two pixels
        /// </summary>
        /// <param name="o">Object that must be Pixel</param>
        /// <returns>True if the 2 pixels are the same</returns>
        public override bool Equals(object o)
        {
            // A boxed pixel of any other type, or null, is never equal.
            if ((null == o) || !(o is PixelRgb128F))
            {
                return false;
            }
            return PixelRgb128F.Equals(this, (PixelRgb128F)o);
        }

        /// <summary>
        /// Compare two pixels
        /// </summary>
        /// <param name="value">Pixel to compare to this</param>
        /// <returns>True if the 2 pixels are the same</returns>
        public bool Equals(PixelRgb128F value)
        {
            return PixelRgb128F.Equals(this, value);
        }

        /// <summary>
        /// Get HashCode of a pixel
        /// </summary>
        /// <returns>Hashcode of this pixel</returns>
        public override int GetHashCode()
        {
            int hash;

            // Combines only the colour channels, matching equality that ignores alpha.
            hash = r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode();
            return (hash);
        }


        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>string</returns>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public override string ToString()
        {
            return ConvertToString(null /* format string */, null /* format provider */);
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <param name="provider">Format provider</param>
        /// <returns>string</returns>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null /* format string */, provider);
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <param name="format">Format string</param>
        /// <param name="provider">Format provider</param>
        /// <returns>string</returns>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        // Helper to Convert to string.
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            // Index 0 is the culture's list separator and indices 1 to 3 are r, g and b. A null
            // format produces "{1:}", which uses the default numeric format.
            var separator = TokenizerHelper.GetNumericListSeparator(provider);
            return String.Format(provider, "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}", separator, r, g, b);
        }

        /// <summary>
        /// f = 0 returns pixel1 and f = 1 returns pixel2. Values outside 0..1 extrapolate, which
        /// Saturation and Vibrance rely on.
        /// </summary>
        public static PixelRgb128F Lerp(PixelRgb128F pixel1, PixelRgb128F pixel2, float f)
        {
            return new PixelRgb128F(pixel1.r + (pixel2.r - pixel1.r) * f,
                                pixel1.g + (pixel2.g - pixel1.g) * f,
                                pixel1.b + (pixel2.b - pixel1.b) * f);
        }


        /// <summary>
        /// Blends from a uniform gray level towards a pixel. For example, Lerp(0.2, (1, 0, 0), 0.5)
        /// gives (0.6, 0.1, 0.1).
        /// </summary>
        public static PixelRgb128F Lerp(float pixel1, PixelRgb128F pixel2, float f)
        {
            return new PixelRgb128F(pixel1 + (pixel2.r - pixel1) * f,
                                pixel1 + (pixel2.g - pixel1) * f,
                                pixel1 + (pixel2.b - pixel1) * f);
        }

        public static PixelRgb128F Lerp(PixelRgb128F pixel1, float pixel2, float f)
        {
            return new PixelRgb128F(pixel1.r + (pixel2 - pixel1.r) * f,
                                pixel1.g + (pixel2 - pixel1.g) * f,
                                pixel1.b + (pixel2 - pixel1.b) * f);
        }

        public static PixelRgb128F Lerp(float pixel1, float pixel2, float f)
        {
            return new PixelRgb128F(pixel1 + (pixel2 - pixel1) * f);
        }

        /// <summary>
        /// sRGB encoding of a linear value, clamped to 0..1: a linear segment below 0.0031308, a
        /// power curve above. Example: 0.5 maps to about 0.735.
        /// </summary>
        private static float GammaCorrectionAbove(float a)
        {
            if (a <= 0)
                return 0;

            if (a <= 0.0031308)
                return a * 12.92f;

            if (a < 1)
                return 1.055f * (float)Math.Pow(a, 1 / 2.4) - 0.055f;

            return 1;
        }

        /// <summary>
        /// Inverse of GammaCorrectionAbove, decoding an sRGB value to linear and clamping to 0..1.
        /// Example: 0.5 maps to about 0.214.
        /// </summary>
        private static float GammaCorrectionBelow(float a)
        {
            if (a <= 0)
                return 0;

            if (a <= 0.04045)
                return a / 12.92f;

            if (a < 1)
                return (float)(Math.Pow((a + 0.055) / 1.055, 2.4));

            return 1;
        }

        /// <summary>
        /// Brightens dark tones by a factor 4^(shadow·(1−l)³), which fades to 1 as luminance
        /// approaches 1. Example: l = 0.2 with shadow = 1 gives about 4^0.512 ≈ 2.03, so l ≈ 0.41.
        /// The result is a gray pixel; the input hue is not kept.
        /// </summary>
        public static PixelRgb128F Shadow(PixelRgb128F pixel, float shadow)
        {
            var l = pixel.ScL;
            var div = (float)Math.Pow(4, shadow * (1-l) * (1 - l) * (1 - l));
            l = l * div;

            return new PixelRgb128F(l, l, l);
        }

        public static PixelRgb128F Highlight(PixelRgb128F pixel, float exposureFactor)
        {
            var l = pixel.ScL;
            // Despite the parameter name, exposureFactor is used as a power (gamma) exponent here.
            var exposure = PixelRgb128F.Gamma(pixel, exposureFactor);

            // Only pixels above mid luminance change, with weight growing linearly from 0 at l =
            // 0.5 to 1 at l = 1. For example, l = 0.75 gives a half blend.
            return l > 0.5f ? PixelRgb128F.Lerp(pixel, exposure, (l - 0.5f) * 2f) : pixel;
        }

        public static PixelRgb128F Gamma(PixelRgb128F pixel, float gamma)
        {
            // Math.Pow of a negative channel with a non-integer exponent returns NaN, so channels
            // are expected to be non-negative.
            return new PixelRgb128F((float)Math.Pow(pixel.r, gamma), (float)Math.Pow(pixel.g, gamma), (float)Math.Pow(pixel.b, gamma));
        }

        public static PixelRgb128F Exposure(PixelRgb128F pixel, float exposureFactor)
        {
            // Plain linear-space scaling with no clamp; a factor above 1 can push channels past 1.
            return new PixelRgb128F(pixel.r * exposureFactor, pixel.g * exposureFactor, pixel.b * exposureFactor);
        }

        public static PixelRgb128F Saturation(PixelRgb128F pixel, float saturation)
        {
            // Blends from the pixel's own luminance. saturation = 0 returns the pixel unchanged,
            // −1 gives pure gray, and values above 0 extrapolate away from gray.
            return Lerp(pixel.ScL, pixel, saturation + 1f);
        }

        public static PixelRgb128F Vibrance(PixelRgb128F pixel, float vibrance, float saturation = 0.0f)
        {
            var max = pixel.Maximum;
            // amount is 1 for neutral pixels and 0 for fully saturated ones, so vibrance mostly
            // boosts dull colours. Example: (1, 0.5, 0) has amount 1 − 1/1 = 0. A zero maximum
            // (black) uses 1, avoiding a division by zero.
            var amount = max.IsZero() ? 1f : 1f - (max - pixel.Minimun) / max;
            return Lerp(pixel.ScL, pixel, 1.0f + saturation + vibrance * amount);
        }

        public static PixelRgb128F Temperature(PixelRgb128F pixel, float temperature)
        {
            // Overlay blend of each channel with the fixed orange tint: multiply below 0.5, screen
            // at or above. temperature then sets how much of the tinted result replaces the
            // original; 0 leaves the pixel unchanged.
            var result = new PixelRgb128F(
                            pixel.r < 0.5f ? (2f * pixel.r * orange.r) : (1f - 2f * (1f - pixel.r) * (1f - orange.r)),
                            pixel.g < 0.5f ? (2f * pixel.g * orange.g) : (1f - 2f * (1f - pixel.g) * (1f - orange.g)),
                            pixel.b < 0.5f ? (2f * pixel.b * orange.b) : (1f - 2f * (1f - pixel.b) * (1f - orange.b)));

            return Lerp(pixel, result, temperature);
        }

        public static PixelRgb128F Abs(PixelRgb128F pixel)
        {
            return new PixelRgb128F(
                (pixel.r < 0.0f) ? -pixel.r : pixel.r,
                (pixel.g < 0.0f) ? -pixel.g : pixel.g,
                (pixel.b < 0.0f) ? -pixel.b : pixel.b);
        }

        public static PixelRgb128F Contrast(PixelRgb128F pixel, float contrast, float gamma)
        {
            // Steps run in order: undo gamma, apply the S-curve, then reapply gamma. This way the
            // smoothstep's fixed point at 0.5 falls at 0.5 in the gamma-adjusted space rather than
            // in linear space.
            pixel = PixelRgb128F.Gamma(pixel, 1.0f / gamma);
            var result = new PixelRgb128F(MathHelper.Smoothstep(pixel.r),
                                       MathHelper.Smoothstep(pixel.g),
                                       MathHelper.Smoothstep(pixel.b));
            // contrast = 0 returns the input unchanged, 1 applies the full smoothstep, and values
            // beyond 1 extrapolate.
            pixel = PixelRgb128F.Lerp(pixel, result, contrast);
            return PixelRgb128F.Gamma(pixel, gamma);
        }

        /// <summary>
        /// Applies 3x² − 2x³ per channel without clamping. It matches smoothstep only for channels
        /// inside 0..1; outside that range the cubic keeps going, for example x = 2 gives −4.
        /// </summary>
        public PixelRgb128F Smoothstep
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                float ss, sss;

                ss = r * r;
                sss = ss * r;

                float gs, gss;

                gs = g * g;
                gss = gs * g;

                float bs, bss;

                bs = b * b;
                bss = bs * b;

                return new PixelRgb128F(3.0f * ss - 2.0f * sss,
                                                3.0f * gs - 2.0f * gss,
                                                3.0f * bs - 2.0f * bss);
            }
        }

        /// <summary>
        /// Same curve, but channels below 0 become 0 and above 1 become 1, so the result always
        /// lies in 0..1.
        /// </summary>
        public PixelRgb128F SafeSmoothstep
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                float ss, sss;

                ss = r * r;
                sss = ss * r;

                float gs, gss;

                gs = g * g;
                gss = gs * g;

                float bs, bss;

                bs = b * b;
                bss = bs * b;

                return new PixelRgb128F(r < 0.0f ? 0.0f : (r > 1.0f ? 1.0f : 3.0f * ss - 2.0f * sss),
                                                 g < 0.0f ? 0.0f : (g > 1.0f ? 1.0f : 3.0f * gs - 2.0f * gss),
                                                 b < 0.0f ? 0.0f : (b > 1.0f ? 1.0f : 3.0f * bs - 2.0f * bss));
            }
        }

        /// <summary>
        /// Clamps r, g and b in place to 0..1 and leaves alpha untouched. NaN fails both
        /// comparisons and is kept as is.
        /// </summary>
        public void Saturate()
        {
            r = (r < 0.0f) ? 0.0f : (r > 1.0f) ? 1.0f : r;
            g = (g < 0.0f) ? 0.0f : (g > 1.0f) ? 1.0f : g;
            b = (b < 0.0f) ? 0.0f : (b > 1.0f) ? 1.0f : b;
        }

        /// <summary>
        /// Takes 8-bit sRGB channels and stores them decoded to linear. Alpha is 1.
        /// </summary>
        public static PixelRgb128F FromRgb(byte r, byte g, byte b)
        {
            return new PixelRgb128F(ColorHelper.sRgbToScRgb(r), ColorHelper.sRgbToScRgb(g), ColorHelper.sRgbToScRgb(b));
        }

        /// <summary>
        /// These statics initialise in textual order. colorMiddleSgrb must stay above gray, or gray
        /// would be built from 0.
        /// </summary>
        private static readonly PixelRgb128F darkness = new PixelRgb128F(0);
        private static readonly PixelRgb128F brightness = new PixelRgb128F(1);
        private static readonly PixelRgb128F orange = new PixelRgb128F(0.93f, 0.54f, 0);
        /// <summary>
        /// Linear value of the sRGB mid-level 0.5, so Gray looks like mid-gray on screen rather
        /// than having linear value 0.5.
        /// </summary>
        private static readonly float colorMiddleSgrb = ColorHelper.sRgbToScRgb(0.5f);
        private static readonly PixelRgb128F gray = new PixelRgb128F(colorMiddleSgrb);
    }

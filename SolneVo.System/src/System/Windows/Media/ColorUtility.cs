namespace System.Windows.Media
{
    /// <summary>
    /// Hue, saturation and brightness, all in 0..1 (hue in turns: 0.5 is 180 degrees).
    /// </summary>
    public struct HSB
    {
        public float Hue;
        public float Saturation;
        public float Brightness;

        public HSB(float hue, float saturation, float brightness)
        {
            Hue = hue;
            Saturation = saturation;
            Brightness = brightness;
        }
    }

    /// <summary>
    /// Conversions between the colour structures of Colors.cs. Lab uses the CIE constants
    /// epsilon = 216/24389 and kappa = 24389/27; XyzToRgb gives linear sRGB (D65).
    /// </summary>
    public static class ColorUtility
    {
        private const float Epsilon = 216f / 24389f;
        private const float Kappa = 24389f / 27f;

        /// <summary>
        /// White point of the illuminant with Y = 1; Unknown gives D50, the ICC connection white.
        /// </summary>
        public static XYZ GetRefWhite(this Illuminant illuminant)
        {
            switch (illuminant)
            {
                case Illuminant.A: return XYZ.A;
                case Illuminant.B: return XYZ.B;
                case Illuminant.C: return XYZ.C;
                case Illuminant.D55: return XYZ.D55;
                case Illuminant.D65: return XYZ.D65;
                case Illuminant.D75: return XYZ.D75;
                case Illuminant.E: return XYZ.E;
                case Illuminant.F2: return XYZ.F2;
                case Illuminant.F7: return XYZ.F7;
                case Illuminant.F11: return XYZ.F11;
                default: return XYZ.D50;
            }
        }

        /// <summary>
        /// CIE XYZ to CIELAB relative to refWhite; the white itself gives L = 100, a = b = 0.
        /// </summary>
        public static void XYZ2Lab(XYZ xyz, ref Lab lab, XYZ refWhite)
        {
            float fx = LabF(xyz.X / refWhite.X);
            float fy = LabF(xyz.Y / refWhite.Y);
            float fz = LabF(xyz.Z / refWhite.Z);
            lab.L = 116f * fy - 16f;
            lab.a = 500f * (fx - fy);
            lab.b = 200f * (fy - fz);
        }

        /// <summary>
        /// CIELAB to CIE XYZ relative to refWhite, the inverse of XYZ2Lab.
        /// </summary>
        public static void Lab2XYZ(Lab lab, ref XYZ xyz, XYZ refWhite)
        {
            float fy = (lab.L + 16f) / 116f;
            float fx = lab.a / 500f + fy;
            float fz = fy - lab.b / 200f;
            float fx3 = fx * fx * fx;
            float fz3 = fz * fz * fz;
            float xr = fx3 > Epsilon ? fx3 : (116f * fx - 16f) / Kappa;
            float yr = lab.L > Kappa * Epsilon ? fy * fy * fy : lab.L / Kappa;
            float zr = fz3 > Epsilon ? fz3 : (116f * fz - 16f) / Kappa;
            xyz.X = xr * refWhite.X;
            xyz.Y = yr * refWhite.Y;
            xyz.Z = zr * refWhite.Z;
        }

        private static float LabF(float t)
        {
            return t > Epsilon ? (float)Math.Pow(t, 1.0 / 3.0) : (Kappa * t + 16f) / 116f;
        }

        /// <summary>
        /// Polar form of Luv: C = sqrt(u² + v²), H = atan2(v, u) in degrees 0..360.
        /// </summary>
        public static void Luv2LCHuv(Luv luv, ref LCHuv lch)
        {
            lch.L = luv.L;
            lch.C = (float)Math.Sqrt(luv.u * luv.u + luv.v * luv.v);
            float h = (float)(Math.Atan2(luv.v, luv.u) * 180.0 / Math.PI);
            lch.H = h < 0f ? h + 360f : h;
        }

        /// <summary>
        /// CIE XYZ (D65, Y = 1 for white) to linear sRGB; no clamping.
        /// </summary>
        public static void XyzToRgb(XYZ xyz, ref RGB rgb)
        {
            rgb.Red = 3.2404542f * xyz.X - 1.5371385f * xyz.Y - 0.4985314f * xyz.Z;
            rgb.Green = -0.9692660f * xyz.X + 1.8760108f * xyz.Y + 0.0415560f * xyz.Z;
            rgb.Blue = 0.0556434f * xyz.X - 0.2040259f * xyz.Y + 1.0572252f * xyz.Z;
        }

        /// <summary>
        /// Hexcone model: brightness is the largest channel, saturation the range over it.
        /// </summary>
        public static void RgbToHsb(RGB rgb, ref HSB hsb)
        {
            float max = Math.Max(rgb.Red, Math.Max(rgb.Green, rgb.Blue));
            float min = Math.Min(rgb.Red, Math.Min(rgb.Green, rgb.Blue));
            float delta = max - min;
            hsb.Brightness = max;
            hsb.Saturation = max > 0f ? delta / max : 0f;
            hsb.Hue = sRgbToHue(rgb.Red, rgb.Green, rgb.Blue) ?? 0f;
        }

        public static void HsbToRgb(HSB hsb, ref RGB rgb)
        {
            float v = hsb.Brightness;
            if (hsb.Saturation <= 0f)
            {
                rgb.Red = rgb.Green = rgb.Blue = v;
                return;
            }
            float h = (hsb.Hue - (float)Math.Floor(hsb.Hue)) * 6f;
            int sector = (int)Math.Floor(h);
            float f = h - sector;
            float p = v * (1f - hsb.Saturation);
            float q = v * (1f - hsb.Saturation * f);
            float t = v * (1f - hsb.Saturation * (1f - f));
            switch (sector)
            {
                case 0: rgb.Red = v; rgb.Green = t; rgb.Blue = p; break;
                case 1: rgb.Red = q; rgb.Green = v; rgb.Blue = p; break;
                case 2: rgb.Red = p; rgb.Green = v; rgb.Blue = t; break;
                case 3: rgb.Red = p; rgb.Green = q; rgb.Blue = v; break;
                case 4: rgb.Red = t; rgb.Green = p; rgb.Blue = v; break;
                default: rgb.Red = v; rgb.Green = p; rgb.Blue = q; break;
            }
        }

        /// <summary>
        /// Hue in turns (0..1) of an RGB colour, or null for greys, whose hue is undefined.
        /// </summary>
        public static float? sRgbToHue(float r, float g, float b)
        {
            float max = Math.Max(r, Math.Max(g, b));
            float min = Math.Min(r, Math.Min(g, b));
            float delta = max - min;
            if (delta <= 0f)
            {
                return null;
            }
            float h;
            if (r == max)
                h = (g - b) / delta;
            else if (g == max)
                h = 2f + (b - r) / delta;
            else
                h = 4f + (r - g) / delta;
            h /= 6f;
            return h < 0f ? h + 1f : h;
        }
    }
}

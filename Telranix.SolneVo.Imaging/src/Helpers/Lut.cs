/*
 * Supplies 256×256 byte tables that map a pair of byte values to a blended byte for each
 * BlendMode. A table is built or loaded on its first request and kept in a static array indexed by
 * the enum value. Normal is computed in code, and every other mode is decoded from an embedded PNG
 * named after the mode.
 */
using System;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Helpers
{
    public enum BlendMode
    {
        Normal,
        Multiply,
        Screen,
        Overlay,
        HardLight,
        SoftLight,
        Darken,
        Lighten,
        ColorDodge,
        Color,
        ColorBurn,
        LinearDodge,
        LinearLight,
        LinearBurn,
        PinLight,
        VividLight,
        Luminosity,
        Difference,
        Exclusion,
    }

    public class Lut
    {
        private byte[] lut;
        public Lut(byte[] lut)
        {
            this.lut = lut;
        }
        public byte Get(byte x, byte y)
        {
            // The index is x + 256·y, so x selects the column and y the row; for example, x=3 and
            // y=2 read entry 515.
            return lut[x + (y << 8)];
        }
    }

    public static class BlendHelper
    {
        /// <summary>
        /// There is one slot per BlendMode member, indexed by its integer value, and each slot
        /// stays null until first requested.
        /// </summary>
        private static byte[][] luts = new byte[19][];

        static byte[] Load(string name)
        {
            // 'Add' is an alias that reads the LinearDodge image.
            if (name == "Add")
            {
                name = "LinearDodge";
            }
            var lut = new byte[256 * 256];
            var bmp = BitmapDecoder.Create(Core.UriHelper.MakePackUri(string.Format("Images/{0}.png",name), typeof(Lut).Assembly),
                BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames[0];
            // With a stride of 256, image row y lands at offsets 256·y onward, which matches the x
            // + (y << 8) lookup in Lut.Get.
            bmp.CopyPixels(lut, 256, 0);
            return lut;
        }

        public static byte[] GetLut(BlendMode mode)
        {
            if (luts[(int)mode] == null)
            {
                if (mode == BlendMode.Normal)
                {
                    luts[0] = new byte[65536];
                    for (var a = 0; a < 256; a++)
                    {
                        for (var b = 0; b < 256; b++)
                        {
                            // Entry b + 256·a holds a, so Get(x, y) on this table returns y for
                            // any x.
                            luts[0][b + (a << 8)] = (byte)a;
                        }
                    }
                }
                else
                {
                    luts[(int)mode] = Load(Enum.GetName(typeof(BlendMode), mode));
                }
            }
            return luts[(int)mode];
        }
    }
}

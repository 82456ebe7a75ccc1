namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// A chromaticity coordinate (x, y), as the DNG SDK's dng_xy_coord.
    /// </summary>
    public struct dng_xy_coord
    {
        public double x;
        public double y;

        public dng_xy_coord(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>The profile connection space white (D50).</summary>
        public static dng_xy_coord PCStoXY => new dng_xy_coord(0.3457, 0.3585);

        /// <summary>The D65 white point, as the DNG SDK's D65_xy_coord.</summary>
        public static dng_xy_coord D65 => new dng_xy_coord(0.3127, 0.3290);

        /// <summary>The PCS white as XYZ with Y = 1.</summary>
        public static dng_vector_3 PCStoXYZ => XYtoXYZ(PCStoXY);

        public static dng_vector_3 XYtoXYZ(dng_xy_coord coord)
        {
            dng_xy_coord temp = coord;
            // Restrict xy coord to someplace inside the range of real xy coordinates.
            temp.x = System.Math.Max(0.000001, System.Math.Min(temp.x, 0.999999));
            temp.y = System.Math.Max(0.000001, System.Math.Min(temp.y, 0.999999));
            if (temp.x + temp.y > 0.999999)
            {
                double scale = 0.999999 / (temp.x + temp.y);
                temp.x *= scale;
                temp.y *= scale;
            }
            return new dng_vector_3(temp.x / temp.y, 1.0, (1.0 - temp.x - temp.y) / temp.y);
        }
    }
}

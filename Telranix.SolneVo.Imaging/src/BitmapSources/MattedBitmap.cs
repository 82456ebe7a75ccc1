using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// MattedBitmap computes the alpha channel matting of source image given a trimap mask image and a contour mask.
    /// The contour image contains the forgeround area describing the object to matte.
    /// The trimap defines neighbouring areas of the contour:
    /// - foreground : areas to be considered inside the object (continuity of all background, sucha a convex hull of non transparent lace)
    /// - unknown : areas in between foreground and background, alpha values to be computed
    /// - background : all areas not in the object
    /// The radius is used to define the unknown area width.
    /// </summary>
    public class MattedBitmap : ChainedBitmap
    {
        private IppImage _trimap;
        private IppImage _contour;
        private bool _is16Bits;
        private double _radius;

        public MattedBitmap(BitmapSource source, IppImage trimap, IppImage contour, double radius) : base(source)
        {
            _trimap = trimap;
            _is16Bits = source.Format.Is16Bit();
            _contour = contour;
            _radius = radius;
        }

        /// <summary>
        /// The output always has an alpha channel: Rgba64 for 16-bit sources and Bgra32 otherwise.
        /// </summary>
        public override PixelFormat Format => _is16Bits ? PixelFormats.Rgba64 : PixelFormats.Bgra32;

        private int SQR(int a) => a * a;

        /// <summary>
        /// Sums the squared differences of nine consecutive values starting at i and j; v must hold
        /// at least nine entries past each index.
        /// </summary>
        private double SUM9(int[] v, int i, int j) => 
            (SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++])) + 
            (SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++])) + 
            (SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++]));

        /// <summary>
        /// Like SUM9, but the third squared difference counts only half, rounded down by the shift.
        /// For example, a difference of 3 adds 9 &gt;&gt; 1 = 4.
        /// </summary>
        private double SUM9p(int[] v, int i, int j)
        {
            var sum1 = SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++]);
            var sum2 = SQR(v[i++] - v[j++]);
            return 
                sum1 + SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++])
                + SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++]) + SQR(v[i++] - v[j++]) + (sum2 >> 1);
        }
    }
}

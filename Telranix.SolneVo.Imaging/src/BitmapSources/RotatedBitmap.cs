/*
 * Rotates a bitmap by building a WPF rotation matrix from the angle and passing its affine
 * coefficients to the warp-affine base class.
 */
#nullable enable
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class RotatedBitmap : WarpAffineBitmap
    {
        protected RotatedBitmap()
        {
        }

        /// <summary>
        /// Rotates the source by angle degrees; the canvas grows to the rotated bounds.
        /// </summary>
        public RotatedBitmap(BitmapSource source, double angle, WarpInterpolationType interpolationType = WarpInterpolationType.Linear)
            : base(source, GetAffineCoeffs(RotationMatrix(angle)), interpolationType)
        {
        }


        /// <summary>
        /// Matrix.Rotate takes degrees and rotates about the origin, so an angle of 90 maps (1,0)
        /// to (0,1).
        /// </summary>
        private static Matrix RotationMatrix(double angle)
        {
            Matrix matrix = Matrix.Identity;
            matrix.Rotate(angle);
            return matrix;
        }
    }
}

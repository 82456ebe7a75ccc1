#nullable enable
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class RotatedBitmap : WarpAffineBitmap
    {
        /// <summary>
        /// Matrix.Rotate takes the angle in degrees.
        /// </summary>
        private static Matrix RotationMatrix(double angle)
        {
            Matrix matrix = Matrix.Identity;
            matrix.Rotate(angle);
            return matrix;
        }
    }
}

/*
 * Provides the arithmetic for the eight distinct System.Drawing.RotateFlipType orientations in
 * three forms. The first form is WPF Matrix values built by GetMatrix about the unit-square centre
 * (0.5,0.5), which carry inversion, composition and point mapping; ToRotateFlipType turns such a
 * matrix back into an enum value by comparing it with each candidate. The second form is
 * table-driven extension methods (Rotate, FlipX, FlipY and the ones built on them), which compose
 * orientations without matrices. The third form is the remaining helpers: they translate to and
 * from ExifOrientation, map an output rectangle back to its source rectangle, and describe each
 * orientation as an angle and scales or as IPP transpose and mirror steps.
 */
using Telranix.SolneVo.Imaging;
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// A set of helper methods for RotateFlipType.
    /// </summary>
    public static class RotateFlipHelper
    {
        /// <summary>
        /// Maps each of the eight distinct values to an ExifOrientation; RotateNoneFlipXY has the
        /// same value as Rotate180FlipNone, so aliases land on these cases too, and any value
        /// outside 0–7 throws.
        /// </summary>
        public static ExifOrientation ToExifOrientation(System.Drawing.RotateFlipType rotateFlip)
        {
            switch (rotateFlip)
            {
                default: throw new ArgumentOutOfRangeException("exifOrientation");

                case System.Drawing.RotateFlipType.RotateNoneFlipNone: return ExifOrientation.Normal;
                case System.Drawing.RotateFlipType.RotateNoneFlipX: return ExifOrientation.FlipHorizontal;
                case System.Drawing.RotateFlipType.RotateNoneFlipXY: return ExifOrientation.Rotate180;
                case System.Drawing.RotateFlipType.RotateNoneFlipY: return ExifOrientation.FlipVertical;
                case System.Drawing.RotateFlipType.Rotate90FlipX: return ExifOrientation.Transpose;
                case System.Drawing.RotateFlipType.Rotate90FlipNone: return ExifOrientation.Rotate90;
                case System.Drawing.RotateFlipType.Rotate90FlipY: return ExifOrientation.Transverse;
                case System.Drawing.RotateFlipType.Rotate270FlipNone: return ExifOrientation.Rotate270;
            }
        }

        /// <summary>
        /// Inverse of ToExifOrientation: each case returns the value that ToExifOrientation maps to
        /// that orientation, and any other ExifOrientation throws ArgumentOutOfRangeException.
        /// </summary>
        public static System.Drawing.RotateFlipType FromExifOrientation(ExifOrientation exifOrientation)
        {
            switch (exifOrientation)
            {
                default: throw new ArgumentOutOfRangeException("exifOrientation");

                case ExifOrientation.Normal: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                case ExifOrientation.FlipHorizontal: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                case ExifOrientation.Rotate180: return System.Drawing.RotateFlipType.RotateNoneFlipXY;
                case ExifOrientation.FlipVertical: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                case ExifOrientation.Transpose: return System.Drawing.RotateFlipType.Rotate90FlipX;
                case ExifOrientation.Rotate90: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                case ExifOrientation.Transverse: return System.Drawing.RotateFlipType.Rotate90FlipY;
                case ExifOrientation.Rotate270: return System.Drawing.RotateFlipType.Rotate270FlipNone;
            }
        }

        /// <summary>
        /// Inverts the unit-square matrix and looks the result up again. Example: Rotate90FlipNone
        /// inverts to a −90° turn about the centre, found as Rotate270FlipNone. Both flips, the
        /// half turn, Rotate90FlipX (a transpose) and Rotate90FlipY are each their own inverse.
        /// </summary>
        public static System.Drawing.RotateFlipType GetInverse(System.Drawing.RotateFlipType type)
        {
            Matrix matrix = GetMatrix(type);
            // Matrix is a struct, so Invert changes this local copy; every rotate/flip matrix has
            // determinant ±1 and can be inverted.
            matrix.Invert();

            return ToRotateFlipType(matrix);
        }

        /// <summary>
        /// Under WPF's row-vector convention, matrix1 * matrix2 applies type1 first and type2
        /// second. Example: Combine(RotateNoneFlipX, Rotate90FlipNone) sends
        /// (x,y)→(1−x,y)→(1−y,1−x), which is Rotate90FlipY.
        /// </summary>
        public static System.Drawing.RotateFlipType Combine(System.Drawing.RotateFlipType type1, System.Drawing.RotateFlipType type2)
        {
            Matrix matrix1 = GetMatrix(type1);
            Matrix matrix2 = GetMatrix(type2);

            return ToRotateFlipType(matrix1 * matrix2);
        }

        /// <summary>
        /// Get a matrix that transform a relative rectangle to an absolute one, assuming that
        /// an image with the provided size will undergo the provided rotation/flip operation.
        /// ex: POINT (0, 1) -> (0, HEIGHT) after a flip X
        /// ex: POINT (0.3, 0.85) with size (800, 600) -> (800 - 240, 510) = (560, 510) after a flip X
        /// </summary>
        public static Matrix RelativeToAbsolute(System.Drawing.RotateFlipType type, Size imageSize)
        {
            // The unit-square matrix keeps points inside [0,1]×[0,1]; the scale appended after it
            // stretches them to the output image size.
            Matrix result = GetMatrix(type);

            if (IsTurned(type))
            {
                // For turned types the output is imageSize.Height wide and imageSize.Width tall.
                // Example: Rotate90FlipNone with 800×600 maps (0.25,0) to (1,0.25) and then to
                // (600,200).
                result.Scale(imageSize.Height, imageSize.Width);
            }
            else
            {
                result.Scale(imageSize.Width, imageSize.Height);
            }

            return result;
        }

        /// <summary>
        /// Get a matrix that will transform given bitmap data according to a RotateFlipType.
        /// This differs from RelativeToAbsolute() which will transform normalized rectangles defined
        /// on an img that was suppose to undergo the rotate/flip operation.
        ///
        /// ex: POINT (0, 1) -> (0, HEIGHT) after a flip X
        /// ex: POINT (0.3, 0.85) with size (800, 600) -> (800 - 240, 510) = (560, 510) after a flip X
        ///
        /// Here, we need to transform a given bitmap, so the result matrix will be :
        /// 1) ScaleUp : images RotateFlip operations will always flip about the image center
        /// 2) RotateFlip operation
        /// 3) ScaloDown : since the RotateFlip are center, we need to transpose again the image to make sure its in the top/left corner
        ///
        /// </summary>
        public static Matrix GetTransform(System.Drawing.RotateFlipType type, double pixelWidth, double pixelHeight)
        {
            // Each call below appends to the matrix, so each step applies after the previous one;
            // pixelWidth and pixelHeight must be non-zero for the first scale to be finite.
            Matrix matrix = Matrix.Identity;

            // Scale up to [0, 1] ranged coordinates
            matrix.Scale(1.0 / pixelWidth, 1.0 / pixelHeight);

            // Apply RotateFlip wrt image center -> this is equivalent to a RotateFlipMatrix
            matrix *= GetMatrix(type);

            // Scale back to pixel coordinates of the rotated/flipped image
            if (IsTurned(type))
            {
                // Example: Rotate90FlipNone on 800×600 maps pixel (200,0) to (0.25,0), then to
                // (1,0.25), then to (600,200) in the 600×800 output.
                matrix.Scale(pixelHeight, pixelWidth);
            }
            else
            {
                matrix.Scale(pixelWidth, pixelHeight);
            }

            return matrix;
        }

        /// <summary>
        /// Get the inverse of the matrix returned by GetTransform().
        /// </summary>
        public static Matrix GetInverseTransform(System.Drawing.RotateFlipType type, double pixelWidth, double pixelHeight)
        {
            // Maps output pixel coordinates back to source pixel coordinates; pixelWidth and
            // pixelHeight remain the source's size, as for GetTransform.
            Matrix matrix = GetTransform(type, pixelWidth, pixelHeight);
            matrix.Invert();

            return matrix;
        }

        /// <summary>
        /// Get a matrix that transform an absolute rectangle to a relative one, assuming that
        /// an image with the provided size will undergo the provided rotation/flip operation.
        /// ex: POINT (0, HEIGHT) -> (0, 1.0) after a flip X
        /// ex: POINT (560, 510) with size (800, 600) -> (0.3, 0.85) after a flip X
        /// </summary>
        public static Matrix AbsoluteToRelative(System.Drawing.RotateFlipType type, Size imageSize)
        {
            // Inverse of RelativeToAbsolute, so imageSize is the size before the rotate/flip, and
            // points inside the output image come back inside [0,1].
            Matrix matrix = RelativeToAbsolute(type, imageSize);
            matrix.Invert();

            return matrix;
        }

        /// <summary>
        /// The centre (0.5,0.5) makes each rotation or flip map the unit square onto itself, which
        /// keeps the offsets at 0 or 1 and lets ToRotateFlipType compare all six entries.
        /// </summary>
        private static Matrix GetMatrix(System.Drawing.RotateFlipType type)
        {
            return GetMatrix(type, new Point(0.5, 0.5));
        }

        /// <summary>
        /// Describes the orientation as a turn in degrees plus axis scales of ±1. Every distinct
        /// value except RotateNoneFlipNone has a case, so the default leaves angle 0 and both
        /// scales 1 for the identity and for any value outside 0–7.
        /// </summary>
        public static void GetMetrics(System.Drawing.RotateFlipType type, out double angle, out double scaleX, out double scaleY)
        {
            // Initialize
            scaleX = 1;
            scaleY = 1;
            angle  = 0;

            switch (type)
            {
                default:
                    // No operation, default values
                    break;
                case System.Drawing.RotateFlipType.Rotate90FlipNone:
                    angle = 90;
                    break;
                case System.Drawing.RotateFlipType.Rotate180FlipNone:
                    angle = 180;
                    break;
                case System.Drawing.RotateFlipType.Rotate270FlipNone:
                    angle = 270;
                    break;
                case System.Drawing.RotateFlipType.RotateNoneFlipX:
                    scaleX = -1;
                    break;
                // The combined cases report the 90° angle together with the flip, matching
                // GetMatrix, which rotates first and then mirrors.
                case System.Drawing.RotateFlipType.Rotate90FlipX:
                    angle = 90;
                    scaleX = -1;
                    break;
                case System.Drawing.RotateFlipType.RotateNoneFlipY:
                    scaleY = -1;
                    break;
                case System.Drawing.RotateFlipType.Rotate90FlipY:
                    angle = 90;
                    scaleY = -1;
                    break;
            }
        }

        /// <summary>
        /// Each case appends to the identity, so in the two-step cases the rotation applies before
        /// the mirror. Example with the default centre: Rotate90FlipNone sends (x,y) to (1−y, x),
        /// so (0,0) goes to (1,0); Rotate90FlipX then mirrors x to give (y, x), a transpose.
        /// </summary>
        private static Matrix GetMatrix(System.Drawing.RotateFlipType type, Point center)
        {
            Matrix result = Matrix.Identity;

            switch (type)
            {
                case System.Drawing.RotateFlipType.Rotate90FlipNone:
                    result.RotateAt(90, center.X, center.Y);
                    break;

                case System.Drawing.RotateFlipType.Rotate180FlipNone:
                    result.RotateAt(180, center.X, center.Y);
                    break;

                case System.Drawing.RotateFlipType.Rotate270FlipNone:
                    result.RotateAt(270, center.X, center.Y);
                    break;

                case System.Drawing.RotateFlipType.RotateNoneFlipX:
                    result.ScaleAt(-1, 1, center.X, center.Y);
                    break;

                case System.Drawing.RotateFlipType.Rotate90FlipX:
                    result.RotateAt(90, center.X, center.Y);
                    result.ScaleAt(-1, 1, center.X, center.Y);
                    break;

                case System.Drawing.RotateFlipType.RotateNoneFlipY:
                    result.ScaleAt(1, -1, center.X, center.Y);
                    break;

                case System.Drawing.RotateFlipType.Rotate90FlipY:
                    result.RotateAt(90, center.X, center.Y);
                    result.ScaleAt(1, -1, center.X, center.Y);
                    break;
            }

            // RotateNoneFlipNone has no case and gets the identity matrix.
            return result;
        }

        /// <summary>
        /// Lists the IPP steps that CopyPixelsCore performs for each type: an optional transpose
        /// into the output, then an optional mirror. IPP's vertical axis is a left-right mirror and
        /// its horizontal axis a top-bottom one.
        /// </summary>
        public static void GetOperations(System.Drawing.RotateFlipType type, out bool transpose, out IppiAxis? mirror)
        {
            if ((type == System.Drawing.RotateFlipType.Rotate90FlipNone) ||
                (type == System.Drawing.RotateFlipType.Rotate90FlipNone))
            {
                transpose = true;
                mirror = IppiAxis.ippAxsVertical;
            }
            else if ((type == System.Drawing.RotateFlipType.Rotate180FlipNone) ||
                (type == System.Drawing.RotateFlipType.Rotate180FlipNone))
            {
                transpose = false;
                mirror = IppiAxis.ippAxsBoth;
            }
            else if ((type == System.Drawing.RotateFlipType.Rotate270FlipNone) ||
                (type == System.Drawing.RotateFlipType.Rotate270FlipNone))
            {
                transpose = true;
                mirror = IppiAxis.ippAxsHorizontal;
            }
            else if ((type == System.Drawing.RotateFlipType.RotateNoneFlipX) ||
                (type == System.Drawing.RotateFlipType.RotateNoneFlipX))
            {
                transpose = false;
                mirror = IppiAxis.ippAxsVertical;
            }
            else if ((type == System.Drawing.RotateFlipType.RotateNoneFlipY) ||
                (type == System.Drawing.RotateFlipType.RotateNoneFlipY))
            {
                transpose = false;
                mirror = IppiAxis.ippAxsHorizontal;
            }
            else if ((type == System.Drawing.RotateFlipType.Rotate90FlipX) ||
                (type == System.Drawing.RotateFlipType.Rotate90FlipX))
            {
                // Transpose ...
                transpose = true;
                // Rotate90FlipX maps (x,y) to (y,x), so the transpose alone produces it.
                mirror = null;
            }
            else if ((type == System.Drawing.RotateFlipType.Rotate90FlipY) ||
                (type == System.Drawing.RotateFlipType.Rotate90FlipY))
            {
                // Transpose & mirror
                transpose = true;
                mirror = IppiAxis.ippAxsBoth;
            }
            else
            {
                // Default : no operation
                transpose = false;
                // RotateNoneFlipNone and any value outside 0–7 need neither step.
                mirror = null;
            }
        }

        /// <summary>
        /// Tries the enum values 0–7 in order, rebuilding each unit-square matrix and comparing all
        /// six entries with IsClose, so rounding from RotateAt or Invert still matches. A matrix
        /// with pixel scaling applied, such as one from GetTransform, generally matches none and
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        internal static System.Drawing.RotateFlipType ToRotateFlipType(Matrix m)
        {
            // Find base rotateflip that matches matrix
            for (int i = 0; i < 8; i++)
            {
                // Casting 0–7 covers every orientation, since names such as Rotate180FlipY are
                // aliases of these values.
                Matrix rotateFlipMatrix = GetMatrix((System.Drawing.RotateFlipType)i);

                if (rotateFlipMatrix.M11.IsClose(m.M11) &&
                    rotateFlipMatrix.M12.IsClose(m.M12) &&
                    rotateFlipMatrix.M21.IsClose(m.M21) &&
                    rotateFlipMatrix.M22.IsClose(m.M22) &&
                    rotateFlipMatrix.OffsetX.IsClose(m.OffsetX) &&
                    rotateFlipMatrix.OffsetY.IsClose(m.OffsetY))
                {
                    return (System.Drawing.RotateFlipType)i;
                }
            }

            throw new ArgumentOutOfRangeException("m is not a RotateFlip matrix.");
        }

        /// <summary>
        /// dstRoi is a rectangle in the output image and srcSize is the source's pixel size; the
        /// result is the source rectangle whose pixels land in dstRoi, with width and height
        /// swapped for turned types. Each case inverts GetMatrix's point mapping in pixel terms,
        /// using Right() and Bottom() as the far edges that get mirrored.
        /// </summary>
        public static Int32Rect GetSrcRoi(Int32Rect dstRoi, System.Drawing.RotateFlipType rotateFlipType, Int32Size srcSize)
        {
            switch (rotateFlipType)
            {
                case System.Drawing.RotateFlipType.RotateNoneFlipNone: return dstRoi;

                // A left-right flip mirrors the x range: with width 800, dst x 100..300 comes from
                // source x 500..700, starting at 800−300.
                case System.Drawing.RotateFlipType.RotateNoneFlipX: return new Int32Rect(srcSize.Width - dstRoi.Right(), dstRoi.Y, dstRoi.Width, dstRoi.Height);
                case System.Drawing.RotateFlipType.RotateNoneFlipY: return new Int32Rect(dstRoi.X, srcSize.Height - dstRoi.Bottom(), dstRoi.Width, dstRoi.Height);

                // A clockwise quarter turn sends source (x,y) to (H−y, x), so dst x picks source
                // rows counted from the bottom: with source height 600, dst (10,20,100,50) comes
                // from source (20, 600−110, 50, 100) = (20,490,50,100).
                case System.Drawing.RotateFlipType.Rotate90FlipNone: return new Int32Rect(dstRoi.Y, srcSize.Height - dstRoi.Right(), dstRoi.Height, dstRoi.Width);
                case System.Drawing.RotateFlipType.Rotate180FlipNone: return new Int32Rect(srcSize.Width - dstRoi.Right(), srcSize.Height - dstRoi.Bottom(), dstRoi.Width, dstRoi.Height);
                // A 270° turn sends (x,y) to (y, W−x), so dst y picks source columns counted from
                // the right.
                case System.Drawing.RotateFlipType.Rotate270FlipNone: return new Int32Rect(srcSize.Width - dstRoi.Bottom(), dstRoi.X, dstRoi.Height, dstRoi.Width);

                // A transpose only swaps the axes, so position and size are swapped with no
                // mirroring.
                case System.Drawing.RotateFlipType.Rotate90FlipX: return new Int32Rect(dstRoi.Y, dstRoi.X, dstRoi.Height, dstRoi.Width);
                case System.Drawing.RotateFlipType.Rotate90FlipY:
                // Rotate90FlipY sends (x,y) to (H−y, W−x), mirroring both swapped axes; all other
                // distinct values have cases, so only values outside 0–7 also reach the default.
                default: return new Int32Rect(srcSize.Width - dstRoi.Bottom(), srcSize.Height - dstRoi.Right(), dstRoi.Height, dstRoi.Width);
            }
        }

        /// <summary>
        /// Tests the bit with value 1, which is set in exactly the odd values Rotate90FlipNone (1),
        /// Rotate270FlipNone (3), Rotate90FlipX (5) and Rotate90FlipY (7), the quarter-turn
        /// orientations.
        /// </summary>
        public static bool IsTurned(System.Drawing.RotateFlipType type)
        {
            return (type & System.Drawing.RotateFlipType.Rotate90FlipNone) != System.Drawing.RotateFlipType.RotateNoneFlipNone;
        }

        /// <summary>
        /// Returns source followed by more, using the Rotate, FlipX and FlipY tables. A two-step
        /// more is applied as a rotation and then a flip, the same order GetMatrix uses. Example:
        /// RotateNoneFlipX plus Rotate90FlipNone gives Rotate90FlipY, the same result Combine gives
        /// for that pair.
        /// </summary>
        public static System.Drawing.RotateFlipType AddRotateFlip(this System.Drawing.RotateFlipType source, System.Drawing.RotateFlipType more)
        {
            switch (more)
            {
                case System.Drawing.RotateFlipType.RotateNoneFlipNone: return source;

                case System.Drawing.RotateFlipType.Rotate90FlipNone: return source.Rotate(90);
                case System.Drawing.RotateFlipType.Rotate180FlipNone: return source.Rotate(180);
                case System.Drawing.RotateFlipType.Rotate270FlipNone: return source.Rotate(270);

                case System.Drawing.RotateFlipType.RotateNoneFlipX: return source.FlipX();
                case System.Drawing.RotateFlipType.Rotate90FlipX: return source.Rotate(90).FlipX();
                case System.Drawing.RotateFlipType.RotateNoneFlipY: return source.FlipY();

                // Rotate90FlipY, the only distinct value left, and anything outside 0–7 fall here.
                default: return source.Rotate(90).FlipY();
            }
        }

        /// <summary>
        /// Appends a left-right flip to current. The entries pair up 0↔4, 1↔5, 2↔6 and 3↔7 by enum
        /// value, so applying it twice returns current. Example: Rotate180FlipNone followed by a
        /// flip X leaves only a top-bottom flip, RotateNoneFlipY.
        /// </summary>
        public static System.Drawing.RotateFlipType FlipX(this System.Drawing.RotateFlipType current)
        {
            switch (current)
            {
                case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipX;
                case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipY;
                case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                // Rotate90FlipY and any value outside 0–7 come here.
                default: return System.Drawing.RotateFlipType.Rotate270FlipNone;
            }
        }

        /// <summary>
        /// Appends a top-bottom flip. The entries pair up 0↔6, 1↔7, 2↔4 and 3↔5 by enum value, so
        /// this is also its own inverse.
        /// </summary>
        public static System.Drawing.RotateFlipType FlipY(this System.Drawing.RotateFlipType current)
        {
            switch (current)
            {
                case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipY;
                case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipX;
                case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                case System.Drawing.RotateFlipType.Rotate90FlipY: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                // Rotate90FlipY and any out-of-range value give Rotate90FlipNone.
                default: return System.Drawing.RotateFlipType.Rotate90FlipNone;
            }
        }

        /// <summary>
        /// Appends a turn of angle degrees in the direction of Rotate90FlipNone. Angles are
        /// normalized first: −90 % 360 is −90, and adding 360 gives 270; 450 becomes 90.
        /// </summary>
        public static System.Drawing.RotateFlipType Rotate(this System.Drawing.RotateFlipType current, int angle)
        {
            angle = angle % 360;
            if (angle < 0)
            {
                angle += 360;
            }

            // Any angle that is not a multiple of 90 throws ArgumentOutOfRangeException. 0 and 360
            // skip every branch below and return current.
            if (angle % 90 != 0)
            {
                throw new ArgumentOutOfRangeException("angle must be a multiple of 90°");
            }

            // For 90°, the four plain rotations step forward by one. Each flipped value changes
            // its flip along with the turn, e.g. RotateNoneFlipX becomes Rotate90FlipY.
            if (angle == 90)
            {
                switch (current)
                {
                    case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                    case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                    case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                    case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.Rotate90FlipY;
                    case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                    case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.Rotate90FlipX;
                    // Rotate90FlipY and any value outside 0–7 give RotateNoneFlipY.
                    default: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                }
            }
            else if (angle == 180)
            {
                // A half turn steps the plain rotations by two, swaps FlipX with FlipY and swaps
                // Rotate90FlipX with Rotate90FlipY.
                switch (current)
                {
                    case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                    case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                    case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                    case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                    case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.Rotate90FlipY;
                    case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                    default: return System.Drawing.RotateFlipType.Rotate90FlipX;
                }
            }
            else if (angle == 270)
            {
                // The 270° table is the inverse of the 90° table: each entry maps back to the
                // value that the 90° table maps to it, e.g. Rotate90FlipY → RotateNoneFlipX.
                switch (current)
                {
                    case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                    case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                    case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                    case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.Rotate90FlipX;
                    case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                    case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.Rotate90FlipY;
                    default: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                }
            }

            // Reached only when the normalized angle is 0.
            return current;
        }

        /// <summary>
        /// Checked case by case, this gives the same result as Rotate for every angle and each of
        /// the eight values. The normalization and the multiple-of-90 check are the same as well.
        /// </summary>
        public static System.Drawing.RotateFlipType ToExifRotate(this System.Drawing.RotateFlipType current, int angle)
        {
            angle = angle % 360;
            if (angle < 0)
            {
                angle += 360;
            }

            if (angle % 90 != 0)
            {
                throw new ArgumentOutOfRangeException("angle must be a multiple of 90°");
            }

            if (angle == 90)
            {
                switch (current)
                {
                    case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                    case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                    case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                    case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipNone;

                    case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.Rotate90FlipY;
                    case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                    case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.Rotate90FlipX;
                    default: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                }
            }
            else if (angle == 180)
            {
                switch (current)
                {
                    case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                    case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                    case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                    case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                    case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.Rotate90FlipY;
                    case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                    default: return System.Drawing.RotateFlipType.Rotate90FlipX;
                }
            }
            else if (angle == 270)
            {
                switch (current)
                {
                    case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                    case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                    case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.Rotate180FlipNone;

                    case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.Rotate90FlipX;
                    case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                    case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.Rotate90FlipY;
                    default: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                }
            }

            return current;
        }

        /// <summary>
        /// Also gives Rotate's result for each of the eight values at 90°, 180° and 270°, with the
        /// cases listed in a different order. Normalization and the 90° check are unchanged.
        /// </summary>
        public static System.Drawing.RotateFlipType FromExifRotate(this System.Drawing.RotateFlipType current, int angle)
        {
            angle = angle % 360;
            if (angle < 0)
            {
                angle += 360;
            }

            if (angle % 90 != 0)
            {
                throw new ArgumentOutOfRangeException("angle must be a multiple of 90°");
            }

            if (angle == 90)
            {
                switch (current)
                {
                    case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                    case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                    case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                    case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.Rotate90FlipX;
                    case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                    case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.Rotate90FlipY;
                    default: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                }
            }
            else if (angle == 180)
            {
                switch (current)
                {
                    case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                    case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                    case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                    case System.Drawing.RotateFlipType.Rotate90FlipY: return System.Drawing.RotateFlipType.Rotate90FlipX;
                    case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.Rotate90FlipY;
                    case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                    case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                    // All eight values have a case above, so only values outside 0–7 reach this
                    // default.
                    default: return System.Drawing.RotateFlipType.Rotate90FlipX;
                }
            }
            else if (angle == 270)
            {
                switch (current)
                {
                    case System.Drawing.RotateFlipType.Rotate90FlipNone: return System.Drawing.RotateFlipType.RotateNoneFlipNone;
                    case System.Drawing.RotateFlipType.Rotate180FlipNone: return System.Drawing.RotateFlipType.Rotate90FlipNone;
                    case System.Drawing.RotateFlipType.Rotate270FlipNone: return System.Drawing.RotateFlipType.Rotate180FlipNone;
                    case System.Drawing.RotateFlipType.RotateNoneFlipNone: return System.Drawing.RotateFlipType.Rotate270FlipNone;
                    case System.Drawing.RotateFlipType.RotateNoneFlipY: return System.Drawing.RotateFlipType.Rotate90FlipY;
                    case System.Drawing.RotateFlipType.Rotate90FlipX: return System.Drawing.RotateFlipType.RotateNoneFlipY;
                    case System.Drawing.RotateFlipType.RotateNoneFlipX: return System.Drawing.RotateFlipType.Rotate90FlipX;
                    default: return System.Drawing.RotateFlipType.RotateNoneFlipX;
                }
            }

            // A normalized angle of 0 returns current unchanged.
            return current;
        }
    }
}

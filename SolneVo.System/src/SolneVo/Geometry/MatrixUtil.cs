/*
 * Builds and combines 2D affine matrices in WPF's row-vector form, where a point maps to (x*M11 +
 * y*M21 + OffsetX, x*M12 + y*M22 + OffsetY). GetMatrixType sorts a matrix into identity, pure
 * translation, pure scaling or general. MultiplyMatrix, PrependOffset and TransformRect branch on
 * that type to skip work in the simple cases. Products follow application order, so Multiply's
 * result applies matrix1 first and then matrix2.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SolneVo.Mathematics;

internal static class MatrixUtil
{
	public static Matrix Multiply(Matrix matrix1, Matrix matrix2)
	{
		MultiplyMatrix(ref matrix1, matrix2);
		return matrix1;
	}

	internal static Matrix CreateRotationRadians(double angle)
	{
		return CreateRotationRadians(angle, 0.0, 0.0);
	}

	/// <summary>
	/// Offsets are chosen so the center stays fixed. Example: angle π/2 about (1, 0) gives sin 1,
	/// cos 0 and offsets (1, -1), and the center maps to (0 + 0 + 1, 1 + 0 - 1) = (1, 0).
	/// </summary>
	internal static Matrix CreateRotationRadians(double angle, double centerX, double centerY)
	{
		double sin = Math.Sin(angle);
		double cos = Math.Cos(angle);
		double offsetX = centerX * (1.0 - cos) + centerY * sin;
		double offsetY = centerY * (1.0 - cos) - centerX * sin;
		return new Matrix(cos, sin, -sin, cos, offsetX, offsetY);
	}

	/// <summary>
	/// The offset center - scale*center keeps the center fixed: scale 2 about (10, 10) gives offset
	/// (-10, -10), so 10 maps to 20 - 10 = 10.
	/// </summary>
	internal static Matrix CreateScaling(double scaleX, double scaleY, double centerX, double centerY)
	{
		return new Matrix(scaleX, 0.0, 0.0, scaleY, centerX - scaleX * centerX, centerY - scaleY * centerY);
	}

	internal static Matrix CreateScaling(double scaleX, double scaleY)
	{
		return new Matrix(scaleX, 0.0, 0.0, scaleY, 0.0, 0.0);
	}

	internal static Matrix CreateSkewRadians(double skewX, double skewY)
	{
		return new Matrix(1.0, Math.Tan(skewY), Math.Tan(skewX), 1.0, 0.0, 0.0);
	}

	internal static Matrix CreateTranslation(double offsetX, double offsetY)
	{
		return new Matrix(1.0, 0.0, 0.0, 1.0, offsetX, offsetY);
	}

	/// <summary>
	/// Replaces matrix1 with matrix1 * matrix2; identity or translation-only operands take
	/// shortcuts instead of the full product.
	/// </summary>
	internal static void MultiplyMatrix(ref Matrix matrix1, Matrix matrix2)
	{
		MatrixTypes type1 = matrix1.GetMatrixType();
		MatrixTypes type2 = matrix2.GetMatrixType();
		if (type2 == MatrixTypes.Identity)
		{
			return;
		}
		if (type1 == MatrixTypes.Identity)
		{
			matrix1 = matrix2;
			return;
		}
		if (type2 == MatrixTypes.Translation)
		{
			matrix1.OffsetX += matrix2.OffsetX;
			matrix1.OffsetY += matrix2.OffsetY;
			return;
		}
		if (type1 != MatrixTypes.Translation)
		{
			// Both type codes are packed into one key, type1 in the high four bits and type2 in
			// the low four. Listed keys either update only diagonals and offsets or break to the
			// full product, and any other key returns with matrix1 unchanged.
			switch (((int)type1 << 4) | (int)type2)
			{
			case 34:
				matrix1.M11 *= matrix2.M11;
				matrix1.M22 *= matrix2.M22;
				return;
			case 35:
				matrix1.M11 *= matrix2.M11;
				matrix1.M22 *= matrix2.M22;
				matrix1.OffsetX = matrix2.OffsetX;
				matrix1.OffsetY = matrix2.OffsetY;
				return;
			case 50:
				matrix1.M11 *= matrix2.M11;
				matrix1.M22 *= matrix2.M22;
				matrix1.OffsetX *= matrix2.M11;
				matrix1.OffsetY *= matrix2.M22;
				return;
			case 51:
				matrix1.M11 *= matrix2.M11;
				matrix1.M22 *= matrix2.M22;
				matrix1.OffsetX = matrix2.M11 * matrix1.OffsetX + matrix2.OffsetX;
				matrix1.OffsetY = matrix2.M22 * matrix1.OffsetY + matrix2.OffsetY;
				return;
			case 36:
			case 52:
			case 66:
			case 67:
			case 68:
				break;
			default:
				return;
			}
			// Full product: the linear parts multiply as 2x2 matrices, and matrix1's offset goes
			// through matrix2's linear part before matrix2's offset is added.
			matrix1 = new Matrix(matrix1.M11 * matrix2.M11 + matrix1.M12 * matrix2.M21, matrix1.M11 * matrix2.M12 + matrix1.M12 * matrix2.M22, matrix1.M21 * matrix2.M11 + matrix1.M22 * matrix2.M21, matrix1.M21 * matrix2.M12 + matrix1.M22 * matrix2.M22, matrix1.OffsetX * matrix2.M11 + matrix1.OffsetY * matrix2.M21 + matrix2.OffsetX, matrix1.OffsetX * matrix2.M12 + matrix1.OffsetY * matrix2.M22 + matrix2.OffsetY);
			return;
		}
		// matrix1 is a pure translation here, so the result is matrix2 with matrix1's offset
		// pushed through it; the offsets are saved before matrix1 is overwritten.
		double offsetX = matrix1.OffsetX;
		double offsetY = matrix1.OffsetY;
		matrix1 = matrix2;
		matrix1.OffsetX = offsetX * matrix2.M11 + offsetY * matrix2.M21 + matrix2.OffsetX;
		matrix1.OffsetY = offsetX * matrix2.M12 + offsetY * matrix2.M22 + matrix2.OffsetY;
	}

	/// <summary>
	/// Puts a translation before the existing transform by pushing the offset through the linear
	/// part: with M11 2, M22 3 and offset (1, 1), the offsets grow by (2, 3).
	/// </summary>
	internal static void PrependOffset(ref Matrix matrix, double offsetX, double offsetY)
	{
		if (matrix.GetMatrixType() == MatrixTypes.Identity)
		{
			matrix = new Matrix(1.0, 0.0, 0.0, 1.0, offsetX, offsetY);
			return;
		}
		matrix.OffsetX += matrix.M11 * offsetX + matrix.M21 * offsetY;
		matrix.OffsetY += matrix.M12 * offsetX + matrix.M22 * offsetY;
	}

	/// <summary>
	/// Identity is tested first because it also passes the translation test; a diagonal matrix that
	/// also has offsets falls to Unknown.
	/// </summary>
	internal static MatrixTypes GetMatrixType(this Matrix matrix)
	{
		if (matrix.IsIdentity)
		{
			return MatrixTypes.Identity;
		}
		if (matrix.M11 == 1.0 && matrix.M12 == 0.0 && matrix.M21 == 0.0 && matrix.M22 == 1.0)
		{
			return MatrixTypes.Translation;
		}
		if (matrix.OffsetX == 0.0 && matrix.M12 == 0.0 && matrix.M21 == 0.0 && matrix.OffsetY == 0.0)
		{
			return MatrixTypes.Scaling;
		}
		return MatrixTypes.Unknown;
	}

	internal static void TransformRect(ref Rect rect, Matrix matrix)
	{
		if (!rect.IsEmpty)
		{
			MatrixTypes type = matrix.GetMatrixType();
			if (type != MatrixTypes.Identity)
			{
				if ((type & MatrixTypes.Scaling) != 0)
				{
					rect.X *= matrix.M11;
					rect.Y *= matrix.M22;
					double width = rect.Width * matrix.M11;
					double height = rect.Height * matrix.M22;
					// A negative scale mirrors the rect, so X moves by the negative width to
					// remain the left edge: X 2, Width 3, M11 -1 gives X -5, Width 3.
					if (width < 0.0)
					{
						rect.X += width;
						rect.Width = -width;
					}
					else
					{
						rect.Width = width;
					}
					if (height < 0.0)
					{
						rect.Y += height;
						rect.Height = -height;
					}
					else
					{
						rect.Height = height;
					}
				}
				if ((type & MatrixTypes.Translation) != 0)
				{
					rect.X += matrix.OffsetX;
					rect.Y += matrix.OffsetY;
				}
				// A general matrix is bounded by its four transformed corners; Math.Max(0, …)
				// keeps width and height non-negative.
				if (type == MatrixTypes.Unknown)
				{
					Point topLeft = matrix.Transform(rect.TopLeft);
					Point topRight = matrix.Transform(rect.TopRight);
					Point bottomRight = matrix.Transform(rect.BottomRight);
					Point bottomLeft = matrix.Transform(rect.BottomLeft);
					rect.X = Math.Min(Math.Min(topLeft.X, topRight.X), Math.Min(bottomRight.X, bottomLeft.X));
					rect.Y = Math.Min(Math.Min(topLeft.Y, topRight.Y), Math.Min(bottomRight.Y, bottomLeft.Y));
					rect.Width = Math.Max(0.0, Math.Max(Math.Max(topLeft.X, topRight.X), Math.Max(bottomRight.X, bottomLeft.X)) - rect.X);
					rect.Height = Math.Max(0.0, Math.Max(Math.Max(topLeft.Y, topRight.Y), Math.Max(bottomRight.Y, bottomLeft.Y)) - rect.Y);
				}
			}
		}
	}
}

using System;
using System.Windows;
using System.Windows.Media;

namespace App.Metadata
{
	/// <summary>
	/// Scales WPF points, rectangles, sizes and margins by separate X and Y factors, and undoes
	/// that scaling.
	/// </summary>
	internal static class ScalingHelper
	{
		public static Point ScalePoint(Point pt, double scaleX, double scaleY)
		{
			// The matrix is reset to Identity before every use, so an earlier call's scale never
			// builds up. [ThreadStatic] gives each thread its own copy.
			ScalingHelper.scaleMatrix = Matrix.Identity;
			// Worked example: the point (10, 20) scaled by scaleX 2 and scaleY 0.5 becomes (20,
			// 10).
			ScalingHelper.scaleMatrix.Scale(scaleX, scaleY);
			return ScalingHelper.scaleMatrix.Transform(pt);
		}

		public static Point UnscalePoint(Point pt, double scaleX, double scaleY)
		{
			ScalingHelper.unscaleMatrix = Matrix.Identity;
			// A zero scaleX or scaleY gives an infinite factor, so the unscaled coordinates become
			// infinite or NaN.
			ScalingHelper.unscaleMatrix.Scale(1.0 / scaleX, 1.0 / scaleY);
			return ScalingHelper.unscaleMatrix.Transform(pt);
		}

		public static Rect ScaleRect(Rect rc, double scaleX, double scaleY)
		{
			Point pt = ScalingHelper.ScalePoint(new Point(rc.Left, rc.Top), scaleX, scaleY);
			Point pt2 = ScalingHelper.ScalePoint(new Point(rc.Right, rc.Bottom), scaleX, scaleY);
			// The Rect is rebuilt from its two corners, so a negative factor that swaps them still
			// gives a normalized Rect.
			return new Rect(pt, pt2);
		}

		public static Rect UnscaleRect(Rect rc, double scaleX, double scaleY)
		{
			Point pt = ScalingHelper.UnscalePoint(new Point(rc.Left, rc.Top), scaleX, scaleY);
			Point pt2 = ScalingHelper.UnscalePoint(new Point(rc.Right, rc.Bottom), scaleX, scaleY);
			return new Rect(pt, pt2);
		}

		public static Size ScaleSize(Size size, double scaleX, double scaleY)
		{
			Point point = ScalingHelper.ScalePoint(new Point(size.Width, size.Height), scaleX, scaleY);
			return new Size
			{
				Width = point.X,
				Height = point.Y
			};
		}

		public static Size UnscaleSize(Size size, double scaleX, double scaleY)
		{
			Point point = ScalingHelper.UnscalePoint(new Point(size.Width, size.Height), scaleX, scaleY);
			return new Size(point.X, point.Y);
		}

		public static Thickness ScaleThickness(Thickness thickness, double scaleX, double scaleY)
		{
			Point pt = ScalingHelper.ScalePoint(new Point(thickness.Left, thickness.Top), scaleX, scaleY);
			Point pt2 = ScalingHelper.ScalePoint(new Point(thickness.Right, thickness.Bottom), scaleX, scaleY);
			// Left and Right are scaled by scaleX, and Top and Bottom by scaleY, because each
			// corner point carries one horizontal and one vertical edge.
			return new Thickness(pt.X, pt.Y, pt2.X, pt2.Y);
		}

		/// <summary>
		/// Each thread needs its own matrix, because the fields are overwritten on every call.
		/// </summary>
		[ThreadStatic]
		private static Matrix scaleMatrix;

		[ThreadStatic]
		private static Matrix unscaleMatrix;
	}
}

/*
 * Size helpers for tolerance comparison, aspect ratio, and fitting a size to an aspect ratio
 * either inside it or covering it.
 */
namespace System.Windows;

public static class SizeExtensions
{
    public static bool IsClose(this Size size1, Size size2) => size1.Width.IsClose(size2.Width) && size1.Height.IsClose(size2.Height);

    public static double Aspect(this Size size) => size.Width / size.Height;

    public static Size Constrain(this Size size, Size otherSize, bool rotateToFit = true, bool zoomToFill = false) => size.Constrain(otherSize.Aspect(), rotateToFit, zoomToFill);

    /// <summary>
    /// With rotateToFit, the aspect is made at least 1 and a portrait size gets the portrait shape,
    /// so the orientation follows the input. Example: 100 by 50 with aspect 4/3 fits to 66.7 by 50,
    /// and 50 by 100 fits to 50 by 66.7. zoomToFill takes the larger candidate instead, so 100 by
    /// 50 becomes 100 by 75.
    /// </summary>
    public static Size Constrain(
      this Size size,
      double aspect,
      bool rotateToFit = true,
      bool zoomToFill = false)
    {
        if (rotateToFit && aspect < 1.0)
            aspect = 1.0 / aspect;
        if (rotateToFit && size.Width < size.Height)
        {
            double width = zoomToFill ? Math.Max(size.Width, size.Height / aspect) : Math.Min(size.Width, size.Height / aspect);
            return new Size(width, width * aspect);
        }
        double height = zoomToFill ? Math.Max(size.Width / aspect, size.Height) : Math.Min(size.Width / aspect, size.Height);
        return new Size(height * aspect, height);
    }
}

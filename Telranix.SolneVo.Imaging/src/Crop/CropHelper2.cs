using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.Crop;

public class CropHelper2 : NotificationObject
{
    private bool _isDragging;

    private int _pixelWidth;

    private int _pixelHeight;

    private double _angle;

    private Rect _cropRect;

    private Rect _imageRect;

    private double _dragStartAngle;

    private Rect _dragStartRect;

    private Matrix _orientationMatrix;

    private Matrix _orientationInverseMatrix;

    private ExifOrientation _orientation;

    private bool _constrained;

    public double GetAngle(Point point, Point center)
    {
        return Math.Atan2(point.Y - center.Y, point.X - center.X).ToDegrees();
    }

    /// <summary>
    /// The crop rect is given in the unrotated image space. The angle must be within +/-45 degrees.
    /// </summary>
    public CropHelper2(int pixelWidth, int pixelHeight, double cropAngle, Rect cropRect, bool constrainToWarp, ExifOrientation orientation)
    {
        if (pixelWidth <= 0)
        {
            throw new ArgumentOutOfRangeException("pixelWidth", "pixelWidth must be > 0");
        }
        if (pixelHeight <= 0)
        {
            throw new ArgumentOutOfRangeException("pixelHeight", "pixelHeight must be > 0");
        }
        if (cropAngle.LessThan(-45.0) || cropAngle.GreaterThan(45.0))
        {
            throw new ArgumentOutOfRangeException("cropAngle", "cropAngle must be >= -45 and <= 45");
        }
        _imageRect = new Rect(0.0, 0.0, pixelWidth, pixelHeight);
        Matrix identity = Matrix.Identity;
        identity.RotateAt(cropAngle, _imageRect.Center().X, _imageRect.Center().Y);
        Rect rotatedImageRect = identity.Transform(_imageRect);
        // A crop that overshoots the rotated bounds by up to 0.1 pixel is clipped to them; any
        // larger overshoot throws. The right and bottom edges are checked against Width and Height
        // rather than Right and Bottom.
        if (cropRect.X.LessThan(rotatedImageRect.X) || cropRect.Y.LessThan(rotatedImageRect.Y) || cropRect.Right.GreaterThan(rotatedImageRect.Width) || cropRect.Bottom.GreaterThan(rotatedImageRect.Height))
        {
            Rect rect = rotatedImageRect;
            rect.Inflate(0.1, 0.1);
            if (cropRect.X.LessThan(rect.X) || cropRect.Y.LessThan(rect.Y) || cropRect.Right.GreaterThan(rect.Width) || cropRect.Bottom.GreaterThan(rect.Height))
            {
                throw new ArgumentOutOfRangeException("cropRect", $"ImageSize={pixelWidth}x{pixelHeight} Angle={cropAngle} Constrain={constrainToWarp} Orientation={orientation} CropRect={cropRect} RotatedImageRect={rotatedImageRect}");
            }
            cropRect = new Rect(new Point(Math.Max(cropRect.X, rotatedImageRect.X), Math.Max(cropRect.Y, rotatedImageRect.Y)), new Point(Math.Min(cropRect.Right, rotatedImageRect.Right), Math.Min(cropRect.Bottom, rotatedImageRect.Bottom)));
        }
        PixelWidth = pixelWidth;
        PixelHeight = pixelHeight;
        CropAngle = cropAngle.Clamp(-45.0, 45.0);
        CropRect = ConstrainCropRect(cropRect, CropAngle, allowResize: true);
        Constrained = constrainToWarp;
        Orientation = orientation;
        // Must run after PixelWidth, PixelHeight and Orientation are set, because the matrices
        // depend on all three.
        UpdateOrientationMatrix();
    }

    private void UpdateOrientationMatrix()
    {
        System.Drawing.RotateFlipType rotateFlipType = RotateFlipHelper.FromExifOrientation(Orientation);
        _orientationMatrix = RotateFlipHelper.GetTransform(rotateFlipType, PixelWidth, PixelHeight);
        _orientationInverseMatrix = RotateFlipHelper.GetInverseTransform(rotateFlipType, PixelWidth, PixelHeight);
    }

    public Rect ImageRect => _imageRect;

    public Matrix RotationMatrix
    {
        get
        {
            Matrix identity = Matrix.Identity;
            identity.RotateAt(CropAngle, _imageRect.Center().X, _imageRect.Center().Y);
            return identity;
        }
    }

    public Rect RotatedImageRect => RotationMatrix.Transform(_imageRect);

    public void Reset()
    {
        CropAngle = 0.0;
        CropRect = ImageRect;
    }

    public Matrix OrientationMatrix => _orientationMatrix;

    public Matrix OrientationInverseMatrix => _orientationInverseMatrix;

    /// <summary>
    /// Snapshots the rect and angle. Every drag update is computed from this snapshot, not
    /// cumulatively.
    /// </summary>
    public void BeginDragging()
    {
        if (IsDragging)
        {
            throw new InvalidOperationException("Already in Dragging");
        }
        IsDragging = true;
        _dragStartRect = _cropRect;
        _dragStartAngle = _angle;
    }

    public void EndDragging()
    {
        if (!IsDragging)
        {
            throw new InvalidOperationException("EndDragging without BeginDragging");
        }
        IsDragging = false;
    }

    public void Move(Point start, Point current)
    {
        if (!IsDragging)
        {
            throw new InvalidOperationException("SetCropAngle without BeginDragging");
        }
        // Pointer points come in the displayed orientation and are mapped back to the stored pixel
        // space.
        start = _orientationInverseMatrix.Transform(start);
        current = _orientationInverseMatrix.Transform(current);
        Vector vector = current - start;
        Rect cropRect = _dragStartRect;
        cropRect.Offset(vector.X, vector.Y);
        // Moving never resizes; the crop is only pushed back inside.
        CropRect = ConstrainCropRect(cropRect, CropAngle, allowResize: false);
    }

    /// <summary>
    /// Turns the angle by the sweep of the pointer around the drag-start crop center. The crop is
    /// then moved as if rotated with the image about the image center.
    /// </summary>
    public void Rotate(Point start, Point current)
    {
        if (!IsDragging)
        {
            throw new InvalidOperationException("SetCropAngle without BeginDragging");
        }
        start = _orientationInverseMatrix.Transform(start);
        current = _orientationInverseMatrix.Transform(current);
        Point point = _dragStartRect.Center();
        Point point2 = _imageRect.Center();
        Vector vector = start - point;
        Vector vector2 = current - point;
        // A negative dot product means the pointer has swept more than 90 degrees, so the update
        // is skipped to avoid a jump of the sign.
        if (Vector.Multiply(vector, vector2) < 0.0)
        {
            return;
        }
        double num = Math.Atan2(vector.Y, vector.X).ToDegrees();
        double num2 = Math.Atan2(vector2.Y, vector2.X).ToDegrees() - num;
        // Wraps the difference into (-90, 90] so that crossing the atan2 seam at +/-180 degrees
        // does not flip the angle.
        if (num2 < -90.0)
        {
            num2 += 360.0;
        }
        if (num2 > 90.0)
        {
            num2 -= 360.0;
        }
        // Clamps the delta so that the total angle stays within +/-45 degrees.
        num2 = num2.Clamp(-45.0 - _dragStartAngle, 45.0 - _dragStartAngle);
        Matrix identity = Matrix.Identity;
        identity.RotateAt(num2, point2.X, point2.Y);
        Vector vector3 = identity.Transform(point) - point;
        Rect cropRect = _dragStartRect;
        cropRect.Offset(vector3);
        double num3 = _dragStartAngle + num2;
        CropAngle = num3.Clamp(-45.0, 45.0);
        CropRect = ConstrainCropRect(cropRect, num3, allowResize: true);
    }

    /// <summary>
    /// Sets an absolute angle relative to the drag start, moving the crop the same way as the
    /// pointer-based Rotate. Requires BeginDragging.
    /// </summary>
    public void Rotate(double cropAngle)
    {
        if (!IsDragging)
        {
            throw new InvalidOperationException("Rotate without BeginDragging");
        }
        Point point = _dragStartRect.Center();
        Point point2 = _imageRect.Center();
        double num = (cropAngle - _dragStartAngle).Clamp(-45.0 - _dragStartAngle, 45.0 - _dragStartAngle);
        Matrix identity = Matrix.Identity;
        identity.RotateAt(num, point2.X, point2.Y);
        Vector vector = identity.Transform(point) - point;
        Rect cropRect = _dragStartRect;
        cropRect.Offset(vector);
        double num2 = _dragStartAngle + num;
        CropAngle = num2.Clamp(-45.0, 45.0);
        CropRect = ConstrainCropRect(cropRect, num2, allowResize: true);
    }

    /// <summary>
    /// Takes the drawn line as the intended horizontal or vertical, whichever it is closer to, and
    /// rotates by the opposite of its tilt. The call must not be made while dragging, because it
    /// runs its own Begin/End pair.
    /// </summary>
    public void Straighten(Point start, Point current)
    {
        start = _orientationInverseMatrix.Transform(start);
        current = _orientationInverseMatrix.Transform(current);
        Vector vector = current - start;
        double num;
        if (Math.Abs(vector.X) > Math.Abs(vector.Y))
        {
            // The vector is flipped into the right or lower half so that the angle stays within
            // about +/-45 degrees of the axis.
            if (vector.X < 0.0)
            {
                vector = -vector;
            }
            num = GetAngle(new Point(vector.X, vector.Y), default(Point));
        }
        else
        {
            if (vector.Y < 0.0)
            {
                vector = -vector;
            }
            num = GetAngle(new Point(vector.X, vector.Y), default(Point)) - 90.0;
        }
        num = (num - _angle).Clamp(-45.0, 45.0);
        BeginDragging();
        Rotate(0.0 - num);
        EndDragging();
    }

    public Point GetFixedPoint(CropHelper.CropHandle handle, Rect rect)
    {
        return handle switch
        {
            CropHelper.CropHandle.TopLeft => rect.BottomRight,
            CropHelper.CropHandle.TopRight => rect.BottomLeft,
            CropHelper.CropHandle.BottomRight => rect.TopLeft,
            CropHelper.CropHandle.BottomLeft => rect.TopRight,
            CropHelper.CropHandle.Top => rect.BottomCenter(),
            CropHelper.CropHandle.Right => rect.MiddleLeft(),
            CropHelper.CropHandle.Bottom => rect.TopCenter(),
            CropHelper.CropHandle.Left => rect.MiddleRight(),
            _ => throw new ArgumentOutOfRangeException("handle"),
        };
    }

    public Point GetHandlePoint(CropHelper.CropHandle handle, Rect rect)
    {
        return handle switch
        {
            CropHelper.CropHandle.TopLeft => rect.TopLeft,
            CropHelper.CropHandle.TopRight => rect.TopRight,
            CropHelper.CropHandle.BottomRight => rect.BottomRight,
            CropHelper.CropHandle.BottomLeft => rect.BottomLeft,
            CropHelper.CropHandle.Top => rect.TopCenter(),
            CropHelper.CropHandle.Right => rect.MiddleRight(),
            CropHelper.CropHandle.Bottom => rect.BottomCenter(),
            CropHelper.CropHandle.Left => rect.MiddleLeft(),
            _ => throw new ArgumentOutOfRangeException("handle"),
        };
    }

    /// <summary>
    /// The scale that brings this width down to minSize. For a width of 200 and the default of 1
    /// pixel, this gives 0.005.
    /// </summary>
    public double GetMinScaleX(Rect cropRect, double minSize = 1.0)
    {
        return minSize / cropRect.Width;
    }

    public double GetMinScaleY(Rect cropRect, double minSize = 1.0)
    {
        return minSize / cropRect.Height;
    }

    /// <summary>
    /// Scales the drag-start rect about the corner or edge opposite the handle, so that the handle
    /// follows the pointer. Requires BeginDragging.
    /// </summary>
    public void Resize(CropHelper.CropHandle handle, Point start, Point current)
    {
        if (!IsDragging)
        {
            throw new InvalidOperationException("Rotate without BeginDragging");
        }
        start = _orientationInverseMatrix.Transform(start);
        current = _orientationInverseMatrix.Transform(current);
        Point fixedPoint = GetFixedPoint(handle, _dragStartRect);
        // The pointer is shifted by the offset between the grab point and the handle. This stops
        // the handle from jumping to the pointer when the grab was slightly off it.
        Vector handlePoint = GetHandlePoint(handle, _dragStartRect) - start;
        start += handlePoint;
        current += handlePoint;
        Vector s = new Vector(1.0, 1.0);
        bool flag = Math.Abs(_dragStartRect.Width) < 1E-06;
        bool flag2 = Math.Abs(_dragStartRect.Height) < 1E-06;
        // With proportions kept, the axis a side handle does not drive starts at 0. The later max
        // of the absolute values then takes the driven axis alone.
        if (_constrained && !flag && !flag2)
        {
            s.X = (s.Y = 0.0);
        }
        if (handle != CropHelper.CropHandle.Top && handle != CropHelper.CropHandle.Bottom)
        {
            double num = start.X - fixedPoint.X;
            // With no span to divide by, only the drag direction is kept, as a scale of 1 or -1.
            if (Math.Abs(num) < 1E-06 || flag)
            {
                s.X = 1.0;
                if (current.X - start.X < 0.0)
                {
                    s.X = 0.0 - s.X;
                }
            }
            else
            {
                s.X = (current.X - fixedPoint.X) / num;
            }
        }
        if (handle != CropHelper.CropHandle.Left && handle != CropHelper.CropHandle.Right)
        {
            double num2 = start.Y - fixedPoint.Y;
            if (Math.Abs(num2) < 1E-06 || flag2)
            {
                s.Y = 1.0;
                if (current.Y - start.Y < 0.0)
                {
                    s.Y = 0.0 - s.Y;
                }
            }
            else
            {
                s.Y = (current.Y - fixedPoint.Y) / num2;
            }
        }
        if (_constrained && !flag && !flag2)
        {
            double val = Math.Max(Math.Abs(s.X), Math.Abs(s.Y));
            s.X = ((s.X < 0.0) ? (0.0 - val) : val);
            s.Y = ((s.Y < 0.0) ? (0.0 - val) : val);
        }
        // A NaN scale leaves the crop unchanged for this move.
        if (double.IsNaN(s.X) || double.IsNaN(s.Y))
        {
            return;
        }

        var scaleAt = new Matrix();
        // The rect is first mirrored by sign only, so the limits below are measured on the side
        // the crop is growing toward.
        Vector scaleAbs = new(s.X < 0 ? -1 : 1, s.Y < 0 ? -1 : 1);
        scaleAt.ScaleAt(scaleAbs.X, scaleAbs.Y, fixedPoint.X, fixedPoint.Y);

        Point oldTopLeft = _dragStartRect.TopLeft;
        Point oldBottomRight = _dragStartRect.BottomRight;
        Rect transformedCropRect = new(scaleAt.Transform(oldTopLeft), scaleAt.Transform(oldBottomRight));

        if (_constrained && !flag && !flag2)
        {
            double num3 = Math.Max(Math.Abs(s.X), Math.Abs(s.Y));
            double maxScale = GetMaxScale(transformedCropRect, fixedPoint);
            double num4 = GetMinScaleX(transformedCropRect);
            double num5 = GetMinScaleY(transformedCropRect);
            double b = Math.Max(num4, num5);
            // The uniform scale is clamped so that the smallest side stays at least 1 pixel and no
            // corner crosses the rotated image edge.
            num3 = num3.Clamp(b, maxScale);
            s.X = ((s.X < 0.0) ? (0.0 - num3) : num3);
            s.Y = ((s.Y < 0.0) ? (0.0 - num3) : num3);
        }
        else
        {
            double num3 = Math.Abs(s.X);
            double num4 = Math.Abs(s.Y);
            if (handle == CropHelper.CropHandle.Left || handle == CropHelper.CropHandle.Right || handle == CropHelper.CropHandle.TopLeft || handle == CropHelper.CropHandle.TopRight || handle == CropHelper.CropHandle.BottomLeft || handle == CropHelper.CropHandle.BottomRight)
            {
                double maxScaleX = GetMaxScaleX(transformedCropRect, current.X < fixedPoint.X);
                double minScaleX = GetMinScaleX(transformedCropRect);
                num3 = num3.Clamp(minScaleX, maxScaleX);
            }
            if (handle == CropHelper.CropHandle.Top || handle == CropHelper.CropHandle.Bottom || handle == CropHelper.CropHandle.TopLeft || handle == CropHelper.CropHandle.BottomLeft || handle == CropHelper.CropHandle.TopRight || handle == CropHelper.CropHandle.BottomRight)
            {
                double maxScaleY = GetMaxScaleY(transformedCropRect, current.Y < fixedPoint.Y);
                double minScaleY = GetMinScaleY(transformedCropRect);
                num4 = num4.Clamp(minScaleY, maxScaleY);
            }
            s.X = ((s.X < 0.0) ? (0.0 - num3) : num3);
            s.Y = ((s.Y < 0.0) ? (0.0 - num4) : num4);
        }

        scaleAt = new Matrix();
        scaleAt.ScaleAt(s.X, s.Y, fixedPoint.X, fixedPoint.Y);
        Rect transformedCropRect2 = scaleAt.Transform(_dragStartRect);
        CropRect = ConstrainCropRect(transformedCropRect2, CropAngle, allowResize: true);
    }

    /// <summary>
    /// Returns the shortest positive hit distance of the rays against the rotated image, in units
    /// of ray length. Returns 1 when no ray hits.
    /// </summary>
    private double PickMaxScale(Frustum frustum, params Ray[] rays)
    {
        if (frustum == null)
        {
            frustum = new Frustum(_imageRect);
            frustum.Transform(RotationMatrix);
        }
        double result = 1.0;
        double num = double.PositiveInfinity;
        foreach (Ray ray in rays)
        {
            // Hits at near-zero distance are ignored, so a corner lying on the boundary does not
            // stop growth entirely.
            if (frustum.IntersectWithRay(ray, out var distance) && distance > 1E-06 && distance < num)
            {
                num = (result = distance);
            }
        }
        return result;
    }

    private double GetMaxScaleOld(Point origin, Vector vector)
    {
        return PickMaxScale(null, new Ray(origin, vector), new Ray(origin, new Vector(vector.X, 0.0)), new Ray(origin, new Vector(0.0, vector.Y)));
    }

    /// <summary>
    /// Returns separate x and y limits, each at most 1, for growing from origin by vector inside
    /// the rotated image.
    /// </summary>
    private Vector GetMaxScaleV(Point origin, Vector vector)
    {
        Vector vector2 = new Vector(vector.X, 0.0);
        Vector vector3 = new Vector(0.0, vector.Y);
        Point point3 = origin + vector;
        Ray ray = new Ray(origin, vector2);
        Ray ray2 = new Ray(origin, vector3);
        Ray ray3 = new Ray(origin, vector);
        Vector result = new Vector(1.0, 1.0);
        Frustum frustum = new Frustum(_imageRect);
        frustum.Transform(RotationMatrix);
        if (frustum.IntersectWithRay(ray, out var distance) && distance < 1.0)
        {
            ray.Evaluate(distance);
            result.X = distance;
        }
        if (frustum.IntersectWithRay(ray2, out distance) && distance < 1.0)
        {
            ray2.Evaluate(distance);
            result.Y = distance;
        }
        if (frustum.IntersectWithRay(ray3, out distance) && distance < 1.0)
        {
            Point nearestPointInsideFrustum = frustum.GetNearestPointInsideFrustum(point3);
            result.X = Math.Min((nearestPointInsideFrustum.X - origin.X) / (point3.X - origin.X), result.X);
            result.Y = Math.Min((nearestPointInsideFrustum.Y - origin.Y) / (point3.Y - origin.Y), result.Y);
        }
        return result;
    }

    private double GetMaxScale(Rect rect, Point origin)
    {
        return PickMaxScale(null, new Ray(origin, rect.TopLeft - origin), new Ray(origin, rect.TopRight - origin), new Ray(origin, rect.BottomRight - origin), new Ray(origin, rect.BottomLeft - origin));
    }

    private double GetMaxScaleX(Rect cropRect, bool towardsLeft)
    {
        if (towardsLeft)
        {
            return PickMaxScale(null, new Ray(cropRect.TopRight, cropRect.TopLeft - cropRect.TopRight), new Ray(cropRect.BottomRight, cropRect.BottomLeft - cropRect.BottomRight));
        }
        return PickMaxScale(null, new Ray(cropRect.TopLeft, cropRect.TopRight - cropRect.TopLeft), new Ray(cropRect.BottomLeft, cropRect.BottomRight - cropRect.BottomLeft));
    }

    private double GetMaxScaleY(Rect cropRect, bool towardsTop)
    {
        if (towardsTop)
        {
            return PickMaxScale(null, new Ray(cropRect.BottomLeft, cropRect.TopLeft - cropRect.BottomLeft), new Ray(cropRect.BottomRight, cropRect.TopRight - cropRect.BottomRight));
        }
        return PickMaxScale(null, new Ray(cropRect.TopLeft, cropRect.BottomLeft - cropRect.TopLeft), new Ray(cropRect.TopRight, cropRect.BottomRight - cropRect.TopRight));
    }

    /// <summary>
    /// Scales aspectRatio to the largest size with those proportions whose box, rotated by angle,
    /// still fits the image width and height. At 0 degrees a 2:1 ratio in a 1000x800 image gives
    /// 1000x500.
    /// </summary>
    private Size GetLargestCropSize(Size aspectRatio, double angle)
    {
        double num = _imageRect.Width / aspectRatio.Width;
        double num2 = _imageRect.Height / aspectRatio.Height;
        double val = Math.Min(num, num2);
        aspectRatio.Width *= val;
        aspectRatio.Height *= val;
        if (angle != 0.0)
        {
            angle = Math.Abs(angle.ToRadians());
            // A w x h box rotated by a has a bounding width of w*cos a + h*sin a and a bounding
            // height of h*cos a + w*sin a. The smaller of the two fit factors wins.
            double num3 = _imageRect.Width / (aspectRatio.Width * Math.Cos(angle) + aspectRatio.Height * Math.Sin(angle));
            double num4 = _imageRect.Height / (aspectRatio.Height * Math.Cos(angle) + aspectRatio.Width * Math.Sin(angle));
            num3 = Math.Min(num3, num4);
            aspectRatio.Width *= num3;
            aspectRatio.Height *= num3;
        }
        return aspectRatio;
    }

    /// <summary>
    /// Returns a rect of at most the rect's own size that keeps its center inside the image rotated
    /// by angle. The size is kept unless allowResize is set and the rect is wider or taller than
    /// GetLargestCropSize allows. If nothing had to change, the input rect is returned as it is.
    /// </summary>
    public Rect ConstrainCropRect(Rect cropRect, double angle, bool allowResize)
    {
        Point point = cropRect.Center();
        Size size = cropRect.Size;
        bool flag = false;
        if (allowResize)
        {
            Size largestCropSize = GetLargestCropSize(cropRect.Size, angle);
            if (size.Width > largestCropSize.Width || size.Height > largestCropSize.Height)
            {
                size = largestCropSize;
                flag = true;
            }
        }
        Matrix identity = Matrix.Identity;
        Point point2 = _imageRect.Center();
        identity.RotateAt(angle, point2.X, point2.Y);
        Rect rect = identity.Transform(new Rect(size));
        Size size2 = rect.Size;
        // The frustum is the region the crop center may occupy: the image shrunk by half the
        // rotated crop extent on each side, then rotated. For a 1000x800 image and a 200x100 crop
        // at angle 0, the center must lie in the rect from (100,50) to (900,750).
        Frustum frustum = new Frustum(new Rect(_imageRect.X + size2.Width * 0.5, _imageRect.Y + size2.Height * 0.5, Math.Max(_imageRect.Width - size2.Width, 0.0), Math.Max(_imageRect.Height - size2.Height, 0.0)));
        frustum.Transform(identity);
        Plane2D cropRectPlane = default(Plane2D);
        int num = 0;
        // Each pass projects the center onto the nearest violated plane. After four passes the
        // center must sit on a plane, otherwise the size cannot fit and the method throws.
        while (frustum.GetNearestPlane(point, out cropRectPlane))
        {
            double signedDistanceFromPoint = cropRectPlane.GetSignedDistanceFromPoint(point);
            if (num >= 4)
            {
                if (Math.Abs(signedDistanceFromPoint) > 1E-06)
                {
                    throw new InvalidOperationException("CropRect is too big");
                }
                break;
            }
            point += cropRectPlane.Normal * (0.0 - signedDistanceFromPoint);
            num++;
            flag = true;
        }
        if (!flag)
        {
            return cropRect;
        }
        return new Rect(point.X - size.Width * 0.5, point.Y - size.Height * 0.5, size.Width, size.Height);
    }

    public bool IsDragging
    {
        get
        {
            return _isDragging;
        }
        private set
        {
            SetAndRaisePropertyChanged(ref _isDragging, value, "IsDragging");
        }
    }

    public int PixelWidth
    {
        get
        {
            return _pixelWidth;
        }
        private set
        {
            SetAndRaisePropertyChanged(ref _pixelWidth, value, "PixelWidth");
        }
    }

    public int PixelHeight
    {
        get
        {
            return _pixelHeight;
        }
        private set
        {
            SetAndRaisePropertyChanged(ref _pixelHeight, value, "PixelHeight");
        }
    }

    public double CropAngle
    {
        get
        {
            return _angle;
        }
        set
        {
            SetAndRaisePropertyChanged(ref _angle, value, "CropAngle");
        }
    }

    public Rect CropRect
    {
        get
        {
            return _cropRect;
        }
        set
        {
            SetAndRaisePropertyChanged(ref _cropRect, value, "CropRect");
        }
    }

    public ExifOrientation Orientation
    {
        get
        {
            return _orientation;
        }
        private set
        {
            SetAndRaisePropertyChanged(ref _orientation, value, "Orientation");
        }
    }

    public bool Constrained
    {
        get
        {
            return _constrained;
        }
        set
        {
            SetAndRaisePropertyChanged(ref _constrained, value, "Constrained");
        }
    }
}

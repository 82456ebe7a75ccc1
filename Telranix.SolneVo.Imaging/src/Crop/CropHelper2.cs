/*
 * Keeps a crop rectangle and a straightening angle for an image of a fixed pixel size, and keeps
 * that rectangle inside the image as rotated by the angle about its centre. BeginDragging saves
 * the current rectangle and angle, then Move, Rotate and Resize each work out the new state from
 * that saved copy plus the total pointer travel, and EndDragging closes the gesture. Pointer
 * points are first mapped back through the inverse orientation matrix, so every calculation runs
 * in unoriented pixel space. Every edit ends in ConstrainCropRect, which may shrink the rectangle
 * to the largest size that fits at the angle, then slides its centre back inside the area where it
 * is allowed.
 */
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

    /// <summary>
    /// Angle and rectangle saved by BeginDragging; each drag step starts again from these, so
    /// repeated Move or Rotate calls during one gesture do not add up rounding errors.
    /// </summary>
    private double _dragStartAngle;

    private Rect _dragStartRect;

    /// <summary>
    /// Built from Orientation and the pixel size; the inverse is applied to every incoming pointer
    /// point.
    /// </summary>
    private Matrix _orientationMatrix;

    private Matrix _orientationInverseMatrix;

    private ExifOrientation _orientation;

    /// <summary>
    /// When true, Resize scales both axes by the same factor, so the aspect ratio stays fixed.
    /// </summary>
    private bool _constrained;

    /// <summary>
    /// Returns the direction from center to point in degrees, in the range -180 to 180; in y-down
    /// coordinates a positive result lies clockwise from the +X axis.
    /// </summary>
    public double GetAngle(Point point, Point center)
    {
        return Math.Atan2(point.Y - center.Y, point.X - center.X).ToDegrees();
    }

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
        // The rectangle is checked against the bounding box of the image rotated by cropAngle. One
        // that overshoots by no more than the 0.1 pixel inflation is clipped to that box; anything
        // further out throws.
        _imageRect = new Rect(0.0, 0.0, pixelWidth, pixelHeight);
        Matrix rotation = Matrix.Identity;
        rotation.RotateAt(cropAngle, _imageRect.Center().X, _imageRect.Center().Y);
        Rect rotatedImageRect = rotation.Transform(_imageRect);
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
        // Order matters: UpdateOrientationMatrix reads PixelWidth, PixelHeight and Orientation, so
        // all three must be set before it runs.
        PixelWidth = pixelWidth;
        PixelHeight = pixelHeight;
        CropAngle = cropAngle.Clamp(-45.0, 45.0);
        CropRect = ConstrainCropRect(cropRect, CropAngle, allowResize: true);
        Constrained = constrainToWarp;
        Orientation = orientation;
        UpdateOrientationMatrix();
    }

    private void UpdateOrientationMatrix()
    {
        System.Drawing.RotateFlipType rotateFlipType = RotateFlipHelper.FromExifOrientation(Orientation);
        _orientationMatrix = RotateFlipHelper.GetTransform(rotateFlipType, PixelWidth, PixelHeight);
        _orientationInverseMatrix = RotateFlipHelper.GetInverseTransform(rotateFlipType, PixelWidth, PixelHeight);
    }

    public Rect ImageRect => _imageRect;

    /// <summary>
    /// Built again on each read from the current CropAngle, turning about the image centre.
    /// </summary>
    public Matrix RotationMatrix
    {
        get
        {
            Matrix rotation = Matrix.Identity;
            rotation.RotateAt(CropAngle, _imageRect.Center().X, _imageRect.Center().Y);
            return rotation;
        }
    }

    public Rect RotatedImageRect => RotationMatrix.Transform(_imageRect);

    /// <summary>
    /// Leaves the rectangle unconstrained; the full image rectangle is valid at angle zero.
    /// </summary>
    public void Reset()
    {
        CropAngle = 0.0;
        CropRect = ImageRect;
    }

    public Matrix OrientationMatrix => _orientationMatrix;

    public Matrix OrientationInverseMatrix => _orientationInverseMatrix;

    /// <summary>
    /// Must pair with EndDragging; a second call without EndDragging throws.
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
        // Offsets are taken from the saved rectangle, not the current one, so the rectangle
        // follows the pointer's total travel. With allowResize false, ConstrainCropRect can only
        // slide it back inside and never shrinks it.
        start = _orientationInverseMatrix.Transform(start);
        current = _orientationInverseMatrix.Transform(current);
        Vector vector = current - start;
        Rect cropRect = _dragStartRect;
        cropRect.Offset(vector.X, vector.Y);
        CropRect = ConstrainCropRect(cropRect, CropAngle, allowResize: false);
    }

    public void Rotate(Point start, Point current)
    {
        if (!IsDragging)
        {
            throw new InvalidOperationException("SetCropAngle without BeginDragging");
        }
        start = _orientationInverseMatrix.Transform(start);
        current = _orientationInverseMatrix.Transform(current);
        Point cropCenter = _dragStartRect.Center();
        Point imageCenter = _imageRect.Center();
        Vector startOffset = start - cropCenter;
        Vector currentOffset = current - cropCenter;
        // A negative dot product means the pointer has swung more than 90 degrees around the crop
        // centre from where it started, so the step is ignored.
        if (Vector.Multiply(startOffset, currentOffset) < 0.0)
        {
            return;
        }
        double startAngle = Math.Atan2(startOffset.Y, startOffset.X).ToDegrees();
        double delta = Math.Atan2(currentOffset.Y, currentOffset.X).ToDegrees() - startAngle;
        // Wraps the difference into about ±90 degrees, e.g. a start at 170 and a current at -170
        // give -340, which becomes +20.
        if (delta < -90.0)
        {
            delta += 360.0;
        }
        if (delta > 90.0)
        {
            delta -= 360.0;
        }
        // Keeps the saved angle plus delta within ±45; with a saved angle of 30 the delta is
        // limited to -75..15.
        delta = delta.Clamp(-45.0 - _dragStartAngle, 45.0 - _dragStartAngle);
        Matrix rotation = Matrix.Identity;
        rotation.RotateAt(delta, imageCenter.X, imageCenter.Y);
        // The image turns about its own centre, so the crop centre is carried along that arc; the
        // rectangle keeps its size and only moves by this shift before it is constrained.
        Vector shift = rotation.Transform(cropCenter) - cropCenter;
        Rect cropRect = _dragStartRect;
        cropRect.Offset(shift);
        double newAngle = _dragStartAngle + delta;
        CropAngle = newAngle.Clamp(-45.0, 45.0);
        CropRect = ConstrainCropRect(cropRect, newAngle, allowResize: true);
    }

    /// <summary>
    /// Takes an absolute target angle rather than pointer points, then follows the same steps as
    /// the pointer overload. It still needs an open drag, because it reads the saved rectangle and
    /// angle.
    /// </summary>
    public void Rotate(double cropAngle)
    {
        if (!IsDragging)
        {
            throw new InvalidOperationException("Rotate without BeginDragging");
        }
        Point cropCenter = _dragStartRect.Center();
        Point imageCenter = _imageRect.Center();
        double delta = (cropAngle - _dragStartAngle).Clamp(-45.0 - _dragStartAngle, 45.0 - _dragStartAngle);
        Matrix rotation = Matrix.Identity;
        rotation.RotateAt(delta, imageCenter.X, imageCenter.Y);
        Vector shift = rotation.Transform(cropCenter) - cropCenter;
        Rect cropRect = _dragStartRect;
        cropRect.Offset(shift);
        double newAngle = _dragStartAngle + delta;
        CropAngle = newAngle.Clamp(-45.0, 45.0);
        CropRect = ConstrainCropRect(cropRect, newAngle, allowResize: true);
    }

    /// <summary>
    /// Treats the line start→current as one that should be level or upright. A mostly horizontal
    /// line is flipped to point right, e.g. (10, 1) gives about 5.71 degrees; a mostly vertical one
    /// is flipped to point down and 90 is taken off. The result, less the current angle, is applied
    /// as a negated absolute angle. Straighten opens and closes its own drag, so calling it while a
    /// drag is open throws from BeginDragging.
    /// </summary>
    public void Straighten(Point start, Point current)
    {
        start = _orientationInverseMatrix.Transform(start);
        current = _orientationInverseMatrix.Transform(current);
        Vector line = current - start;
        double tilt;
        if (Math.Abs(line.X) > Math.Abs(line.Y))
        {
            if (line.X < 0.0)
            {
                line = -line;
            }
            tilt = GetAngle(new Point(line.X, line.Y), default(Point));
        }
        else
        {
            if (line.Y < 0.0)
            {
                line = -line;
            }
            tilt = GetAngle(new Point(line.X, line.Y), default(Point)) - 90.0;
        }
        tilt = (tilt - _angle).Clamp(-45.0, 45.0);
        BeginDragging();
        Rotate(0.0 - tilt);
        EndDragging();
    }

    /// <summary>
    /// Returns the point that stays put while a handle moves: the opposite corner for a corner
    /// handle, or the middle of the opposite edge for an edge handle.
    /// </summary>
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
    /// Scale that would bring the width down to minSize, e.g. 1 / 200 = 0.005 for a 200-pixel
    /// width; a zero width gives infinity.
    /// </summary>
    public double GetMinScaleX(Rect cropRect, double minSize = 1.0)
    {
        return minSize / cropRect.Width;
    }

    public double GetMinScaleY(Rect cropRect, double minSize = 1.0)
    {
        return minSize / cropRect.Height;
    }

    public void Resize(CropHelper.CropHandle handle, Point start, Point current)
    {
        if (!IsDragging)
        {
            throw new InvalidOperationException("Rotate without BeginDragging");
        }
        start = _orientationInverseMatrix.Transform(start);
        current = _orientationInverseMatrix.Transform(current);
        Point fixedPoint = GetFixedPoint(handle, _dragStartRect);
        // Snaps the grab point onto the handle itself, so a press a few pixels off the handle does
        // not make the rectangle jump on the first move.
        Vector grabOffset = GetHandlePoint(handle, _dragStartRect) - start;
        start += grabOffset;
        current += grabOffset;
        Vector s = new Vector(1.0, 1.0);
        bool widthIsZero = Math.Abs(_dragStartRect.Width) < 1E-06;
        bool heightIsZero = Math.Abs(_dragStartRect.Height) < 1E-06;
        // With an aspect lock, both factors start at zero, so the axis an edge handle leaves alone
        // adds nothing to the later maximum.
        if (_constrained && !widthIsZero && !heightIsZero)
        {
            s.X = (s.Y = 0.0);
        }
        if (handle != CropHelper.CropHandle.Top && handle != CropHelper.CropHandle.Bottom)
        {
            double startDistanceX = start.X - fixedPoint.X;
            if (Math.Abs(startDistanceX) < 1E-06 || widthIsZero)
            {
                s.X = 1.0;
                if (current.X - start.X < 0.0)
                {
                    s.X = 0.0 - s.X;
                }
            }
            else
            {
                // Scale is the ratio of distances from the fixed point, e.g. fixed x 100, start
                // 300, current 400 give 300 / 200 = 1.5; a negative value means the pointer
                // crossed over the fixed point.
                s.X = (current.X - fixedPoint.X) / startDistanceX;
            }
        }
        if (handle != CropHelper.CropHandle.Left && handle != CropHelper.CropHandle.Right)
        {
            double startDistanceY = start.Y - fixedPoint.Y;
            if (Math.Abs(startDistanceY) < 1E-06 || heightIsZero)
            {
                // With no usable start distance the factor falls back to ±1, taking its sign from
                // the direction of the pointer.
                s.Y = 1.0;
                if (current.Y - start.Y < 0.0)
                {
                    s.Y = 0.0 - s.Y;
                }
            }
            else
            {
                s.Y = (current.Y - fixedPoint.Y) / startDistanceY;
            }
        }
        if (_constrained && !widthIsZero && !heightIsZero)
        {
            // Keeps the larger factor, with each axis's own sign, so a Top handle's zero X becomes
            // the Y factor.
            double uniformScale = Math.Max(Math.Abs(s.X), Math.Abs(s.Y));
            s.X = ((s.X < 0.0) ? (0.0 - uniformScale) : uniformScale);
            s.Y = ((s.Y < 0.0) ? (0.0 - uniformScale) : uniformScale);
        }
        if (double.IsNaN(s.X) || double.IsNaN(s.Y))
        {
            return;
        }

        // Mirrors the saved rectangle about the fixed point by the signs alone, so the growth
        // limits below are measured on the side the pointer is heading towards.
        var scaleAt = new Matrix();
        Vector scaleSign = new(s.X < 0 ? -1 : 1, s.Y < 0 ? -1 : 1);
        scaleAt.ScaleAt(scaleSign.X, scaleSign.Y, fixedPoint.X, fixedPoint.Y);

        Point oldTopLeft = _dragStartRect.TopLeft;
        Point oldBottomRight = _dragStartRect.BottomRight;
        Rect transformedCropRect = new(scaleAt.Transform(oldTopLeft), scaleAt.Transform(oldBottomRight));

        if (_constrained && !widthIsZero && !heightIsZero)
        {
            double uniformScale = Math.Max(Math.Abs(s.X), Math.Abs(s.Y));
            double maxScale = GetMaxScale(transformedCropRect, fixedPoint);
            double minScaleX = GetMinScaleX(transformedCropRect);
            double minScaleY = GetMinScaleY(transformedCropRect);
            // The larger of the two minimums keeps both sides at least one pixel.
            double minScale = Math.Max(minScaleX, minScaleY);
            uniformScale = uniformScale.Clamp(minScale, maxScale);
            s.X = ((s.X < 0.0) ? (0.0 - uniformScale) : uniformScale);
            s.Y = ((s.Y < 0.0) ? (0.0 - uniformScale) : uniformScale);
        }
        else
        {
            double scaleX = Math.Abs(s.X);
            double scaleY = Math.Abs(s.Y);
            if (handle == CropHelper.CropHandle.Left || handle == CropHelper.CropHandle.Right || handle == CropHelper.CropHandle.TopLeft || handle == CropHelper.CropHandle.TopRight || handle == CropHelper.CropHandle.BottomLeft || handle == CropHelper.CropHandle.BottomRight)
            {
                // The limit is looked for only in the direction the pointer lies from the fixed
                // point.
                double maxScaleX = GetMaxScaleX(transformedCropRect, current.X < fixedPoint.X);
                double minScaleX = GetMinScaleX(transformedCropRect);
                scaleX = scaleX.Clamp(minScaleX, maxScaleX);
            }
            if (handle == CropHelper.CropHandle.Top || handle == CropHelper.CropHandle.Bottom || handle == CropHelper.CropHandle.TopLeft || handle == CropHelper.CropHandle.BottomLeft || handle == CropHelper.CropHandle.TopRight || handle == CropHelper.CropHandle.BottomRight)
            {
                double maxScaleY = GetMaxScaleY(transformedCropRect, current.Y < fixedPoint.Y);
                double minScaleY = GetMinScaleY(transformedCropRect);
                scaleY = scaleY.Clamp(minScaleY, maxScaleY);
            }
            s.X = ((s.X < 0.0) ? (0.0 - scaleX) : scaleX);
            s.Y = ((s.Y < 0.0) ? (0.0 - scaleY) : scaleY);
        }

        // The clamped factors, with their signs, are applied to the saved rectangle; negative
        // factors mirror it about the fixed point.
        scaleAt = new Matrix();
        scaleAt.ScaleAt(s.X, s.Y, fixedPoint.X, fixedPoint.Y);
        Rect scaledRect = scaleAt.Transform(_dragStartRect);
        CropRect = ConstrainCropRect(scaledRect, CropAngle, allowResize: true);
    }

    /// <summary>
    /// Casts every ray at the image outline, rotated by the current angle unless a frustum is
    /// passed in. It returns the nearest hit distance beyond 1e-6, so a hit on the ray's own origin
    /// is skipped, or 1.0 when no ray hits.
    /// </summary>
    private double PickMaxScale(Frustum frustum, params Ray[] rays)
    {
        if (frustum == null)
        {
            frustum = new Frustum(_imageRect);
            frustum.Transform(RotationMatrix);
        }
        double result = 1.0;
        double nearest = double.PositiveInfinity;
        foreach (Ray ray in rays)
        {
            if (frustum.IntersectWithRay(ray, out var distance) && distance > 1E-06 && distance < nearest)
            {
                nearest = (result = distance);
            }
        }
        return result;
    }

    private double GetMaxScaleOld(Point origin, Vector vector)
    {
        return PickMaxScale(null, new Ray(origin, vector), new Ray(origin, new Vector(vector.X, 0.0)), new Ray(origin, new Vector(0.0, vector.Y)));
    }

    /// <summary>
    /// Per-axis version: each component is the fraction of the vector reachable before the rotated
    /// image edge, and stays 1 when there is no hit closer than the full length.
    /// </summary>
    private Vector GetMaxScaleV(Point origin, Vector vector)
    {
        Vector horizontal = new Vector(vector.X, 0.0);
        Vector vertical = new Vector(0.0, vector.Y);
        Point target = origin + vector;
        Ray horizontalRay = new Ray(origin, horizontal);
        Ray verticalRay = new Ray(origin, vertical);
        Ray diagonalRay = new Ray(origin, vector);
        Vector result = new Vector(1.0, 1.0);
        Frustum frustum = new Frustum(_imageRect);
        frustum.Transform(RotationMatrix);
        if (frustum.IntersectWithRay(horizontalRay, out var distance) && distance < 1.0)
        {
            horizontalRay.Evaluate(distance);
            result.X = distance;
        }
        if (frustum.IntersectWithRay(verticalRay, out distance) && distance < 1.0)
        {
            verticalRay.Evaluate(distance);
            result.Y = distance;
        }
        if (frustum.IntersectWithRay(diagonalRay, out distance) && distance < 1.0)
        {
            Point nearestPointInsideFrustum = frustum.GetNearestPointInsideFrustum(target);
            result.X = Math.Min((nearestPointInsideFrustum.X - origin.X) / (target.X - origin.X), result.X);
            result.Y = Math.Min((nearestPointInsideFrustum.Y - origin.Y) / (target.Y - origin.Y), result.Y);
        }
        return result;
    }

    /// <summary>
    /// Rays run from the fixed point to each corner of the rectangle, so the nearest hit gives the
    /// largest uniform scale before any corner leaves the rotated image.
    /// </summary>
    private double GetMaxScale(Rect rect, Point origin)
    {
        return PickMaxScale(null, new Ray(origin, rect.TopLeft - origin), new Ray(origin, rect.TopRight - origin), new Ray(origin, rect.BottomRight - origin), new Ray(origin, rect.BottomLeft - origin));
    }

    /// <summary>
    /// Rays run along the top and bottom edges from the side opposite the growth, and each ray's
    /// length is the width, so the hit distance reads directly as the largest X scale.
    /// </summary>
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
    /// Scales the given size to the largest one of the same aspect ratio whose bounding box,
    /// rotated by the angle, fits the image. For a 400×300 image and a 200×100 crop the first fit
    /// is 2, giving 400×200. At 10 degrees the width needs 400·0.985 + 200·0.174 ≈ 428.7, so the
    /// factor is 400 / 428.7 ≈ 0.933, which is below the height's 300 / 266.4 ≈ 1.126. The result
    /// is about 373×187.
    /// </summary>
    private Size GetLargestCropSize(Size aspectRatio, double angle)
    {
        double widthFit = _imageRect.Width / aspectRatio.Width;
        double heightFit = _imageRect.Height / aspectRatio.Height;
        double fitScale = Math.Min(widthFit, heightFit);
        aspectRatio.Width *= fitScale;
        aspectRatio.Height *= fitScale;
        if (angle != 0.0)
        {
            angle = Math.Abs(angle.ToRadians());
            double rotatedFit = _imageRect.Width / (aspectRatio.Width * Math.Cos(angle) + aspectRatio.Height * Math.Sin(angle));
            double rotatedHeightFit = _imageRect.Height / (aspectRatio.Height * Math.Cos(angle) + aspectRatio.Width * Math.Sin(angle));
            rotatedFit = Math.Min(rotatedFit, rotatedHeightFit);
            aspectRatio.Width *= rotatedFit;
            aspectRatio.Height *= rotatedFit;
        }
        return aspectRatio;
    }

    public Rect ConstrainCropRect(Rect cropRect, double angle, bool allowResize)
    {
        Point center = cropRect.Center();
        Size size = cropRect.Size;
        bool changed = false;
        if (allowResize)
        {
            // Shrinking keeps the centre and the aspect ratio of the input rectangle.
            Size largestCropSize = GetLargestCropSize(cropRect.Size, angle);
            if (size.Width > largestCropSize.Width || size.Height > largestCropSize.Height)
            {
                size = largestCropSize;
                changed = true;
            }
        }
        Matrix rotation = Matrix.Identity;
        Point imageCenter = _imageRect.Center();
        rotation.RotateAt(angle, imageCenter.X, imageCenter.Y);
        Rect rotatedBox = rotation.Transform(new Rect(size));
        Size rotatedSize = rotatedBox.Size;
        // Area of allowed centres: the image shrunk by half the rotated box on each side, at least
        // zero wide or high, then rotated like the image.
        Frustum frustum = new Frustum(new Rect(_imageRect.X + rotatedSize.Width * 0.5, _imageRect.Y + rotatedSize.Height * 0.5, Math.Max(_imageRect.Width - rotatedSize.Width, 0.0), Math.Max(_imageRect.Height - rotatedSize.Height, 0.0)));
        frustum.Transform(rotation);
        Plane2D cropRectPlane = default(Plane2D);
        int steps = 0;
        // Each pass moves the centre along the reported plane's normal by its signed distance,
        // which puts it onto that plane. After four moves a centre still off by more than 1e-6
        // throws; otherwise the loop stops.
        while (frustum.GetNearestPlane(center, out cropRectPlane))
        {
            double signedDistanceFromPoint = cropRectPlane.GetSignedDistanceFromPoint(center);
            if (steps >= 4)
            {
                if (Math.Abs(signedDistanceFromPoint) > 1E-06)
                {
                    throw new InvalidOperationException("CropRect is too big");
                }
                break;
            }
            center += cropRectPlane.Normal * (0.0 - signedDistanceFromPoint);
            steps++;
            changed = true;
        }
        if (!changed)
        {
            // An untouched input is returned as it came, with no rebuild from centre and size that
            // could change it by rounding.
            return cropRect;
        }
        return new Rect(center.X - size.Width * 0.5, center.Y - size.Height * 0.5, size.Width, size.Height);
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

    /// <summary>
    /// Setting this, or CropRect, directly skips ConstrainCropRect; the methods above always pass
    /// through it.
    /// </summary>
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

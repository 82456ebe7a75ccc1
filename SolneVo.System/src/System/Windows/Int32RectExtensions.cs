/*
 * Geometry helpers for WPF's Int32Rect: edges and anchor points, containment, intersection and
 * union, inflation limited by bounds, quarter-turn rotation, and joint clipping of source,
 * destination and brush regions for pixel copies. Right and bottom edges are exclusive (X+Width,
 * Y+Height). Int32Rect is a struct, so each method works on a copy and returns its result; only
 * the ref overload of ValidateRects changes caller values. SafeInflate and the Thickness overload
 * of Inflate feed the four-side Inflate, Resize ends in the size-clipping Intersect, and the
 * second ValidateRects wraps the first.
 */
namespace System.Windows
{
    public static class Int32RectExtensions
    {
        public static Rect AsRect(this Int32Rect rect)
        {
            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static Int32Rect OffsetTo(this Int32Rect rect, int newX, int newY)
        {
            return new Int32Rect(newX, newY, rect.Width, rect.Height);
        }

        public static Int32Rect OffsetTo(this Int32Rect rect, Int32Point newOffset)
        {
            return new Int32Rect(newOffset.X, newOffset.Y, rect.Width, rect.Height);
        }

        public static bool HasArea(this Int32Rect rect)
        {
            return rect.Width > 0 && rect.Height > 0;
        }

        public static int Area(this Int32Rect rect)
        {
            return rect.Width * rect.Height;
        }

        /// <summary>
        /// The side is 2·radius+1, so the center pixel lies in the middle: center (10,10) with
        /// radius 3 gives (7,7,7,7), which covers pixels 7 through 13.
        /// </summary>
        public static Int32Rect FromCenterRadius(Int32Point center, int radius)
        {
            int diameter = (radius << 1) + 1;
            return new Int32Rect(center.X - radius, center.Y - radius, diameter, diameter);
        }

        /// <summary>
        /// Checks that X and Y are not negative and that Width and Height lie in 0..width and
        /// 0..height; each failure throws ArgumentOutOfRangeException.
        /// </summary>
        public static void ValidateForDirtyRect(this Int32Rect rect, string paramName, int width, int height)
        {
            if (rect.X < 0)
                throw new ArgumentOutOfRangeException("ParameterCannotBeNegative");

            if (rect.Y < 0)
                throw new ArgumentOutOfRangeException("ParameterCannotBeNegative");

            if (rect.Width < 0 || rect.Width > width)
                throw new ArgumentOutOfRangeException("ParameterMustBeBetween");

            if (rect.Height < 0 || rect.Height > height)
                throw new ArgumentOutOfRangeException("ParameterMustBeBetween");
        }

        /// <summary>
        /// Outputs how far sourceRect reaches past rect on each side, clamped at zero, and returns
        /// true if some of sourceRect is left after that trim. Example: rect (10,10,20,20) inside
        /// source (0,0,40,40) gives 10 on every side, and 40 &gt; 20 returns true.
        /// </summary>
        public static bool GetClip(this Int32Rect rect, Int32Rect sourceRect, out int left, out int top, out int right, out int bottom)
        {
            left = Math.Max(0, rect.X - sourceRect.X);
            top = Math.Max(0, rect.Y - sourceRect.Y);
            right = Math.Max(0, (sourceRect.X + sourceRect.Width) - (rect.X + rect.Width));
            bottom = Math.Max(0, (sourceRect.Y + sourceRect.Height) - (rect.Y + rect.Height));
            return sourceRect.Width > (left + right) && sourceRect.Height > (top + bottom);
        }

        /// <summary>
        /// Scales rect from one pixel space into another, then clips it to the target size.
        /// Example: (10,10,20,20) from 100×100 to 50×50 scales by 0.5 to (5,5,10,10).
        /// </summary>
        public static Int32Rect Resize(this Int32Rect rect, Int32Size fromSize, Int32Size toSize)
        {
            double scaleX = toSize.Width / (double)fromSize.Width;
            double scaleY = toSize.Height / (double)fromSize.Height;
            Rect tmp = rect.AsRect();
            // Rect.Scale multiplies position and size in place on the local copy tmp.
            tmp.Scale(scaleX, scaleY);
            return tmp.AsInt32RectRoundOut().Intersect(toSize);
        }

        public static int Left(this Int32Rect rect)
        {
            return rect.X;
        }

        public static int Top(this Int32Rect rect)
        {
            return rect.Y;
        }

        public static int Right(this Int32Rect rect)
        {
            return rect.X + rect.Width;
        }

        public static int Bottom(this Int32Rect rect)
        {
            return rect.Y + rect.Height;
        }

        public static Int32Rect Offset(this Int32Rect rect, int offsetX, int offsetY)
        {
            return new Int32Rect(rect.X + offsetX, rect.Y + offsetY, rect.Width, rect.Height);
        }

        public static Int32Rect RelativeTo(this Int32Rect rect, Int32Rect other)
        {
            return new Int32Rect(rect.X - other.X, rect.Y - other.Y, rect.Width, rect.Height);
        }

        public static Int32Rect Offset(this Int32Rect rect, Int32Point offset)
        {
            return new Int32Rect(rect.X + offset.X, rect.Y + offset.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Adding 0.5 before the truncating cast rounds half up, so width 5 puts the center at X+3
        /// and width 4 puts it at X+2. TopCenter, BottomCenter, MiddleLeft and MiddleRight use the
        /// same rounding.
        /// </summary>
        public static Int32Point Center(this Int32Rect rect)
        {
            return new Int32Point(rect.X + (int)(rect.Width * 0.5f + 0.5f), rect.Y + (int)(rect.Height * 0.5f + 0.5f));
        }

        /// <summary>
        /// Each origin coordinate multiplies the full size: origin (0,0) gives the top-left corner
        /// and (1,1) gives the exclusive bottom-right corner.
        /// </summary>
        public static Int32Point Center(this Int32Rect rect, Int32Point origin)
        {
            return new Int32Point(rect.X + rect.Width * origin.X, rect.Y + rect.Height * origin.Y);
        }

        public static Int32Point TopLeft(this Int32Rect rect)
        {
            return new Int32Point(rect.X, rect.Y);
        }

        public static Int32Point TopRight(this Int32Rect rect)
        {
            return new Int32Point(rect.X + rect.Width, rect.Y);
        }

        public static Int32Point BottomLeft(this Int32Rect rect)
        {
            return new Int32Point(rect.X, rect.Y + rect.Height);
        }

        public static Int32Point BottomRight(this Int32Rect rect)
        {
            return new Int32Point(rect.X + rect.Width, rect.Y + rect.Height);
        }

        public static Int32Point TopCenter(this Int32Rect rect)
        {
            return new Int32Point(rect.X + (int)(rect.Width * 0.5f + 0.5f), rect.Y);
        }

        public static Int32Point BottomCenter(this Int32Rect rect)
        {
            return new Int32Point(rect.X + (int)(rect.Width * 0.5f + 0.5f), rect.Y + rect.Height);
        }

        public static Int32Point MiddleLeft(this Int32Rect rect)
        {
            return new Int32Point(rect.X, rect.Y + (int)(rect.Height * 0.5f + 0.5f));
        }

        public static Int32Point MiddleRight(this Int32Rect rect)
        {
            return new Int32Point(rect.X + rect.Width, rect.Y + (int)(rect.Height * 0.5f + 0.5f));
        }

        /// <summary>
        /// The test is half-open, so a point on the right or bottom edge lies outside, and a rect
        /// with zero width or height contains no point.
        /// </summary>
        public static bool Contains(this Int32Rect rect, int x, int y)
        {
            return rect.X <= x && x < rect.X + rect.Width &&
                rect.Y <= y && y < rect.Y + rect.Height;
        }

        public static bool Contains(this Int32Rect rect, Int32Point pt)
        {
            return rect.Contains(pt.X, pt.Y);
        }

        /// <summary>
        /// Edges are inclusive here, so a rect contains itself and any rect that lies flush with
        /// its edges.
        /// </summary>
        public static bool Contains(this Int32Rect rect, Int32Rect rect2)
        {
            return (((rect.X <= rect2.X) &&
                (rect2.X + rect2.Width <= rect.X + rect.Width)) &&
                (rect.Y <= rect2.Y)) && (rect2.Y + rect2.Height <= rect.Y + rect.Height);
        }

        /// <summary>
        /// The comparisons are strict, so rects that only share an edge do not intersect, and a
        /// rect with zero width or height intersects nothing.
        /// </summary>
        public static bool IntersectsWith(this Int32Rect rect1, Int32Rect rect2)
        {
            return (rect2.X < rect1.X + rect1.Width) &&
                (rect1.X < rect2.X + rect2.Width) &&
                (rect2.Y < rect1.Y + rect1.Height) &&
                (rect1.Y < rect2.Y + rect2.Height);
        }


        /// <summary>
        /// Gives a tent falloff that is highest at the center and falls linearly to 0 at the rect's
        /// edges, measured at the pixel center x+0.5, y+0.5. Example: rect (0,0,4,4) at pixel (1,1)
        /// gives fx = fy = 1 − 0.5/2 = 0.75, so the weight is 0.5625.
        /// </summary>
        public static double Weight(this Int32Rect rect, int x, int y)
        {
            double halfWidth = rect.Width * 0.5;
            double halfHeight = rect.Height * 0.5;
            double centerX = rect.X + halfWidth;
            double centerY = rect.Y + halfHeight;
            // Math.Max clamps pixels outside the rect to 0. With zero width the quotient is
            // infinite, so fx becomes 0.
            double fx = Math.Max(0.0, 1.0 - Math.Abs((x + 0.5 - centerX) / halfWidth));
            double fy = Math.Max(0.0, 1.0 - Math.Abs((y + 0.5 - centerY) / halfHeight));
            double weight = fx * fy;
            return weight;
        }

        /// <summary>
        /// Returns the squared distance to the farthest of the four corners. Right and bottom
        /// corners sit at the exclusive edges X+Width and Y+Height.
        /// </summary>
        public static double MaxSquaredDistanceToPoint(this Int32Rect rect, Point p)
        {
            Point tl = rect.TopLeft().AsPoint();
            Point tr = rect.TopRight().AsPoint();
            Point bl = rect.BottomLeft().AsPoint();
            Point br = rect.BottomRight().AsPoint();
            return Math.Max(Math.Max(Math.Max(tl.DistanceSquared(p), tr.DistanceSquared(p)), bl.DistanceSquared(p)), br.DistanceSquared(p));
        }

        public static double MaxDistanceToPoint(this Int32Rect rect, Point p)
        {
            return Math.Sqrt(rect.MaxSquaredDistanceToPoint(p));
        }

        /// <summary>
        /// Maps a rect into the canvas rotated clockwise (y down) by the given angle. The canvas
        /// dimensions are those before rotation. At 90 and 270 the width and height swap.
        /// </summary>
        public static Int32Rect Rotate(this Int32Rect sourceRect, int angle, int unrotatedCanvasWidth, int unrotatedCanvasHeight)
        {
            switch (angle)
            {
                // A point (x,y) moves to (H−y, x). Example: a 100×50 canvas with rect (10,5,20,10)
                // gives (50−15, 10, 10, 20) = (35,10,10,20).
                case 90:
                    {
                        return new Int32Rect(unrotatedCanvasHeight - sourceRect.Bottom(), sourceRect.X, sourceRect.Height, sourceRect.Width);
                    }
                case 180:
                    {
                        return new Int32Rect(unrotatedCanvasWidth - sourceRect.Right(), unrotatedCanvasHeight - sourceRect.Bottom(), sourceRect.Width, sourceRect.Height);
                    }
                // A point (x,y) moves to (y, W−x). The same rect gives (5, 100−30, 10, 20) =
                // (5,70,10,20).
                case 270:
                    {
                        return new Int32Rect(sourceRect.Y, unrotatedCanvasWidth - sourceRect.Right(), sourceRect.Height, sourceRect.Width);
                    }
                case 0:
                    return sourceRect;
                default:
                    {
                        throw new InvalidOperationException("Angle must be 0°, 90°, 180° or 270°");
                    }
            }
        }

        /// <summary>
        /// A side with no area is ignored wherever it lies, so if both lack area the result is b.
        /// </summary>
        public static Int32Rect Union(this Int32Rect a, Int32Rect b)
        {
            if (!a.HasArea())
            {
                return b;
            }

            if (!b.HasArea())
            {
                return a;
            }

            Int32Rect result = a;

            int leftEdge = Math.Min(result.X, b.X);
            int topEdge = Math.Min(result.Y, b.Y);
            int rightEdge = Math.Max(result.Right(), b.Right());
            result.Width = Math.Max(rightEdge - leftEdge, 0);
            int bottomEdge = Math.Max(result.Bottom(), b.Bottom());
            result.Height = Math.Max(bottomEdge - topEdge, 0);
            // X and Y are assigned last because Right() and Bottom() read result.X and result.Y.
            // Moving them earlier would shift the computed edges.
            result.X = leftEdge;
            result.Y = topEdge;
            return result;
        }

        /// <summary>
        /// Rects that only touch give a zero-size rect on the shared edge, not Empty. Example:
        /// (0,0,10,10) and (10,0,5,5) give (10,0,0,5). Only disjoint rects give Int32Rect.Empty.
        /// </summary>
        public static Int32Rect Intersect(this Int32Rect a, Int32Rect b)
        {
            int left = Math.Max(a.X, b.X);
            int right = Math.Min(a.X + a.Width, b.X + b.Width);
            int top = Math.Max(a.Y, b.Y);
            int bottom = Math.Min(a.Y + a.Height, b.Y + b.Height);

            if (right >= left && bottom >= top)
            {
                return new Int32Rect(left, top, right - left, bottom - top);
            }
            else
            {
                return Int32Rect.Empty;
            }
        }

        /// <summary>
        /// Besides the overlap, reports how much of a was cut away on each side; all four values
        /// are at least zero. Example: a (0,0,10,10) and b (2,3,20,4) give left 2, top 3, right 0,
        /// bottom 3 and return (2,3,8,4).
        /// </summary>
        public static Int32Rect IntersectDetail(this Int32Rect a, Int32Rect b, out int left, out int top, out int right, out int bottom)
        {
            int l = Math.Max(a.X, b.X);
            int r = Math.Min(a.X + a.Width, b.X + b.Width);
            int t = Math.Max(a.Y, b.Y);
            int d = Math.Min(a.Y + a.Height, b.Y + b.Height);
            // The crop amounts are set even when the result is Empty.
            left = l - a.X;
            right = a.X + a.Width - r;
            top = t - a.Y;
            bottom = (a.Y + a.Height) - d;
            if (r >= l && d >= t)
            {
                return new Int32Rect(l, t, r - l, d - t);
            }
            else
            {
                return Int32Rect.Empty;
            }
        }

        /// <summary>
        /// Same as the four-out overload, but the crop amounts come back as one thickness.
        /// </summary>
        public static Int32Rect IntersectDetail(this Int32Rect a, Int32Rect b, out Int32Thickness cropBorder)
        {
            int left = Math.Max(a.X, b.X);
            int right = Math.Min(a.X + a.Width, b.X + b.Width);
            int top = Math.Max(a.Y, b.Y);
            int bottom = Math.Min(a.Y + a.Height, b.Y + b.Height);

            cropBorder = new Int32Thickness(left - a.X, top - a.Y, (a.X + a.Width) - right, (a.Y + a.Height) - bottom);

            if (right >= left && bottom >= top)
            {
                return new Int32Rect(left, top, right - left, bottom - top);
            }
            else
            {
                return Int32Rect.Empty;
            }
        }

        /// <summary>
        /// Clips the rect to the area from (0,0) to the given size, using the same touch and
        /// disjoint rules as the rect overload.
        /// </summary>
        public static Int32Rect Intersect(this Int32Rect a, Int32Size b)
        {
            int left = Math.Max(a.X, 0);
            int right = Math.Min(a.X + a.Width, b.Width);
            int top = Math.Max(a.Y, 0);
            int bottom = Math.Min(a.Y + a.Height, b.Height);

            if (right >= left && bottom >= top)
            {
                return new Int32Rect(left, top, right - left, bottom - top);
            }
            else
            {
                return Int32Rect.Empty;
            }
        }

        /// <summary>
        /// Grows each side by up to desiredBorder, but never past the matching edge of bounds, and
        /// outputs the growth used. Example: rect (2,5,10,10) in bounds (0,0,20,20) with border 4
        /// grows by 2,4,4,4 and gives (0,1,16,18).
        /// </summary>
        public static Int32Rect SafeInflate(this Int32Rect rect, int desiredBorder, Int32Rect bounds, out int actualBorderLeft, out int actualBorderTop, out int actualBorderRight, out int actualBorderBottom)
        {
            // The outer Max gives a zero border when the rect already sticks out past bounds on
            // that side.
            actualBorderLeft = Math.Max(0, Math.Min(rect.X - bounds.X, desiredBorder));
            actualBorderTop = Math.Max(0, Math.Min(rect.Y - bounds.Y, desiredBorder));
            actualBorderRight = Math.Max(0, Math.Min((bounds.X + bounds.Width) - (rect.X + rect.Width), desiredBorder));
            actualBorderBottom = Math.Max(0, Math.Min((bounds.Y + bounds.Height) - (rect.Y + rect.Height), desiredBorder));
            // Inflate throws for an empty rect, so this overload and both other SafeInflate
            // overloads do too.
            return rect.Inflate(actualBorderLeft, actualBorderTop, actualBorderRight, actualBorderBottom);
        }

        public static Int32Rect AsRect(this Int32Size size)
        {
            return new Int32Rect(0, 0, size.Width, size.Height);
        }

        /// <summary>
        /// The shift halves and rounds down, so 7 gives 3. With roundUp, 7 gives 4 and 6 stays 3.
        /// </summary>
        public static Int32Size Half(this Int32Size size, bool roundUp = false)
        {
            if (!roundUp)
                return new Int32Size(size.Width >> 1, size.Height >> 1);
            else
                return new Int32Size((size.Width + 1) >> 1, (size.Height + 1) >> 1);
        }

        public static Int32Rect SafeInflate(this Int32Rect rect, Int32Thickness desiredBorder, Int32Rect bounds, out Int32Thickness actualBorder)
        {
            int left = Math.Max(0, Math.Min(rect.X - bounds.X, desiredBorder.Left));
            int top = Math.Max(0, Math.Min(rect.Y - bounds.Y, desiredBorder.Top));
            int right = Math.Max(0, Math.Min((bounds.X + bounds.Width) - (rect.X + rect.Width), desiredBorder.Right));
            int bottom = Math.Max(0, Math.Min((bounds.Y + bounds.Height) - (rect.Y + rect.Height), desiredBorder.Bottom));
            actualBorder = new Int32Thickness(left, top, right, bottom);
            return rect.Inflate(actualBorder.Left, actualBorder.Top, actualBorder.Right, actualBorder.Bottom);
        }

        /// <summary>
        /// Same clamping as the bounds-rect overload, with bounds fixed at the origin.
        /// </summary>
        public static Int32Rect SafeInflate(this Int32Rect rect, Int32Thickness desiredBorder, Int32Size bounds, out Int32Thickness actualBorder)
        {
            int left = Math.Max(0, Math.Min(rect.X, desiredBorder.Left));
            int top = Math.Max(0, Math.Min(rect.Y, desiredBorder.Top));
            int right = Math.Max(0, Math.Min(bounds.Width - (rect.X + rect.Width), desiredBorder.Right));
            int bottom = Math.Max(0, Math.Min(bounds.Height - (rect.Y + rect.Height), desiredBorder.Bottom));
            actualBorder = new Int32Thickness(left, top, right, bottom);
            return rect.Inflate(actualBorder.Left, actualBorder.Top, actualBorder.Right, actualBorder.Bottom);
        }

        public static Int32Size Size(this Int32Rect r)
        {
            return new Int32Size(r.Width, r.Height);
        }

        /// <summary>
        /// Grows all four sides by ltrb, so the width and height grow by 2·ltrb. A negative value
        /// shrinks the rect.
        /// </summary>
        public static Int32Rect Inflate(this Int32Rect r, int ltrb)
        {
            Int32Rect rect = r;

            if (rect.IsEmpty)
            {
                throw new InvalidOperationException("Cannot Call Method");
            }

            rect.X -= ltrb;
            rect.Y -= ltrb;
            rect.Width += ltrb;
            rect.Width += ltrb;
            rect.Height += ltrb;
            rect.Height += ltrb;
            // A shrink past zero gives Int32Rect.Empty. Example: (10,10,4,4) with −3 would have
            // width −2, so Empty is returned.
            if (rect.Width < 0 || rect.Height < 0)
            {
                rect = Int32Rect.Empty;
            }
            return rect;
        }

        public static Int32Rect Inflate(this Int32Rect r, Int32Thickness ltrb)
        {
            return r.Inflate(ltrb.Left, ltrb.Top, ltrb.Right, ltrb.Bottom);
        }

        /// <summary>
        /// Moving the left and top edges out also adds to the width and height, so the right and
        /// bottom edges move only by right and bottom.
        /// </summary>
        public static Int32Rect Inflate(this Int32Rect r, int left, int top, int right, int bottom)
        {
            Int32Rect rect = r;

            if (rect.IsEmpty)
            {
                throw new InvalidOperationException("Cannot Call Method");
            }

            rect.X -= left;
            rect.Y -= top;
            rect.Width += left;
            rect.Width += right;
            rect.Height += top;
            rect.Height += bottom;
            if (rect.Width < 0 || rect.Height < 0)
            {
                rect = Int32Rect.Empty;
            }
            return rect;
        }

        /// <summary>
        /// Width over height in double; a zero height gives infinity or NaN rather than an
        /// exception.
        /// </summary>
        public static double Aspect(this Int32Rect rect)
        {
            return rect.Width / (double)rect.Height;
        }

        /// <summary>
        /// Clips one copy of a size-sized block so that its three positions each fit inside their
        /// own bounds. All three points shift together, so they stay in step. Returns false when
        /// nothing is left.
        /// </summary>
        public static bool ValidateRects(ref Int32Point srcPt, Int32Rect srcBounds, ref Int32Point dstPt, Int32Rect dstBounds, ref Int32Point bruPt, Int32Rect bruBounds, ref Int32Size size)
        {
            // From here the points are relative to their bounds. If the method returns false, they
            // stay that way.
            srcPt.X -= srcBounds.X;
            srcPt.Y -= srcBounds.Y;

            dstPt.X -= dstBounds.X;
            dstPt.Y -= dstBounds.Y;

            bruPt.X -= bruBounds.X;
            bruPt.Y -= bruBounds.Y;

            // m0 and m1 are the largest overshoot past a left or top edge. Every point moves right
            // or down by that much, and the size shrinks to match.
            int m0 = Math.Min(srcPt.X, Math.Min(dstPt.X, bruPt.X));
            int m1 = Math.Min(srcPt.Y, Math.Min(dstPt.Y, bruPt.Y));

            if (m0 < 0)
            {
                srcPt.X -= m0;
                dstPt.X -= m0;
                bruPt.X -= m0;
                size.Width = Math.Max(0, size.Width + m0);
            }

            if (m1 < 0)
            {
                srcPt.Y -= m1;
                dstPt.Y -= m1;
                bruPt.Y -= m1;
                size.Height = Math.Max(0, size.Height + m1);
            }

            if (size.Width <= 0 || size.Height <= 0)
                return false;

            // m2 and m3 are the largest overshoot past a right or bottom edge once the block is
            // moved. Example: all bounds 10×10, block width 5, and local X values 0, 8 and 3: m2 =
            // max(−10, −2, −7) + 5 = 3, so the width drops to 2.
            int m2 = Math.Max(bruPt.X - bruBounds.Width, Math.Max(dstPt.X - dstBounds.Width, srcPt.X - srcBounds.Width)) + size.Width;
            int m3 = Math.Max(bruPt.Y - bruBounds.Height, Math.Max(dstPt.Y - dstBounds.Height, srcPt.Y - srcBounds.Height)) + size.Height;

            if (m2 > 0)
            {
                size.Width = Math.Max(0, size.Width - m2);
            }

            if (m3 > 0)
            {
                size.Height = Math.Max(0, size.Height - m3);
            }

            if (size.Width <= 0 || size.Height <= 0)
                return false;

            // Only on success are the points turned back into the caller's coordinates.
            srcPt.X += srcBounds.X;
            srcPt.Y += srcBounds.Y;

            dstPt.X += dstBounds.X;
            dstPt.Y += dstBounds.Y;

            bruPt.X += bruBounds.X;
            bruPt.Y += bruBounds.Y;

            return true;
        }

        /// <summary>
        /// Clips a brush stamp copied from srcOffset to dstOffset in the same image. Both offsets
        /// are checked against the image, and the brush against its own size.
        /// </summary>
        public static bool ValidateRects(Int32Point srcOffset, Int32Point dstOffset, Int32Size brushSize, Int32Size imageSize, out Int32Rect srcRect, out Int32Rect dstRect, out Int32Rect brushRect)
        {
            // The brush starts at its own origin, so when the copy is shifted inward the brush
            // offset moves too, and brushRect picks the part of the brush still in use.
            Int32Point brushOffset = new Int32Point(0, 0);
            Int32Rect imageBounds = new Int32Rect(0, 0, imageSize.Width, imageSize.Height);
            Int32Rect brushBounds = new Int32Rect(0, 0, brushSize.Width, brushSize.Height);
            if (ValidateRects(ref srcOffset, imageBounds, ref dstOffset, imageBounds, ref brushOffset, brushBounds, ref brushSize))
            {
                srcRect = new Int32Rect(srcOffset.X, srcOffset.Y, brushSize.Width, brushSize.Height);
                dstRect = new Int32Rect(dstOffset.X, dstOffset.Y, brushSize.Width, brushSize.Height);
                brushRect = new Int32Rect(brushOffset.X, brushOffset.Y, brushSize.Width, brushSize.Height);
                return true;
            }
            // On failure all three rects are default, so callers must check the return value.
            brushRect = dstRect = srcRect = default;
            return false;
        }
    }
}

/*
 * Tests, builds and edits CompositeTransform values. IsIdentity and ConvertToCompositeTransform
 * recognise the standard transform types. The conversion falls back to splitting an arbitrary
 * matrix into translation, scale, skew and rotation. The Update and Apply methods change one
 * component of a CompositeTransform, then add the difference between a chosen point's image before
 * and after the change to the translation, so that point's image stays where it was. AngleBetween
 * and CombineSkewScale are private helpers for the decomposition and the skew-scale code.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace System.Windows.Media
{
    public static class TransformHelper
    {
        /// <summary>
        /// A null transform counts as identity. Each known type is checked against its own neutral
        /// values; centers are ignored because they make no difference when the scale is 1 or the
        /// angles are 0.
        /// </summary>
        public static bool IsIdentity(this Transform transform)
        {
            if (transform == null)
            {
                return true;
            }

            if (transform is MatrixTransform)
                return ((MatrixTransform)transform).Matrix.IsIdentity;
            if (transform is TranslateTransform)
            {
                TranslateTransform translateTransform = (TranslateTransform)transform;
                return translateTransform.X == 0.0 && translateTransform.Y == 0.0;
            }
            if (transform is ScaleTransform)
            {
                ScaleTransform scaleTransform = (ScaleTransform)transform;
                return scaleTransform.ScaleX == 1.0 && scaleTransform.ScaleY == 1.0;
            }
            if (transform is RotateTransform)
                return ((RotateTransform)transform).Angle == 0.0;
            if (transform is SkewTransform)
            {
                SkewTransform skewTransform = (SkewTransform)transform;
                return skewTransform.AngleX == 0.0 && skewTransform.AngleY == 0.0;
            }
            // A group is the identity when every child is. A null or empty child list counts as
            // identity, and children are checked recursively, so nested groups are handled.
            if (transform is TransformGroup)
            {
                TransformCollection children = ((TransformGroup)transform).Children;
                if (children != null && children.Count != 0)
                {
                    for (int index = 0; index < children.Count; ++index)
                    {
                        if (!children[index].IsIdentity())
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            // Any transform type not tested above is rejected with NotSupportedException.
            throw new NotSupportedException("transform");
        }

        /// <summary>
        /// Pairs the X and Y parts of one component as a Vector.
        /// </summary>
        public static Vector Scale(this CompositeTransform transform) => new Vector(transform.ScaleX, transform.ScaleY);

        public static Vector Skew(this CompositeTransform transform) => new Vector(transform.SkewX, transform.SkewY);

        public static Vector Translate(this CompositeTransform transform) => new Vector(transform.TranslationX, transform.TranslationY);

        /// <summary>
        /// Returns null for null input. Rotate, scale and skew transforms carry their centers over
        /// into the matching properties; anything not matched goes through the matrix
        /// decomposition.
        /// </summary>
        public static CompositeTransform ConvertToCompositeTransform(this Transform transform)
        {
            if (transform == null)
                return null;
            if (transform is TranslateTransform translateTransform)
            {
                return new CompositeTransform()
                {
                    TranslationX = translateTransform.X,
                    TranslationY = translateTransform.Y
                };
            }

            if (transform is RotateTransform rotateTransform)
            {
                return new CompositeTransform()
                {
                    CenterX = rotateTransform.CenterX,
                    CenterY = rotateTransform.CenterY,
                    RotationAngle = rotateTransform.Angle
                };
            }

            if (transform is ScaleTransform scaleTransform)
            {
                return new CompositeTransform()
                {
                    CenterX = scaleTransform.CenterX,
                    CenterY = scaleTransform.CenterY,
                    ScaleX = scaleTransform.ScaleX,
                    ScaleY = scaleTransform.ScaleY
                };
            }

            if (transform is SkewTransform skewTransform)
            {
                return new CompositeTransform()
                {
                    CenterX = skewTransform.CenterX,
                    CenterY = skewTransform.CenterY,
                    SkewX = skewTransform.AngleX,
                    SkewY = skewTransform.AngleY
                };
            }

            // A group of exactly four children in the order scale, skew, rotate, translate, with
            // all centers at zero, matches the step order of CompositeTransform.Value, so its
            // values copy straight across. Any other group shape falls through to the matrix.
            if (transform is TransformGroup transformGroup && transformGroup.Children.Count == 4 && (transformGroup.Children[0] is ScaleTransform children0 && transformGroup.Children[1] is SkewTransform children1) && transformGroup.Children[2] is RotateTransform children2 && transformGroup.Children[3] is TranslateTransform children3 && (children0.CenterX == 0.0 && children0.CenterY == 0.0 && (children1.CenterX == 0.0 && children1.CenterY == 0.0)) && children2.CenterX == 0.0 && children2.CenterY == 0.0)
            {
                return new CompositeTransform()
                {
                    RotationAngle = children2.Angle,
                    ScaleX = children0.ScaleX,
                    ScaleY = children0.ScaleY,
                    SkewX = children1.AngleX,
                    SkewY = children1.AngleY,
                    TranslationX = children3.X,
                    TranslationY = children3.Y
                };
            }
            // Fallback: the parameters are derived from the transform's combined matrix rather
            // than copied from its parts.
            return ConvertToCompositeTransform(transform.Value);
        }

        /// <summary>
        /// The offsets become the translation, and the basis vector lengths are the first guess at
        /// the scales. The rotation comes from whichever basis vector lies closer to its own axis,
        /// and the other vector's angle to it becomes a skew. The identity matrix yields a default
        /// instance.
        /// </summary>
        public static CompositeTransform ConvertToCompositeTransform(this Matrix matrix)
        {
            var compositeTransform = new CompositeTransform();
            if (!matrix.IsIdentity)
            {
                Vector basisX = matrix.BasisX();
                Vector basisY = matrix.BasisY();
                compositeTransform.TranslationX = matrix.OffsetX;
                compositeTransform.TranslationY = matrix.OffsetY;
                compositeTransform.ScaleX = basisX.Length;
                compositeTransform.ScaleY = basisY.Length;
                // A basis vector whose squared length counts as zero has no direction, so its
                // angle stays 0 and it is never picked for the rotation.
                var hasBasisX = !basisX.LengthSquared.IsZero();
                var hasBasisY = !basisY.LengthSquared.IsZero();
                double angleX = 0.0;
                double angleY = 0.0;
                if (hasBasisX)
                    angleX = AngleBetween(new Vector(1.0, 0.0), basisX);
                if (hasBasisY)
                    angleY = AngleBetween(new Vector(0.0, 1.0), basisY);
                // Two nonzero vectors with zero cross product are parallel, so the matrix flattens
                // the plane onto a line. Both skews at 45 degrees fold every point onto the (1,1)
                // direction, and the rotation turns that direction onto the reference vector. Both
                // scales are multiplied by the constant and negated below for a vector that points
                // against the reference.
                if (hasBasisX && hasBasisY && Math.Abs(Vector.CrossProduct(basisX, basisY)).IsZero())
                {
                    var reference = Math.Abs(angleX) <= Math.Abs(angleY) ? basisX : basisY;
                    compositeTransform.SkewX = 45.0;
                    compositeTransform.SkewY = 45.0;
                    compositeTransform.ScaleX *= 0.7071067811865476;
                    compositeTransform.ScaleY *= 0.7071067811865476;
                    compositeTransform.RotationAngle = AngleBetween(new Vector(1.0, 1.0), reference);
                    // Vector times Vector is the dot product; a negative value means the vector
                    // points opposite to the reference.
                    if (basisX * reference < 0.0)
                        compositeTransform.ScaleX = -compositeTransform.ScaleX;
                    if (basisY * reference < 0.0)
                        compositeTransform.ScaleY = -compositeTransform.ScaleY;
                }
                else if (hasBasisX | hasBasisY)
                {
                    // basisX drives the rotation when basisY is zero, or when both exist and
                    // basisX is at least as close to the x-axis as basisY is to the y-axis.
                    // Otherwise the mirrored branch uses basisY.
                    if (!hasBasisY || (hasBasisX && Math.Abs(angleX) <= Math.Abs(angleY)))
                    {
                        var unitX = basisX / compositeTransform.ScaleX;
                        // Removes from basisY its component along the unit x direction, leaving
                        // the part at right angles, whose length becomes the y scale. Example:
                        // basisX (1,0) and basisY (1,1) give orthogonal (0,1), ScaleY 1, angle 45
                        // and SkewX 45.
                        var orthogonal = basisY - unitX * (unitX.X * basisY.X + unitX.Y * basisY.Y);
                        compositeTransform.ScaleY = orthogonal.Length;
                        compositeTransform.RotationAngle = angleX;
                        if (hasBasisY)
                        {
                            var angle = AngleBetween(basisX, basisY);
                            // A negative signed angle from basisX to basisY marks a reflection, so
                            // the y scale is negated and the skew is measured from the flipped
                            // direction. For basisY (1,-1) this gives ScaleY -1 and SkewX -45.
                            if (angle < 0.0)
                            {
                                compositeTransform.ScaleY = -compositeTransform.ScaleY;
                                compositeTransform.SkewX = -angle - 90.0;
                            }
                            else
                                compositeTransform.SkewX = 90.0 - angle;
                        }
                    }
                    else
                    {
                        // Mirror of the branch above with the axes swapped. Here a positive angle
                        // from basisY to basisX marks the reflection and negates ScaleX; for
                        // basisX (1,0) and basisY (0,1) the angle is -90, which gives SkewY 0.
                        var unitY = basisY / compositeTransform.ScaleY;
                        var orthogonal = basisX - unitY * (unitY.X * basisX.X + unitY.Y * basisX.Y);
                        compositeTransform.ScaleX = orthogonal.Length;
                        compositeTransform.RotationAngle = angleY;
                        if (hasBasisX)
                        {
                            var angle = AngleBetween(basisY, basisX);
                            if (angle > 0.0)
                            {
                                compositeTransform.ScaleX = -compositeTransform.ScaleX;
                                compositeTransform.SkewY = angle - 90.0;
                            }
                            else
                                compositeTransform.SkewY = angle + 90.0;
                        }
                    }
                }
            }
            // When both basis vectors count as zero, only the translation and the near-zero
            // lengths as scales are set.
            return compositeTransform;
        }

        /// <summary>
        /// Moves the center without changing the mapping. A new center changes only the constant
        /// part of Value: p maps to pL - cL + c + t for linear part L and center c. Restoring where
        /// (0,0) lands therefore restores every point. Returns at once when the center is
        /// unchanged.
        /// </summary>
        public static void UpdateCenter(CompositeTransform transform, Point center)
        {
            if (transform.CenterX == center.X && transform.CenterY == center.Y)
                return;
            var before = ((GeneralTransform)transform).Transform(new Point(0.0, 0.0));
            transform.CenterX = center.X;
            transform.CenterY = center.Y;
            var after = ((GeneralTransform)transform).Transform(new Point(0.0, 0.0));
            transform.TranslationX += before.X - after.X;
            transform.TranslationY += before.Y - after.Y;
        }

        /// <summary>
        /// Treats the transform as applied around an origin, so p maps to origin plus the image of
        /// p minus origin. It compares the image of (0,0) under the old and new origins and adds
        /// the difference to the translation. As in UpdateCenter, only a constant offset changes,
        /// so every point then maps as before.
        /// </summary>
        public static void UpdateForNewOrigin(CompositeTransform transform, Point oldOrigin, Point newOrigin)
        {
            Point zero = new Point(0.0, 0.0);
            Vector oldOffset = new Vector(oldOrigin.X, oldOrigin.Y);
            Vector newOffset = new Vector(newOrigin.X, newOrigin.Y);
            Point oldPoint = ((GeneralTransform)transform).Transform(zero - oldOffset) + oldOffset;
            Point newPoint = ((GeneralTransform)transform).Transform(zero - newOffset) + newOffset;
            transform.TranslationX += oldPoint.X - newPoint.X;
            transform.TranslationY += oldPoint.Y - newPoint.Y;
        }

        /// <summary>
        /// Adds angle to the rotation and corrects the translation by the before-and-after
        /// difference, keeping fixedPoint's image in place. A zero angle changes nothing.
        /// </summary>
        public static void ApplyRotationAngle(CompositeTransform transform, double angle, Point fixedPoint)
        {
            if (angle != 0.0)
            {
                var before = ((GeneralTransform)transform).Transform(fixedPoint);
                transform.RotationAngle += angle;
                var after = ((GeneralTransform)transform).Transform(fixedPoint);
                transform.TranslationX += before.X - after.X;
                transform.TranslationY += before.Y - after.Y;
            }
        }

        /// <summary>
        /// Multiplies the scales by scale while keeping fixedPoint, measured from origin, where it
        /// was. Because scale is the first step in Value, the old image of (1 - scale) times the
        /// offset equals the old image of the offset minus its new one. Example: scale (2,2) and
        /// offset (10,0) on a default instance add (-10,0) to the translation.
        /// </summary>
        public static void ApplyScale(CompositeTransform transform, Vector scale, Point origin, Point fixedPoint)
        {
            var vector = new Vector((1.0 - scale.X) * (fixedPoint.X - origin.X), (1.0 - scale.Y) * (fixedPoint.Y - origin.Y));
            vector = transform.Value.Transform(vector);
            // A zero scale is replaced with 0.001 before multiplying, so a collapsed axis can grow
            // again instead of staying at 0.
            var scaleX = transform.ScaleX.IsZero() ? 0.001 : transform.ScaleX;
            var scaleY = transform.ScaleY.IsZero() ? 0.001 : transform.ScaleY;
            transform.ScaleX = scaleX * scale.X;
            transform.ScaleY = scaleY * scale.Y;
            transform.TranslationX += vector.X;
            transform.TranslationY += vector.Y;
        }

        /// <summary>
        /// appliedSkew arrives in degrees and is turned into tangents, which CombineSkewScale and
        /// the applied matrix work on. current is read before CombineSkewScale changes the
        /// properties, because the correction must use the old mapping.
        /// </summary>
        public static void ApplySkewScale(CompositeTransform transform, Vector appliedSkew, Vector appliedScale, Point origin, Point fixedPoint)
        {
            appliedSkew.X = Math.Tan(appliedSkew.X.ToRadians());
            appliedSkew.Y = Math.Tan(appliedSkew.Y.ToRadians());
            var current = transform.Value;
            CombineSkewScale(transform, appliedSkew, appliedScale);
            // Scale followed by skew in matrix form: the rows are appliedScale.X times (1, tanY)
            // and appliedScale.Y times (tanX, 1). The correction is the old image of how far the
            // offset moves under this matrix, which keeps fixedPoint in place relative to origin.
            Matrix applied = new Matrix(appliedScale.X, appliedSkew.Y * appliedScale.X, appliedSkew.X * appliedScale.Y, appliedScale.Y, 0.0, 0.0);
            Vector offset = fixedPoint - origin;
            var correction = (offset - offset * applied) * current;
            transform.TranslationX += correction.X;
            transform.TranslationY += correction.Y;
        }

        /// <summary>
        /// Finds the scale and skew that carry the old basis vectors onto the new ones, then
        /// applies them like the overload above, with skew already given as tangents.
        /// </summary>
        public static void ApplySkewScale(CompositeTransform transform, Vector basisX, Vector basisY, Point origin, Point fixedPoint, Vector newBasisX, Vector newBasisY)
        {
            var current = transform.Value;
            Matrix inverseBasis = new Matrix(basisX.X, basisX.Y, basisY.X, basisY.Y, 0.0, 0.0);
            inverseBasis.Invert();
            Matrix newBasis = new Matrix(newBasisX.X, newBasisX.Y, newBasisY.X, newBasisY.Y, 0.0, 0.0);
            var applied = inverseBasis * newBasis;
            // A scale-then-skew matrix has M21 = tanX times M22 and M12 = tanY times M11. A zero
            // diagonal entry with a nonzero partner therefore has no finite skew and is refused,
            // and 0 over 0 is taken as no skew.
            if (applied.M22 == 0.0 && applied.M21 != 0.0 || (applied.M11 == 0.0 && (applied.M12 != 0.0)))
                throw new InvalidOperationException("CannotRealizeThisTransformViaSkewScale");
            double x = 0.0;
            double y = 0.0;
            if (applied.M22 != 0.0)
                x = applied.M21 / applied.M22;
            if (applied.M11 != 0.0)
                y = applied.M12 / applied.M11;
            var skew = new Vector(x, y);
            var scale = new Vector(applied.M11, applied.M22);
            CombineSkewScale(transform, skew, scale);
            Vector offset = fixedPoint - origin;
            var correction = (offset - offset * applied) * current;
            transform.TranslationX += correction.X;
            transform.TranslationY += correction.Y;
        }

        /// <summary>
        /// Signed angle in degrees from the first vector to the second, in the range -180 to 180,
        /// taken from the cross and dot products. For example, (1,0) to (0,1) gives 90.
        /// </summary>
        private static double AngleBetween(Vector from, Vector to) =>
            Math.Atan2(from.X * to.Y - from.Y * to.X, from.X * to.X + from.Y * to.Y) * 180.0 / Math.PI;

        /// <summary>
        /// Folds an extra scale and skew that acts before the current scale into the transform's
        /// own scale and skew, leaving rotation and translation alone. Moving it past diag(ScaleX,
        /// ScaleY) multiplies its y-skew tangent by ScaleY/ScaleX and its x-skew tangent by
        /// ScaleX/ScaleY. A zero scale drops that skew instead of dividing by zero.
        /// </summary>
        private static void CombineSkewScale(CompositeTransform transform, Vector skew, Vector scale)
        {
            double tanSkewX = Math.Tan(transform.SkewX.ToRadians());
            double tanSkewY = Math.Tan(transform.SkewY.ToRadians());
            if (transform.ScaleX == 0.0)
                skew.Y = 0.0;
            else
                skew.Y *= transform.ScaleY / transform.ScaleX;
            if (transform.ScaleY == 0.0)
                skew.X = 0.0;
            else
                skew.X *= transform.ScaleX / transform.ScaleY;
            // Multiplying the two skew matrices gives, per axis, the new tangent (added + old) /
            // (1 + added times the other axis's old tangent). The diagonal that is left over
            // multiplies the scales below.
            transform.SkewX = Math.Atan2(skew.X + tanSkewX, 1.0 + skew.X * tanSkewY).ToDegrees();
            transform.SkewY = Math.Atan2(skew.Y + tanSkewY, 1.0 + skew.Y * tanSkewX).ToDegrees();
            transform.ScaleX *= scale.X * (1.0 + skew.Y * tanSkewX);
            transform.ScaleY *= scale.Y * (1.0 + skew.X * tanSkewY);
        }
    }
}

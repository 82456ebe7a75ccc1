using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>
    /// A 2D view frustum containing an aggregate of planes forming a convex region.
    /// </summary>
    public class Frustum
    {
        #region Private Members

        /// <summary>
        /// Each side keeps the half-plane where the signed distance is zero or more, so a point is
        /// inside only when it is inside every side.
        /// </summary>
        private List<Plane2D> _frustumSides;
        /// <summary>
        /// Two fixed buffers of nine points each. Clipping swaps them after every side, so neither
        /// the input nor the result may have more than nine vertices.
        /// </summary>
        private Point[] _intersection;
        private Point[] _intersection2;
        /// <summary>
        /// Counts the valid entries in _intersection2 while one side is being clipped.
        /// </summary>
        private int _resultCount;
        /// <summary>
        /// Output slot for IntersectWithLine. It is then appended by the parameterless AddPoint.
        /// </summary>
        private Point _intersectionPoint;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an empty view frustum.
        /// </summary>
        public Frustum()
        {
            _intersection = new Point[9];
            _intersection2 = new Point[9];
            _frustumSides = new List<Plane2D>();
        }

        /// <summary>
        /// Initializes view frustum by a rectangle.
        /// </summary>
        /// <param name="rect">The desired rectangle.</param>
        public Frustum(Rect rect)
        {
            _intersection = new Point[9];
            _intersection2 = new Point[9];
            _frustumSides = new List<Plane2D>(4);

            // Clockwise, order does not matter
            _frustumSides.Add(new Plane2D(new Vector(1.0, 0.0), rect.TopLeft));
            _frustumSides.Add(new Plane2D(new Vector(0.0, 1.0), rect.TopLeft));
            _frustumSides.Add(new Plane2D(new Vector(-1.0, 0.0), rect.BottomRight));
            _frustumSides.Add(new Plane2D(new Vector(0.0, -1.0), rect.BottomRight));
        }

        /// <summary>
        /// Initializes view frustum by specifying a group.
        /// </summary>
        /// <param name="frustumSides">The desired group of planes.</param>
        public Frustum(List<Plane2D> frustumSides)
        {
            _intersection = new Point[9];
            _intersection2 = new Point[9];
            _frustumSides = frustumSides;
        }

        #endregion

        #region General

        /// <summary>
        /// Adds a plane to the view frustum.
        /// </summary>
        /// <param name="frustumSide">The desired plane.</param>
        public void AddSide(Plane2D frustumSide)
        {
            _frustumSides.Add(frustumSide);
        }

        #endregion

        #region Operations

        /// <summary>
        /// Appends a vertex, but skips it when it equals the last one written. This stops a vertex
        /// that lies exactly on a side from being duplicated.
        /// </summary>
        private void AddPoint(int p_index)
        {
            if (_resultCount <= 0 || _intersection2[_resultCount - 1] != _intersection[p_index])
            {
                _intersection2[_resultCount++] = _intersection[p_index];
            }
        }

        /// <summary>
        /// Same as the indexed overload, but appends _intersectionPoint.
        /// </summary>
        private void AddPoint()
        {
            if (_resultCount <= 0 || _intersection2[_resultCount - 1] != _intersectionPoint)
            {
                _intersection2[_resultCount++] = _intersectionPoint;
            }
        }

        /// <summary>
        /// Gets the clipped intersection of the frustum with a polygon.
        /// </summary>
        /// <param name="polygon">The polygon to be intersected with the frustum.</param>
        /// <returns></returns>
        public Point[] IntersectPolygon(Point[] polygon)
        {
            int length = DoIntersectPolygon(polygon);
            var result = new Point[length];
            for (int i = 0; i < length; ++i)
            {
                result[i] = _intersection[i];
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Clips one side at a time in Sutherland-Hodgman fashion. It returns the number of
        /// vertices left in _intersection. IntersectPolygon reads those vertices right after this
        /// returns, before any other call reuses the buffers.
        /// </summary>
        private int DoIntersectPolygon(Point[] p_polygon)
        {
            int vertexesNumber = p_polygon.Length;

            _resultCount = 0;

            for (int vertex = 0; vertex < vertexesNumber; ++vertex)
            {
                // Copies the input into the work buffer. An input longer than nine points
                // overflows it.
                _intersection[vertex] = p_polygon[vertex];
            }

            foreach (Plane2D frustumSide in _frustumSides)
            {
                _resultCount = 0;

                for (int vertex = 0; vertex < vertexesNumber; ++vertex)
                {
                    // Wraps around to vertex 0, so the closing edge is clipped too.
                    int adjacentVertex = (vertex + 1) % vertexesNumber;

                    bool first = frustumSide.GetSignedDistanceFromPoint(_intersection[vertex]) >= 0;
                    bool second = frustumSide.GetSignedDistanceFromPoint(_intersection[adjacentVertex]) >= 0;

                    // Inside→inside keeps the start. Inside→outside keeps the start plus the
                    // crossing. Outside→inside keeps only the crossing. Outside→outside keeps
                    // nothing.
                    if (first)
                    {
                        if (second)
                        {
                            AddPoint(vertex);
                        }
                        else
                        {
                            AddPoint(vertex);
                            if (!frustumSide.IntersectWithLine(_intersection[vertex], _intersection[adjacentVertex], out _intersectionPoint))
                            {
                                // When a crossing can't be computed, the clip for this side is
                                // abandoned. The count check below then returns 0.
                                _resultCount = 0;
                                break;
                            }
                            AddPoint();
                        }
                    }
                    else
                    {
                        if (second)
                        {
                            if (!frustumSide.IntersectWithLine(_intersection[vertex], _intersection[adjacentVertex], out _intersectionPoint))
                            {
                                _resultCount = 0;
                                break;
                            }
                            AddPoint();
                        }
                    }
                }

                // Fewer than two vertices means nothing is left, and the whole result is empty. An
                // empty input also ends up here whenever there is at least one side.
                if (_resultCount < 2)
                {
                    return 0; // intersection is less than a line segment
                }

                // Swapping makes this pass's output the input for the next side, with no copying.
                var swap = _intersection;
                _intersection = _intersection2;
                _intersection2 = swap;
                vertexesNumber = _resultCount;
            }

            // With no sides at all, the input count comes back unchanged.
            return vertexesNumber;
        }

        #region Collision

        /// <summary>
        /// Determines whether a point is in the region that is enclosed by the frustum.
        /// </summary>
        /// <param name="point">The desired point.</param>
        /// <returns></returns>
        public bool ContainsPoint(Point point)
        {
            foreach (Plane2D plane in _frustumSides)
            {
                // A point exactly on a side counts as inside.
                if (plane.GetSignedDistanceFromPoint(point) < 0.0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether a circle is in the region that is enclosed by the frustum.
        /// </summary>
        /// <param name="origin">Circle's center.</param>
        /// <param name="radius">Circle's radius.</param>
        /// <returns></returns>
        public bool IsCircleContainedOrIntersecting(Point origin, double radius)
        {
            foreach (Plane2D plane in _frustumSides)
            {
                // The circle is rejected only when its centre lies more than radius outside some
                // side. This test is conservative: near a corner, a circle can pass every side and
                // still miss the region.
                if (plane.GetSignedDistanceFromPoint(origin) < -radius)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Gets the group of planes that form the frustum.
        /// </summary>
        public List<Plane2D> Planes => _frustumSides;

        #region Transformation

        /// <summary>
        /// Transforms the frustum using a matrix.
        /// </summary>
        /// <param name="matrix">The desired matrix.</param>
        public void Transform(Matrix matrix)
        {
            for (int i = 0; i < _frustumSides.Count; ++i)
            {
                _frustumSides[i] = Plane2D.Transform(_frustumSides[i], matrix);
            }
        }

        /// <summary>
        /// Offsets the frustum along the normal of its planes.
        /// </summary>
        /// <param name="offset"></param>
        public void Offset(double offset)
        {
            for (int i = 0; i < _frustumSides.Count; ++i)
            {
                _frustumSides[i] = Plane2D.Offset(_frustumSides[i], offset);
            }
        }

        #endregion

        #region Snap To

        /// <summary>
        /// Determines the nearest plane to a point.
        /// </summary>
        /// <param name="point">The desired point.</param>
        /// <param name="nearest">The nearest plane to <paramref name="point"/>.</param>
        /// <returns></returns>
        public bool GetNearestPlane(Point point, out Plane2D nearest)
        {
            nearest = default(Plane2D);
            double nearestDistance = Double.MaxValue;
            foreach (Plane2D plane in _frustumSides)
            {
                double distance = plane.GetSignedDistanceFromPoint(point);
                if (distance < 0 && distance < nearestDistance)
                {
                    nearest = plane;
                    nearestDistance = distance;
                }
            }

            return nearestDistance != Double.MaxValue;
        }

        #endregion

        /// <summary>
        /// Intersects with a ray.
        /// </summary>
        /// <param name="ray">The desired ray.</param>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool IntersectWithRay(Ray ray, out double t)
        {
            t = Double.NaN;
            foreach (Plane2D plane in _frustumSides)
            {
                // Takes the nearest hit strictly in front of the ray. The 1e-6 threshold skips a
                // hit at the ray's own origin, for example when the ray starts on a side.
                if (plane.IntersectWithRay(ray, out double test)
                    && test > 0.000001
                    && (Double.IsNaN(t) || test < t))
                {
                    t = test;
                }
            }

            return !Double.IsNaN(t);
        }

        #region Snap To

        /// <summary>
        /// Determines the nearest plane to a point in the frustum.
        /// </summary>
        /// <param name="point">The initial point.</param>
        /// <returns></returns>
        public Point GetNearestPointInsideFrustum(Point point)
        {
            // Projects onto the most-violated side, then checks again, because moving onto one
            // side can leave the point outside another. The loop is capped at one pass per side,
            // so for sharp corners the result may still lie slightly outside.
            for (int i = 0; i < Planes.Count && GetNearestPlane(point, out Plane2D frustumPlane); ++i)
            {
                double distance = frustumPlane.GetSignedDistanceFromPoint(point);
                // The distance is negative here, so this moves the point along the inward normal,
                // exactly onto the side.
                point += frustumPlane.Normal * -distance;
            }

            return point;
        }

        #endregion
    }
}

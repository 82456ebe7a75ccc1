using System;
using System.Windows;

using SolneVo.Mathematics.Collision;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  /// <summary>
  /// The Graduated Filter Model holds all information used to create a
  /// graduated filter adjustments layer.
  /// </summary>
  public class GraduatedFilterModel : AdjustmentsLayerModel
  {
    #region Members

    /// <summary>
    /// Start point for the graduated filter
    /// </summary>
    private Point _startPoint;
    /// <summary>
    /// End point for the graduated filter
    /// </summary>
    private Point _endPoint;
    /// <summary>
    /// Mid  point for the graduated filter (used for Normal and Reversed modes)
    /// </summary>
    private double _midPoint;

    /// <summary>
    /// Type for the graduated filter
    /// </summary>
    private GraduatedFilterType _filterType;

    /// <summary>
    /// Length of the vector between _startPoint and _endPoint (status for better performance)
    /// </summary>
    private float _lineLength;
    /// <summary>
    /// Corrected line lenght (status for better performance)
    /// </summary>
    private float _correctedLineLength;

    #endregion

    #region Construtors

    /// <summary>
    /// Create a new graduated model applying graduated filter from parameters.
    /// </summary>
    /// <param name="startPoint">The start point used by convolution to draw gradation.
    /// </param>
    /// <param name="endPoint">The end point used by convolution to draw gradation.
    /// </param>
    public GraduatedFilterModel( Point startPoint, Point endPoint )
    {
      // 0.5 places the transition half way along the line.
      _midPoint = 0.5;
      _startPoint = startPoint;
      _endPoint = endPoint;
      // Line lenght
      _lineLength = (float)_startPoint.Distance(_endPoint);
      // Cached at construction only; Evaluate recomputes both lengths from the current points and
      // MidPoint. With a 100 pixel line, this gives 50.
      _correctedLineLength = (float)(_lineLength * _midPoint);
    }

    #endregion

    #region StartPoint and EndPoint properties

    /// <summary>
    /// Gets or sets the start point.
    /// </summary>
    /// <value>The start point.</value>
    public Point StartPoint
    {
      get { return _startPoint; }
      set { _startPoint = value; }
    }

    /// <summary>
    /// Gets or sets the end point.
    /// </summary>
    /// <value>The end point.</value>
    public Point EndPoint
    {
      get { return _endPoint; }
      set { _endPoint = value; }
    }

    #endregion

    #region MidPoint property

    /// <summary>
    /// Gets or sets the mid point.
    /// </summary>
    /// <value>The mid point.</value>
    public double MidPoint
    {
      get { return _midPoint; }
      set { _midPoint = value; }
    }

    #endregion

    #region FilterType property

    /// <summary>
    /// Gets or sets the type of the filter.
    /// </summary>
    /// <value>The type of the filter.</value>
    public GraduatedFilterType FilterType
    {
      get { return _filterType; }
      set { _filterType = value; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Evaluates the weight of the model at the given point.
    /// </summary>
    /// <param name="point">The point where to evaluate.</param>
    /// <returns>The weight of the model at the given point.</returns>
    public double Evaluate( Point point )
    {
      double value;
      // With equal start and end points the normal has no direction and Normalize gives NaN
      // components.
      Vector normal = EndPoint - StartPoint;
      normal.Normalize();
      switch (this.FilterType)
      {
        case GraduatedFilterType.Classic:
          {
            float midDistance = (float)StartPoint.Distance(EndPoint);
            float femi = (float)(midDistance * MidPoint);

            Plane2D plane = new Plane2D(normal, StartPoint);
            double distance = plane.GetSignedDistanceFromPoint(point);
            // Classic ramps from 0 at the start line to 0.5 at the corrected length, then to 1 at
            // the full line length: with length 100 and corrected 50, distance 25 gives 0.25 and
            // 75 gives 0.75.
            if (distance <= 0)
              value = 0;
            else
              if (distance >= midDistance)
                value = 1;
              else
                if (distance >= femi)
                  value = ((distance - femi) / (midDistance - femi)) * 0.5 + 0.5;
                else
                  // Normal
                  value = distance / femi * 0.5;
            break;
          }
        case GraduatedFilterType.Reversed:
          {
            Point midPoint = StartPoint.Lerp(EndPoint, MidPoint);
            double midDistance = EndPoint.Distance(midPoint);
            double startDistance = StartPoint.Distance(midPoint);

            Plane2D plane = new Plane2D(normal, midPoint);
            double distance = plane.GetSignedDistanceFromPoint(point);
            // Reversed peaks at 1 on the line through the mid point and falls linearly to 0 at the
            // start and end distances on either side.
            if (distance < 0)
              value = distance < -startDistance ? 0 : 1 - (-distance / startDistance);
            else
              value = distance > midDistance ? 0 : (1 - distance / midDistance);

            break;
          }
        case GraduatedFilterType.Dual:
          {
            Point middlePoint = StartPoint.Midpoint(EndPoint);
            Point dualStartPoint = StartPoint.Lerp(middlePoint, (1 - MidPoint));

            double mipToEndPointLength = dualStartPoint.Distance(middlePoint);
            double startPointToMidLength = StartPoint.Distance(middlePoint);

            Plane2D plane = new Plane2D(normal, middlePoint);
            // Dual is symmetric around the middle: full weight near it, fading to 0 at half the
            // line length.
            double distance = Math.Abs(plane.GetSignedDistanceFromPoint(point));
            if (distance <= mipToEndPointLength)
              value = 1;
            else
              if (distance >= startPointToMidLength)
                value = 0;
              else
                value = 1 - (distance - mipToEndPointLength) / (startPointToMidLength - mipToEndPointLength);

            break;
          }
        default:
          value = 0;
          break;
      }

      // Inversion is applied after every branch, including the default 0, which then becomes 1.
      return _invertMask ? 1 - value : value;
    }

    /// <summary>
    /// Returns asertif the given rectangle (in document space) is completly inside,
    /// outside or intersect the gradation region defined by this instance of graduation 
    /// model.
    /// </summary>
    /// <param name="bounds2">The bounds.</param>
    /// <returns>The type containment (Inside, Outside or Intersects)</returns>
    public ContainmentType Contains( Int32Rect bounds2 )
    {
      var bounds = bounds2.AsRect();
      Point center = bounds.Center();
      Size extents = bounds.Extents();

      Vector normal = EndPoint - StartPoint;
      normal.Normalize();

      if (this.FilterType == GraduatedFilterType.Classic)
      {
        Plane2D plane = new Plane2D(normal, StartPoint);
        Plane2D endPlane;
        bool outside;
        bool inside;

        // The first out value is the box's outside flag and the second its inside flag, matching
        // the method signature.
        FastIntersectAxisAlignedBoxPlane(center, extents, plane, out outside, out inside);

        if (inside)
          return ContainmentType.Outside;

        endPlane = new Plane2D(normal, EndPoint);
        // Here the out arguments are passed swapped, so inside receives this call's outside
        // result.
        FastIntersectAxisAlignedBoxPlane(center, extents, endPlane, out inside, out outside);

        // Once you have this information, you can immediately return a result if you are 
        // checking a box against a volume Clearly, if all the points in the box are on 
        // the inside side of all six planes of your bounding volume frustum, 
        // the box is inside the volume Frustum. Otherwise, if all the points in the box 
        // are on the outside side of any plane, then the box is clearly not in the volume.
        if (inside)
          return ContainmentType.Inside;
      }
      else
        if (this.FilterType == GraduatedFilterType.Dual)
        {
          Point middlePoint = StartPoint.Midpoint(EndPoint);
          Point dualStartPoint = middlePoint.Lerp(StartPoint, MidPoint);
          Point dualEndPoint = middlePoint.Lerp(EndPoint, MidPoint);
          Plane2D startPlane = new Plane2D(-normal, StartPoint);
          Plane2D endPlane = new Plane2D(normal, EndPoint);
          Plane2D dualStartPlane = new Plane2D(-normal, dualStartPoint);
          Plane2D dualEndPlane = new Plane2D(normal, dualEndPoint);

          bool inverseOutside;
          bool outside;

          // Here too the first out receives the outside flag.
          FastIntersectAxisAlignedBoxPlane(center, extents, startPlane, out inverseOutside, out outside);
          if (inverseOutside)
            return ContainmentType.Outside;

          FastIntersectAxisAlignedBoxPlane(center, extents, endPlane, out inverseOutside, out outside);
          if (inverseOutside)
            return ContainmentType.Outside;

          FastIntersectAxisAlignedBoxPlane(center, extents, dualStartPlane, out inverseOutside, out outside);
          if (outside)
          {
            FastIntersectAxisAlignedBoxPlane(center, extents, dualEndPlane, out inverseOutside, out outside);
            if (outside)
              return ContainmentType.Inside;
          }
        }

      // Every case not settled above, and every other filter type, is reported as Intersects.
      return ContainmentType.Intersects;
    }

    /// <summary>
    /// For Classic, true when any corner lies on the positive side of the start line; other types
    /// always report true.
    /// </summary>
    public bool IntersectsWith( Rect bounds )
    {
      Vector normal = EndPoint - StartPoint;
      normal.Normalize();

      if (this.FilterType == GraduatedFilterType.Classic)
      {
        Plane2D plane = new Plane2D(normal, StartPoint);

        // True if any of the 4 corners of bounds are outised of the plane
        return plane.GetSignedDistanceFromPoint(bounds.TopLeft) > 0
            || plane.GetSignedDistanceFromPoint(bounds.TopRight) > 0
            || plane.GetSignedDistanceFromPoint(bounds.BottomLeft) > 0
            || plane.GetSignedDistanceFromPoint(bounds.BottomRight) > 0;
      }

      return true;
    }

    /// <summary>
    /// Sees whether the given AABox is totally enclosed, partially enclosed 
    /// or totally unenclosed in the list of planes. If any part of the box 
    /// is outside of the planes at all, it is considered outside Vector R5.
    /// 
    /// Notice how the box is a long line in 2D.
    /// 
    /// Points           Normal              Point             s
    /// 
    ///       *-----           (0,-1) - - - - *xyz
    ///       |                y
    ///       |                | 
    ///  center                |
    ///       |                |
    ///       |          x - - * - - - - -> (1,0)
    ///       *-----
    /// 
    /// The algorithm works like this. First, it determines the center position 
    /// of the box and the box’s extents. The x and y extents are six units and 
    /// the z is zero. It then calculates an ‘r’ value by transforming the x, y, 
    /// and z extents by the normal of the plane and returning the value.
    /// 
    /// What it is really doing is seeing if the x, y, z directions of the box 
    /// are pointing toward the normal direction of the plane or away from it. 
    /// If the absolute value is greater than zero, meaning it does indeed have 
    /// a direction, it then gets the distance of the center point of the box 
    /// from the plane and scales it by the direction of the x, y, or z axis. 
    /// If it lies outside the plane, it will return zero and if it is inside 
    /// the plane, it will return a value greater than zero.
    /// 
    /// The algorithm continues and uses the plane’s distance from world space 
    /// to find if the box is against the plane. If the box’s center in distance 
    /// from the plane minus the value of r is positive, it must be outside and 
    /// returns false. Likewise, if the distance from the plane plus the 
    /// r-value is negative, it must be inside. Last, if neither of these 
    /// conditions are met, it intersects directly with the box.
    /// </summary>
    /// <param name="center">The center.</param>
    /// <param name="extents">The extents.</param>
    /// <param name="plane">The plane.</param>
    /// <param name="inside">if set to <c>true</c> [inside].</param>
    /// <param name="outside">if set to <c>true</c> [outside].</param>
    public void FastIntersectAxisAlignedBoxPlane( Point center, Size extents, Plane2D plane, out bool outside, out bool inside )
    {
      double distance = Plane2D.DotCoordinate(plane, center);

      // e is the largest reach of the box along the normal, using half-size extents: a 4 by 2
      // extent against normal (1,0) gives 4.
      double e = extents.Width * Math.Abs(plane.Normal.X) + extents.Height * Math.Abs(plane.Normal.Y);

      // The box lies wholly on one side only when the centre distance exceeds that reach.
      outside = distance > e;
      inside = distance < -e;
    }

    #endregion
  }
}

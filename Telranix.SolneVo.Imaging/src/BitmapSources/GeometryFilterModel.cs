using System.Windows;
using SolneVo.Mathematics.Collision;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  /// <summary>
  /// The GEometry Filter Model holds all information used to create a
  /// Geometry filter adjustments layer.
  /// </summary>
  public class GeometryFilterModel : AdjustmentsLayerModel
  {
    #region Construtors

    /// <summary>
    /// Create a new Geometry model applying Geometry filter from parameters.
    /// </summary>
    public GeometryFilterModel(Point[] points, double radius, double feather)
    {
      Points = points;
      Radius = radius;
      Feather = feather;
    }

    #endregion

    public bool IntersectsWith(Rect bounds)
    {
      if (!InvertMask)
        return BoundingBox.IntersectsWith(bounds);

      return true;
    }

    public Rect BoundingBox
    {
      get
      {
        double xmin = Points[0].X;
        double xmax = Points[0].X;
        double ymin = Points[0].Y;
        double ymax = Points[0].Y;
        for (int i = 1; i < Points.Length; ++i)
        {
          // The else branch is only taken when the value is not a new minimum; the first point
          // seeds both ends.
          if (Points[i].X < xmin)
            xmin = Points[i].X;
          else if (Points[i].X > xmax)
            xmax = Points[i].X;

          if (Points[i].Y < ymin)
            ymin = Points[i].Y;
          else if (Points[i].Y > ymax)
            ymax = Points[i].Y;
        }

        Rect bbox = new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        // The polyline box is grown by the radius on every side, e.g. radius 5 adds 10 to width
        // and height.
        bbox.Inflate(Radius, Radius);
        return bbox;
      }
    }

    #region Points and Radius properties

    /// <summary>
    /// Gets or sets the points.
    /// </summary>
    /// <value>The points.</value>
    public Point[] Points { get; set; }
    /// <summary>
    /// Gets or sets the radius.
    /// </summary>
    /// <value>The radius.</value>
    public double Radius { get; set; }
    
    public double Feather { get; set; }
    
    /// <summary>
    /// Feather 0.25 gives hardness 0.75.
    /// </summary>
    public double Hardness { get { return 1.0 - Feather; } }

    #endregion 
    
    /// <summary>
    /// If set to true, the last defined point is linked to the first point.
    /// </summary>
    public bool IsClosed { get; set; }

    /// <summary>
    /// Tells if the shape need to be filled with the filter instead of tracing a line around.
    /// </summary>
    public bool IsFilled { get; set; }
  }
}

using System;
using System.Collections.Generic;
using System.Windows;
using SolneVo.Mathematics.Collision;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  public class PaintFilterModel : AdjustmentsLayerModel
  {
    /// <summary>
    /// Structure that holds all parameters used for paint stroke model
    /// </summary>
    public class StrokeModel
    {
      #region Members

      public List<Point> Points;
      
      public double Radius;
      public double Hardness;
      public double Opacity;
      public double Mask;
      public double Flow;
      public double Value;
      public float  g0;

      private Int32Rect _bounds = Int32Rect.Empty;

      #endregion

      public double ActualRadius
      {
        // Softer brushes reach further: hardness 0 gives 1.65 times the radius, hardness 1 the
        // radius itself.
        get { return Radius + Radius * 0.65 * (1 - Hardness); }
      }

      public double ActualBrushSize
      {
        get { return 2 * ActualRadius; }
      }


      /// <summary>
      /// Gets the bounding box of the stroke in document space.
      /// </summary>
      /// <value>Bounding box in document space.</value>
      public Int32Rect Bounds
      {
        get
        {
          // The bounds are computed once and cached; later changes to points or radius are not
          // seen. Points must hold at least one point.
          if (_bounds.Width == 0)
          {
            // Translate size and ceil to image array size
            int size = (int)Math.Ceiling(ActualBrushSize);
            // Half the rounded brush size, e.g. size 11 gives r 5.
            int r = size >> 1;
            double minx = Points[0].X;
            double miny = Points[0].Y;
            double maxx = minx;
            double maxy = miny;

            for (int i = 1; i < Points.Count; ++i)
            {
              minx = Math.Min(minx, Points[i].X);
              maxx = Math.Max(maxx, Points[i].X);
              miny = Math.Min(miny, Points[i].Y);
              maxy = Math.Max(maxy, Points[i].Y);
            }
            _bounds = new Rect(minx - r, miny - r, maxx - minx + size, maxy - miny + size).AsInt32RectRoundOut();
          }
          return _bounds;
        }
      }

      public Rect BoundingBox
      {
        get
        {
          double size = ActualRadius;
          double minx = Points[0].X;
          double miny = Points[0].Y;
          double maxx = minx;
          double maxy = miny;

          for (int i = 1; i < Points.Count; ++i)
          {
            minx = Math.Min(minx , Points[i].X);
            maxx = Math.Max(maxx, Points[i].X);
            miny = Math.Min(miny, Points[i].Y);
            maxy = Math.Max(maxy, Points[i].Y);
          }
          return new Rect(minx - size, miny - size, maxx - minx + 2 * size, maxy - miny + 2 * size);
        }
      }
    }
    
    #region Members

    /// <summary>
    /// Represents the list of all the points used to draw strokes 
    /// </summary>
    private List<StrokeModel> _strokes;
    #endregion

    #region Construtors

    /// <summary>
    /// Create a new paint model
    /// </summary>
    public PaintFilterModel()
    {
      _strokes = new List<StrokeModel>();
    }

    public PaintFilterModel(StrokeModel stroke)
    {
      _strokes = new List<StrokeModel>();
      _strokes.Add(stroke);
    }

    public PaintFilterModel(IEnumerable<StrokeModel> strokes)
    {
      _strokes = new List<StrokeModel>();
      _strokes.AddRange(strokes);
    }

    public List<StrokeModel> Strokes
    {
      get
      {
        return _strokes;
      }
      set
      {
        _strokes = value;
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns asertif the given rectangle (in document space) is completly inside,
    /// outside or intersect the gradation region defined by this instance of mask
    /// model.
    /// </summary>
    /// <param name="bounds">The bounds.</param>
    /// <param name="strokes">Returns the strokes contained into the bounds argument</param>
    /// <returns>The type containment (Inside, Outside or Intersects)</returns>
    public ContainmentType Contains( Int32Rect bounds, out List<StrokeModel> strokes )
    {
      // Find strokes contained in Bounds. Note that for each strokes, we use Bouding Box instead of Paint Bounds
      // to compute his intersection with Bounds. This produce false intersection but for big size brush, it is much
      // faster. It has no real visual impact (no visual lag).
      //
      // There is a little side effect: A small rect (smaller than the size of the biggest stroke, add to this rect,
      // all stroke around, and there is more data to compute that needed) will produce a texture coordinate (Cs out
      // of [-1;1] range. But we just skip them (not visual side effect).
      strokes = new List<StrokeModel>();

      for (int index = 0; index < Strokes.Count; index++)
      {
        StrokeModel s = Strokes[index];
        int size = (int)Math.Ceiling(s.ActualBrushSize);
        int r = size >> 1;

        // Compute sampling bounds (Bounds relative to the current stroke)
        Rect rectBounds = new Int32Rect(bounds.X - r, bounds.Y - r, bounds.Width + size, bounds.Height + size).AsRect();
        // Find all points that are inside
        List<Point> list = s.Points.FindAll(p => rectBounds.Contains(p));
        // Retain points into current stroke representation
        if (list.Count > 0)
          strokes.Add(new StrokeModel { Flow = s.Flow, Hardness = s.Hardness, Opacity = s.Opacity, Value = s.Value, Radius = s.Radius, Points = list });
      }
      // Test stroke intersections
      if (strokes.Count != 0)
        return ContainmentType.Intersects;

      // With no stroke reaching the tile the answer depends only on inversion.
      return InvertMask ? ContainmentType.Inside : ContainmentType.Outside;
    }

    public bool IntersectsWith( Rect bounds )
    {
      if (!InvertMask)
      {
        foreach (StrokeModel stroke in Strokes)
        {
          if (stroke.BoundingBox.IntersectsWith(bounds))
            return true;
        }

        return false;
      }
      // An inverted mask can touch any area, so it is always treated as intersecting.
      return true;
    }

    #endregion
  }
}

using System.Collections.Generic;
using System.Windows;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Defines and manipulates the DNG tone curves.
/// </summary>
public class dng_tone_curve : System.IEquatable<dng_tone_curve>
{
    /// <summary>
    /// Internal tone curve points.
    /// </summary>
    public List<Point> fCoord;

    /// <summary>
    /// Initializes a new instance of the <see cref="dng_tone_curve"/> class.
    /// </summary>
    public dng_tone_curve()
    {
        // The list must exist before SetNull runs, and SetNull then replaces it with a fresh
        // two-point identity curve.
        fCoord = new List<Point>();

        SetNull();
    }

    /// <summary>
    /// Determines whether two instances of <see cref="dng_tone_curve"/> are equals.
    /// </summary>
    /// <param name="other">Instance to compare to the <see cref="dng_tone_curve"/> instance.</param>
    public bool Equals(dng_tone_curve? other)
    {
        // Equality is point by point in order, so the same points in another order compare
        // unequal.
        if (fCoord.Count != other!.fCoord.Count)
            return false;

        for (int i = 0; i < fCoord.Count; i++)
        {
            if (fCoord[i] != other.fCoord[i])
                return false;
        }

        return true;
    }

    /// <summary>
    /// Sets the tone curve to linear.
    /// </summary>
    public void SetNull()
    {
        // A new list is assigned rather than clearing, so any list handed out earlier through
        // fCoord keeps its old points.
        fCoord = new List<Point>();

        fCoord.Add(new Point(0.0, 0.0));
        fCoord.Add(new Point(1.0, 1.0));
    }

    /// <summary>
    /// Tests if the tone curve is linear.
    /// </summary>
    public bool IsNull()
    {
        return fCoord.Count == 2 &&
               fCoord[0] == new Point(0.0, 0.0) &&
               fCoord[1] == new Point(1.0, 1.0);
    }

    /// <summary>
    /// Invalidates the tone curve.
    /// </summary>
    public void SetInvalid()
    {
        // Clearing leaves zero points, which IsValid reports as invalid.
        fCoord.Clear();
    }

    /// <summary>
    /// Tests if the tone curve is valid.
    /// </summary>
    public bool IsValid
    {
        get
        {
            // At least two points are needed: a single point or an empty curve cannot define a
            // curve.
            if (fCoord.Count < 2)
                return false;

            for (int i = 0; i < fCoord.Count; i++)
            {
                if (fCoord[i].X < 0.0 || fCoord[i].X > 1.0 || fCoord[i].Y < 0.0 || fCoord[i].Y > 1.0)
                    return false;

                if (i > 0)
                {
                    // X must strictly increase; a repeated X fails, so points must be kept sorted
                    // with no duplicates.
                    if (fCoord[i].X <= fCoord[i - 1].X)
                        return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Solves the tone curve.
    /// </summary>
    public void Solve(dng_spline_solver solver)
    {
        // Reset first so points from an earlier curve do not mix with these; points are added in
        // list order.
        solver.Reset();
        for (int i = 0; i < fCoord.Count; i++)
            solver.Add(fCoord[i].X, fCoord[i].Y);
        solver.Solve();
    }
}

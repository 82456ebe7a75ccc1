/*
 * Describes one brush stroke: its points, optional per-point radii and its brush parameters.
 */
using Telranix.SolneVo.Core.Mvvm;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;

public class StrokeInfo : NotificationObject
{
    #region Values

    /// <summary>
    /// These are plain public fields, so unlike Points and PointRadius they raise no change
    /// notification when assigned.
    /// </summary>
    public double Radius = 0.15;
    public double Hardness;
    public double Opacity = 1;
    public double Value = 1;
    public double Flow = 0.5;

    #endregion

    #region Properties

    public Point[] Points
    {
        get => m_points;
        set => SetAndRaisePropertyChanged(ref m_points, value);
    }

    public double[] PointRadius
    {
        get => m_pointsRadius;
        set => SetAndRaisePropertyChanged(ref m_pointsRadius, value);
    }

    public double Mask { get; set; }

    #endregion

    #region Ctor

    /// <summary>
    /// Keeps the field defaults: radius 0.15, opacity and value 1, flow 0.5, hardness 0, and no
    /// points.
    /// </summary>
    public StrokeInfo()
    {
    }

    public StrokeInfo(Point startPoint, double radius, double hardness, double opacity, double flow, double value, double mask)
    {
        // Wraps the start point in a one-element array, and PointRadius stays null.
        Points = new[] { startPoint };
        Radius = radius;
        Hardness = hardness;
        Flow = flow;
        Opacity = opacity;
        Mask = mask;
        Value = value;
    }

    public StrokeInfo(Point[] points, double radius, double hardness, double opacity, double flow, double value, double mask)
    {
        // Stores the caller's array reference, so later edits to that array show through here.
        Points = points;
        Radius = radius;
        Hardness = hardness;
        Opacity = opacity;
        Flow = flow;
        Mask = mask;
        Value = value;
    }

    #endregion

    #region Private fields

    private Point[] m_points;
    private double[] m_pointsRadius;

    #endregion
}

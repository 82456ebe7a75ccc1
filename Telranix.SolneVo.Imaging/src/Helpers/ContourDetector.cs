/*
 * Finds the outlines of foreground regions in a raw image buffer and turns them into a WPF
 * geometry. GetGeometry gets outer and inner contours from GetAllContours and adds each one as a
 * closed polyline figure. Each contour comes from TraceContour, which calls FindNextBoundaryPoint
 * over and over to walk clockwise around a region using the eight neighbour offsets. A 16-bit
 * label image passed through these calls records the region label of traced boundary pixels and
 * ushort.MaxValue for background neighbours that were checked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using static Telranix.SolneVo.Imaging.IPP;

namespace Telranix.SolneVo.Imaging.Helpers;

public partial class ContourDetector
{
    private Int32Size _size;

    private IntPtr _buffer;

    private int _stride;

    /// <summary>
    /// Direction i steps by entry i: right, down-right, down, down-left, left, up-left, up,
    /// up-right. Because y grows downward, adding 1 to a direction turns it clockwise on screen.
    /// </summary>
    private Int32Point[] _neighbourOffsets;

    /// <summary>
    /// Only the pointer is stored, not the pixels, so the caller's memory must stay valid while the
    /// detector is in use.
    /// </summary>
    public ContourDetector(Int32Size size, IntPtr buffer, int stride)
    {
        _neighbourOffsets = new Int32Point[8]
        {
            new Int32Point(1, 0),
            new Int32Point(1, 1),
            new Int32Point(0, 1),
            new Int32Point(-1, 1),
            new Int32Point(-1, 0),
            new Int32Point(-1, -1),
            new Int32Point(0, -1),
            new Int32Point(1, -1)
        };
        _size = size;
        _buffer = buffer;
        _stride = stride;
    }

    private unsafe void SetLabel(IppImage labels, int x, int y, ushort value)
    {
        *(ushort*)labels.GetBuffer(x, y).ToPointer() = value;
    }

    private unsafe ushort GetLabel(IppImage labels, int x, int y)
    {
        return *(ushort*)labels.GetBuffer(x, y).ToPointer();
    }

    /// <summary>
    /// Tries at most seven neighbours, starting at direction and turning clockwise. Steps that
    /// leave the image are skipped, and background neighbours (mask value 128 or less) are marked
    /// ushort.MaxValue. At the first neighbour above 128 it moves point there and returns that
    /// direction. If no neighbour qualifies, point is unchanged and the return value is (direction
    /// + 7) % 8.
    /// </summary>
    private int FindNextBoundaryPoint(ref Int32Point point, int direction, IppImage labels)
    {
        for (int i = 0; i < 7; i++)
        {
            Int32Point candidate = point + _neighbourOffsets[direction];
            if (candidate.X < 0 || candidate.Y < 0 || candidate.X >= _size.Width || candidate.Y >= _size.Height)
            {
                direction = (direction + 1) % 8;
                continue;
            }
            var maskValue = GetMaskValue(candidate.X, candidate.Y);
            if (maskValue <= 128)
            {
                SetLabel(labels, candidate.X, candidate.Y, ushort.MaxValue);
                direction = (direction + 1) % 8;
            }
            else
            {
                point = candidate;
                break;
            }
        }
        return direction;
    }

    private Contour TraceContour(Int32Point start, int direction, ushort label, IppImage labels)
    {
        Int32Point point = start;
        int nextDirection = FindNextBoundaryPoint(ref point, direction, labels);
        Contour contour = new Contour(point, nextDirection);
        Int32Point current = point;
        Int32Point second = point;
        bool closed = start == second;
        while (!closed)
        {
            SetLabel(labels, current.X, current.Y, label);
            point = current;
            // The search restarts two steps counter-clockwise from the last move. For example,
            // after a step right (0), it starts looking up (6).
            int searchDirection = (nextDirection + 6) % 8;
            nextDirection = FindNextBoundaryPoint(ref point, searchDirection, labels);
            Int32Point previous = current;
            current = point;
            closed = previous == start && current == second;
            if (!closed)
            {
                contour.Add(point, nextDirection);
            }
        }
        return contour;
    }

    public Geometry GetGeometry(bool normalize = false)
    {
        List<Contour> outerContours = new List<Contour>();
        List<Contour> innerContours = new List<Contour>();
        GetAllContours(out innerContours, out outerContours);
        PathGeometry pathGeometry = new PathGeometry();
        foreach (Contour contour in outerContours)
        {
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = contour.StartPoint;
            pathFigure.Segments.Add(new PolyLineSegment(contour.Points, isStroked: true));
            pathFigure.IsClosed = true;
            pathGeometry.Figures.Add(pathFigure);
        }
        foreach (Contour contour in innerContours)
        {
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = contour.StartPoint;
            pathFigure.Segments.Add(new PolyLineSegment(contour.Points, isStroked: true));
            pathFigure.IsClosed = true;
            pathGeometry.Figures.Add(pathFigure);
        }
        TransformGroup transformGroup = new TransformGroup();
        if (normalize)
        {
            // Maps pixel coordinates 0..Width-1 onto 0..1. For a width of 101, x = 100 becomes
            // 1.0.
            transformGroup.Children.Add(new ScaleTransform(1.0 / (double)(_size.Width - 1), 1.0 / (double)(_size.Height - 1)));
        }
        pathGeometry = pathGeometry.TransformGeometry(transformGroup);
        return pathGeometry;
    }
}

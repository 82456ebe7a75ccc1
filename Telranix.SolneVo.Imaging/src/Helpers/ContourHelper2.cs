/*
 * Extracts the outer boundaries and hole boundaries of the foreground in an 8-bit or 16-bit
 * WriteableBitmap mask and can return them as one WPF geometry. GetAllContours scans the mask row
 * by row against a 16-bit label image. When it meets an unlabelled boundary, it calls
 * TraceContour, which walks around that boundary with FindNextBoundaryPoint and writes the region
 * label into every pixel it passes. FindNextBoundaryPoint also marks the background neighbours it
 * checks, and the scan later reads those marks so that it does not trace the same hole twice.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static Telranix.SolneVo.Imaging.IPP;

namespace Telranix.SolneVo.Imaging.Helpers;

public class ContourHelper2
{
    private WriteableBitmap _mask;

    private Int32Point[] _neighbourOffsets;

    public ContourHelper2(WriteableBitmap mask)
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
        _mask = mask;
    }

    /// <summary>
    /// Tries at most seven neighbours clockwise from direction, skipping positions outside the
    /// bitmap. At the first set pixel it moves point there and returns the direction used. If none
    /// is found, point stays where it is, which is how an isolated pixel is handled.
    /// </summary>
    private unsafe int FindNextBoundaryPoint(ref Int32Point point, int direction, IppImage labels)
    {
        for (int i = 0; i < 7; i++)
        {
            Int32Point candidate = point + _neighbourOffsets[direction];
            if (candidate.X < 0 || candidate.Y < 0 || candidate.X >= _mask.PixelWidth || candidate.Y >= _mask.PixelHeight)
            {
                direction = (direction + 1) % 8;
                continue;
            }
            // This test reads 8-bit or 16-bit samples to match the path GetAllContours took.
            byte* row = (byte*)IntPtr.Add(_mask.BackBuffer, candidate.Y * _mask.BackBufferStride).ToPointer();
            bool isSet = _mask.Format.Is16Bit() ? ((ushort*)row)[candidate.X] > 32767 : row[candidate.X] > 127;
            if (!isSet)
            {
                *(short*)labels.GetBuffer(candidate.X, candidate.Y).ToPointer() = 32767;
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

    /// <summary>
    /// The contour's first entry is the pixel after start, so start itself is added last, when the
    /// walk returns to it. Each pixel is labelled as the walk leaves it.
    /// </summary>
    private unsafe Contour TraceContour(Int32Point start, int direction, ushort label, IppImage labels)
    {
        Int32Point point = start;
        int nextDirection = FindNextBoundaryPoint(ref point, direction, labels);
        Contour contour = new Contour(point, nextDirection);
        Int32Point current = point;
        Int32Point second = point;
        bool closed = start == second;
        while (!closed)
        {
            *(ushort*)labels.GetBuffer(current.X, current.Y).ToPointer() = label;
            point = current;
            int searchDirection = (nextDirection + 6) % 8;
            nextDirection = FindNextBoundaryPoint(ref point, searchDirection, labels);
            Int32Point previous = current;
            current = point;
            // The loop ends only when start is left again towards the same second pixel. On a
            // one-pixel-wide line the walk passes start more than once, and stopping on the first
            // return to start would cut the contour short.
            closed = previous == start && current == second;
            if (!closed)
            {
                contour.Add(point, nextDirection);
            }
        }
        return contour;
    }

    /// <summary>
    /// currentLabel holds the label of the foreground run being scanned and resets to 0 at each row
    /// start. A contour is kept when Count &gt;= minPoints; for example, minPoints 3 keeps contours
    /// of three or more points.
    /// </summary>
    public unsafe void GetAllContours(out List<Contour> innerContours, out List<Contour> outerContours, int minPoints = 1)
    {
        int pixelHeight = _mask.PixelHeight;
        byte* maskBuffer = (byte*)_mask.BackBuffer.ToPointer();
        int maskStride = _mask.BackBufferStride;
        innerContours = new List<Contour>();
        outerContours = new List<Contour>();
        IppImage labels = new IppImage(_mask.PixelWidth, _mask.PixelHeight, IppFormat.C16U1, default(Int32Thickness), true, "1");
        ushort lastLabel = 0;
        // The two scan loops are identical except for sample size and threshold: 16-bit samples
        // count above 32767, 8-bit samples above 127.
        if (_mask.Format.Is16Bit())
        {
            for (int y = 0; y < pixelHeight; y++)
            {
                ushort* maskPixel = (ushort*)(maskBuffer + y * maskStride);
                ushort* labelPixel = (ushort*)IntPtr.Add(labels.Buffer, y * labels.Stride).ToPointer();
                ushort currentLabel = 0;
                for (int x = 0; x < _mask.PixelWidth; x++)
                {
                    if (*maskPixel > 32767)
                    {
                        if (currentLabel != 0)
                        {
                            *labelPixel = currentLabel;
                        }
                        else
                        {
                            // The first pixel of a run may already lie on a traced contour. A
                            // label of 0 means it starts a new outer boundary.
                            currentLabel = *labelPixel;
                            if (currentLabel == 0)
                            {
                                // With unchecked, the counter wraps to 0 after 65535 instead of
                                // throwing.
                                lastLabel = unchecked((ushort)(lastLabel + 1));
                                currentLabel = lastLabel;
                                Int32Point outerStart = new Int32Point(x, y);
                                Contour outerContour = TraceContour(outerStart, 0, currentLabel, labels);
                                if (outerContour.Points.Count > minPoints - 1)
                                {
                                    outerContours.Add(outerContour);
                                }
                                *labelPixel = currentLabel;
                            }
                        }
                    }
                    else if (currentLabel != 0)
                    {
                        // An unmarked background pixel right after a run lies in a hole that has
                        // not been traced. The inner trace starts at the last foreground pixel (x
                        // - 1), keeps the run's label, and searches down-right first.
                        if (*labelPixel == 0)
                        {
                            Int32Point innerStart = new Int32Point(x - 1, y);
                            Contour innerContour = TraceContour(innerStart, 1, currentLabel, labels);
                            if (innerContour.Points.Count > minPoints - 1)
                            {
                                innerContours.Add(innerContour);
                            }
                        }
                        currentLabel = 0;
                    }
                    maskPixel++;
                    labelPixel++;
                }
            }
            return;
        }
        for (int y = 0; y < pixelHeight; y++)
        {
            byte* maskPixel = maskBuffer + y * maskStride;
            ushort* labelPixel = (ushort*)IntPtr.Add(labels.Buffer, y * labels.Stride).ToPointer();
            ushort currentLabel = 0;
            for (int x = 0; x < _mask.PixelWidth; x++)
            {
                if (*maskPixel > 127)
                {
                    if (currentLabel != 0)
                    {
                        *labelPixel = currentLabel;
                    }
                    else
                    {
                        currentLabel = *labelPixel;
                        if (currentLabel == 0)
                        {
                            lastLabel = unchecked((ushort)(lastLabel + 1));
                            currentLabel = lastLabel;
                            Int32Point outerStart = new Int32Point(x, y);
                            Contour outerContour = TraceContour(outerStart, 0, currentLabel, labels);
                            if (outerContour.Points.Count > minPoints - 1)
                            {
                                outerContours.Add(outerContour);
                            }
                            *labelPixel = currentLabel;
                        }
                    }
                }
                else if (currentLabel != 0)
                {
                    if (*labelPixel == 0)
                    {
                        Int32Point innerStart = new Int32Point(x - 1, y);
                        Contour innerContour = TraceContour(innerStart, 1, currentLabel, labels);
                        if (innerContour.Points.Count > minPoints - 1)
                        {
                            innerContours.Add(innerContour);
                        }
                    }
                    currentLabel = 0;
                }
                maskPixel++;
                labelPixel++;
            }
        }
    }

    public Geometry GetGeometry(bool normalize = false)
    {
        List<Contour> outerContours = new List<Contour>();
        List<Contour> innerContours = new List<Contour>();
        // The contours are taken with the default minPoints of 1, which keeps every contour.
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
        // Inner figures go into the same geometry as outer ones. PathGeometry's default EvenOdd
        // fill rule leaves the holes unfilled.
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
            // Normalizing scales coordinates 0..PixelWidth-1 to 0..1. For example, with a width of
            // 201, x = 100 becomes 0.5.
            transformGroup.Children.Add(new ScaleTransform(1.0 / (double)(_mask.PixelWidth - 1), 1.0 / (double)(_mask.PixelHeight - 1)));
        }
        pathGeometry = pathGeometry.TransformGeometry(transformGroup);
        return pathGeometry;
    }
}

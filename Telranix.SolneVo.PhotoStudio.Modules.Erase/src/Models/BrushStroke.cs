/*
 * Turns a pointer path into evenly spaced brush stamp positions. Each recorded point has a
 * matching cumulative path length. Append returns one position for every new multiple of the
 * spacing the path reaches, and GetDrawingPoint finds each one between the two recorded points
 * around that length. The step counter carries stamps not yet reached over to later calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;


namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public class BrushStroke
    {
        /// <summary>
        /// m_points and m_progress grow together; m_progress[i] is the path length up to
        /// m_points[i], starting at 0.
        /// </summary>
        private List<Point> m_points;
        private List<double> m_progress;
        private double m_spacing;
        /// <summary>
        /// Number of stamps already returned; stamp n lies at length n × m_spacing.
        /// </summary>
        private int m_step;

        private KeySpline m_spline;

        public BrushStroke(Point startPoint, double spacing)
        {
            this.m_points = new List<Point>();
            this.m_progress = new List<double>();
            // Kept at 0.5 or more, so the division in Append never divides by zero.
            m_spacing = Math.Max(0.5, spacing);
            m_points.Add(startPoint);
            m_progress.Add(0);
            m_spline = new KeySpline();
        }

        public Point[] Append(Point point)
        {
            var length = this.LastPoint.Distance(point);
            var progress = this.LastProgress + length;
            m_points.Add(point);
            m_progress.Add(progress);

            // Example: spacing 2, start (0,0), then Append((5,0)) with a distance of 5 gives 5/2 →
            // 2 new steps. The stamps land at lengths 2 and 4, the first blended 2/5 = 0.4 along
            // the segment, and the leftover 1 waits for a later call. A zero-length move returns
            // an empty array.
            var newProgressSteps = (int)(progress / m_spacing) - m_step;
            var arrayOfdrawingPoints = new Point[newProgressSteps];
            for (var i = 0; i < newProgressSteps; i++)
            {
                m_step++;
                arrayOfdrawingPoints[i] = GetDrawingPoint(m_step * m_spacing);
            }
            return arrayOfdrawingPoints;
        }

        private Point LastPoint => m_points[this.m_points.Count - 1];
        private double LastProgress => m_progress[this.m_progress.Count - 1];

        private Point MixPoint(Point p1, Point p2, double progressValue)
        {
            double splineProgress = m_spline.GetSplineProgress(progressValue);
            return p1.Lerp(p2, splineProgress);
        }

        /// <summary>
        /// Returns the point exactly at a recorded length, the last point when the request lies
        /// past the end of the path, or otherwise a blend of the enclosing segment's end points.
        /// </summary>
        private Point GetDrawingPoint(double progress, int startIndex = 0)
        {
            var count = this.m_points.Count;
            var countLast = count - 1;

            // find two closest progress values
            var index = startIndex;
            for (; index < count; index++)
            {
                if (progress <= m_progress[index])
                    break;
            }
            // skip progress values are equal
            while (index < countLast && progress == this.m_progress[index + 1])
            {
                index++;
            }

            Point result;

            // input progress is beyond the last progress value
            if (index == count)
            {
                result = this.m_points[countLast];
            }
            // input progress is equals to previous point
            else if (progress == m_progress[index])
            {
                result = this.m_points[index];
            }
            else
            {
                Point p1;
                double scale;

                if (index == 0)
                {
                    p1 = this.m_points[0];
                    scale = progress / this.m_progress[0];
                }
                else
                {
                    // index > 0

                    var i = index - 1;

                    double pd = this.m_progress[i];
                    p1 = this.m_points[i];
                    double offset = progress - pd;
                    double range = this.m_progress[index] - pd;
                    scale = offset / range;
                }

                result = MixPoint(p1, this.m_points[index], scale);
            }

            return result;
        }
    }
}

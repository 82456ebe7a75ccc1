using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.AI
{
    /// <summary>
    /// Outlines of masks as geometry.
    /// </summary>
    public class StructuredEdgeDetector
    {
        /// <summary>
        /// The outline of the non-zero pixels of an 8-bit mask, in pixel coordinates: one closed
        /// figure per outer boundary and per hole, running along pixel edges, filled even-odd so
        /// holes stay empty.
        /// </summary>
        public unsafe PathGeometry MaskToGeometry(IntPtr buffer, int stride, int width, int height)
        {
            // Boundary edges between an inside pixel and an outside one (or the image border), each
            // directed so the inside lies on its right; vertices are pixel corners, keyed
            // y * (width + 1) + x. Every vertex has as many edges in as out, so following them
            // always closes.
            var edges = new Dictionary<int, List<int>>();
            int Key(int x, int y) => y * (width + 1) + x;
            bool Inside(int x, int y) => x >= 0 && y >= 0 && x < width && y < height && ((byte*)buffer)[(long)y * stride + x] != 0;
            void AddEdge(int from, int to)
            {
                if (!edges.TryGetValue(from, out var list))
                {
                    edges[from] = list = new List<int>(1);
                }
                list.Add(to);
            }

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (!Inside(x, y))
                    {
                        continue;
                    }
                    if (!Inside(x, y - 1))
                    {
                        AddEdge(Key(x, y), Key(x + 1, y));
                    }
                    if (!Inside(x + 1, y))
                    {
                        AddEdge(Key(x + 1, y), Key(x + 1, y + 1));
                    }
                    if (!Inside(x, y + 1))
                    {
                        AddEdge(Key(x + 1, y + 1), Key(x, y + 1));
                    }
                    if (!Inside(x - 1, y))
                    {
                        AddEdge(Key(x, y + 1), Key(x, y));
                    }
                }
            }

            var geometry = new PathGeometry { FillRule = FillRule.EvenOdd };
            foreach (int start in new List<int>(edges.Keys))
            {
                while (edges.TryGetValue(start, out var outgoing) && outgoing.Count > 0)
                {
                    var points = new List<Point>();
                    int current = start;
                    do
                    {
                        var next = edges[current];
                        int to = next[next.Count - 1];
                        next.RemoveAt(next.Count - 1);
                        points.Add(new Point(current % (width + 1), current / (width + 1)));
                        current = to;
                    }
                    while (current != start);

                    // Points in the middle of a straight run are dropped.
                    var corners = new List<Point>();
                    for (int i = 0; i < points.Count; i++)
                    {
                        Point previous = points[(i + points.Count - 1) % points.Count];
                        Point following = points[(i + 1) % points.Count];
                        Point point = points[i];
                        if ((point.X - previous.X) * (following.Y - point.Y) != (point.Y - previous.Y) * (following.X - point.X))
                        {
                            corners.Add(point);
                        }
                    }
                    if (corners.Count < 3)
                    {
                        continue;
                    }
                    var figure = new PathFigure { StartPoint = corners[0], IsClosed = true, IsFilled = true };
                    figure.Segments.Add(new PolyLineSegment(corners.GetRange(1, corners.Count - 1), true));
                    geometry.Figures.Add(figure);
                }
            }
            return geometry;
        }
    }
}

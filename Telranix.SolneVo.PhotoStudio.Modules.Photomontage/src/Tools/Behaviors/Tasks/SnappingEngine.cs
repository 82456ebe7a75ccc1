using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors.Tasks
{
    /// <summary>
    /// One guide drawn by the selection tracker while a snap holds.
    /// </summary>
    public class SnapLine
    {
        public SnapLine(Point lineStart, Point lineEnd, Orientation orientation, double offsetRelativeToTarget)
        {
            LineStart = lineStart;
            LineEnd = lineEnd;
            Orientation = orientation;
            OffsetRelativeToTarget = offsetRelativeToTarget;
        }

        public Point LineStart { get; }

        public Point LineEnd { get; }

        public Orientation Orientation { get; }

        /// <summary>
        /// Gap kept from the target; zero when the edges meet.
        /// </summary>
        public double OffsetRelativeToTarget { get; }
    }

    /// <summary>
    /// Snaps a moved rectangle to the edges and centres of the other elements of the same
    /// container and of the container itself, in the container's coordinates.
    /// </summary>
    public class SnappingEngine : ISnappingEngine
    {
        /// <summary>
        /// Snap distance in screen pixels.
        /// </summary>
        private const double SnapDistance = 6.0;

        private readonly List<Rect> _targets = new List<Rect>();
        private ToolBehaviorContext _context;
        private double _snapDistance = SnapDistance;

        public bool IsStarted { get; private set; }

        public void Start()
        {
            _targets.Clear();
            IsStarted = true;
        }

        /// <summary>
        /// Collects the targets: the siblings of element that are not in removedElements, and the
        /// container.
        /// </summary>
        public void Start(ToolBehaviorContext context, Base2DElement element, List<Base2DElement> removedElements)
        {
            Start();
            _context = context;
            double zoom = context?.View?.Artboard?.DpiAwareZoomFactor ?? 1.0;
            _snapDistance = SnapDistance / (zoom > 0.0 ? zoom : 1.0);
            if (element?.ParentNode is Base2DElement container)
            {
                _targets.Add(container.GetBounds());
                foreach (var child in container.GetChildren())
                {
                    if (child is Base2DElement sibling && sibling.IsVisible && !removedElements.Contains(sibling))
                        _targets.Add(sibling.GetBoundsInParent());
                }
            }
        }

        public void Stop()
        {
            _targets.Clear();
            _context = null;
            IsStarted = false;
        }

        /// <summary>
        /// Returns the correction to add to offset so that an edge (or the centre) of rect moved by
        /// offset meets the nearest target edge or centre within the snap distance. The guides are
        /// handed to the selection tracker.
        /// </summary>
        public Vector SnapRect(Rect rect, Vector offset, EdgeFlags edgeFlags)
        {
            Rect moved = rect;
            moved.Offset(offset);
            var correction = new Vector();
            var lines = new List<SnapLine>();
            if (!IsStarted || moved.IsEmpty)
                return correction;

            var xs = new List<double>();
            if ((edgeFlags & EdgeFlags.Left) != 0) xs.Add(moved.Left);
            if ((edgeFlags & EdgeFlags.LeftOrRight) == EdgeFlags.LeftOrRight) xs.Add(moved.Left + moved.Width / 2);
            if ((edgeFlags & EdgeFlags.Right) != 0) xs.Add(moved.Right);
            var ys = new List<double>();
            if ((edgeFlags & EdgeFlags.Top) != 0) ys.Add(moved.Top);
            if ((edgeFlags & EdgeFlags.TopOrBottom) == EdgeFlags.TopOrBottom) ys.Add(moved.Top + moved.Height / 2);
            if ((edgeFlags & EdgeFlags.Bottom) != 0) ys.Add(moved.Bottom);

            Rect? targetX = FindSnap(xs, t => new[] { t.Left, t.Left + t.Width / 2, t.Right }, out double dx, out double lineX);
            Rect? targetY = FindSnap(ys, t => new[] { t.Top, t.Top + t.Height / 2, t.Bottom }, out double dy, out double lineY);
            if (targetX.HasValue)
            {
                correction.X = dx;
                moved.Offset(dx, 0.0);
            }
            if (targetY.HasValue)
            {
                correction.Y = dy;
                moved.Offset(0.0, dy);
            }
            if (targetX.HasValue)
            {
                Rect t = targetX.Value;
                lines.Add(new SnapLine(new Point(lineX, Math.Min(t.Top, moved.Top)), new Point(lineX, Math.Max(t.Bottom, moved.Bottom)), Orientation.Vertical, 0.0));
            }
            if (targetY.HasValue)
            {
                Rect t = targetY.Value;
                lines.Add(new SnapLine(new Point(Math.Min(t.Left, moved.Left), lineY), new Point(Math.Max(t.Right, moved.Right), lineY), Orientation.Horizontal, 0.0));
            }

            (_context?.View as PhotomontageView)?.SelectionTrackerAdorner?.UpdateSnapLines(moved, lines.Count > 0 ? lines : null);
            return correction;
        }

        private Rect? FindSnap(List<double> values, Func<Rect, double[]> targetValues, out double delta, out double line)
        {
            Rect? found = null;
            delta = 0.0;
            line = 0.0;
            double best = _snapDistance;
            foreach (Rect target in _targets)
            {
                foreach (double targetValue in targetValues(target))
                {
                    foreach (double value in values)
                    {
                        double distance = Math.Abs(targetValue - value);
                        if (distance <= best)
                        {
                            best = distance;
                            delta = targetValue - value;
                            line = targetValue;
                            found = target;
                        }
                    }
                }
            }
            return found;
        }
    }
}

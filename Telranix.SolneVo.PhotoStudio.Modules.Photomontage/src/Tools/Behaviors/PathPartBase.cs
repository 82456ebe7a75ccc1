using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
    /// <summary>
    /// A point or a segment of a figure in an element's outline, named by figure index and part
    /// index. Parts sort by element, then figure, then part index, then kind.
    /// </summary>
    public abstract class PathPart : ISceneElementSubpart
    {
        protected PathPart(SceneElement sceneElement, PathEditMode pathEditMode, int figureIndex, int partIndex, PartType partType)
        {
            SceneElement = sceneElement;
            PathEditMode = pathEditMode;
            FigureIndex = figureIndex;
            PartIndex = partIndex;
            PartType = partType;
        }

        public SceneElement SceneElement { get; }

        public PathEditMode PathEditMode { get; }

        public int FigureIndex { get; }

        public int PartIndex { get; }

        public PartType PartType { get; }

        public abstract PathPart Clone();

        public int CompareTo(object obj)
        {
            if (!(obj is PathPart other))
                return 1;
            int result = SceneElement == other.SceneElement ? 0 : (SceneElement?.CompareTo(other.SceneElement) ?? -1);
            if (result == 0)
                result = FigureIndex.CompareTo(other.FigureIndex);
            if (result == 0)
                result = PartIndex.CompareTo(other.PartIndex);
            if (result == 0)
                result = PartType.CompareTo(other.PartType);
            return result;
        }

        public override bool Equals(object obj)
        {
            return obj is PathPart other && other.GetType() == GetType() && other.SceneElement == SceneElement
                && other.PathEditMode == PathEditMode && other.FigureIndex == FigureIndex && other.PartIndex == PartIndex;
        }

        public override int GetHashCode()
        {
            return (SceneElement?.GetHashCode() ?? 0) ^ (FigureIndex << 16) ^ PartIndex ^ ((int)PartType << 30);
        }
    }

    /// <summary>
    /// The selected points and segments of the outline being edited, in part order.
    /// </summary>
    public class PathPartSelectionSet : SelectionSet<PathPart, OrderedList<PathPart>>
    {
        public PathPartSelectionSet()
            : base(new StorageProvider())
        {
        }

        private sealed class StorageProvider : SelectionSet<PathPart, OrderedList<PathPart>>.IStorageProvider
        {
            public OrderedList<PathPart> NewList() => new OrderedList<PathPart>(Comparer<PathPart>.Default, new List<PathPart>());

            public OrderedList<PathPart> CopyList(ICollection<PathPart> set) => new OrderedList<PathPart>(Comparer<PathPart>.Default, set);
        }
    }

    /// <summary>
    /// Gives the path editor a copy of an element's outline to edit and writes it back when the
    /// editing ends.
    /// </summary>
    public abstract class PathEditorTarget
    {
        private bool _isEditing;

        protected PathEditorTarget(PhotomontageViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        protected PhotomontageViewModel ViewModel { get; }

        /// <summary>
        /// The outline being edited.
        /// </summary>
        public PathGeometry PathGeometry { get; set; }

        public abstract IPathElement EditingElement { get; }

        public bool IsEditing => _isEditing;

        public abstract void RemovePath();

        /// <summary>
        /// Takes a fresh copy of the element's outline into PathGeometry.
        /// </summary>
        public abstract void UpdateCachedPath();

        public void BeginEditing()
        {
            if (_isEditing)
                return;
            UpdateCachedPath();
            BeginEditingInternal();
            _isEditing = true;
        }

        public void EndEditing(bool pathJustCreated)
        {
            if (!_isEditing)
                return;
            _isEditing = false;
            EndEditingInternal(pathJustCreated);
        }

        protected virtual void BeginEditingInternal()
        {
        }

        protected virtual void EndEditingInternal(bool pathJustCreated)
        {
        }
    }

    /// <summary>
    /// Edits one figure in place. Point indices count the start point as 0 and then the end
    /// point of each single segment (line or cubic Bezier); a Bezier adds its two control points
    /// before its end point.
    /// </summary>
    public class PathFigureEditor
    {
        private readonly PathFigure _figure;
        private readonly int _figureIndex;

        public PathFigureEditor(PathFigure figure, int figureIndex)
        {
            _figure = figure;
            _figureIndex = figureIndex;
        }

        public PathFigure PathFigure => _figure;

        public int FigureIndex => _figureIndex;

        public void LineTo(Point point)
        {
            _figure.Segments.Add(new LineSegment(point, true));
        }

        public void BezierTo(Point point1, Point point2, Point point3)
        {
            _figure.Segments.Add(new BezierSegment(point1, point2, point3, true));
        }

        /// <summary>
        /// Closes the figure with a line back to the start point.
        /// </summary>
        public void LineToAndCloseFigure()
        {
            _figure.Segments.Add(new LineSegment(_figure.StartPoint, true));
            _figure.IsClosed = true;
        }

        public void BezierToAndCloseFigure(Point point1, Point point2)
        {
            _figure.Segments.Add(new BezierSegment(point1, point2, _figure.StartPoint, true));
            _figure.IsClosed = true;
        }

        /// <summary>
        /// Removes the last segment and returns the number of segments left.
        /// </summary>
        public int RemoveLastSegment()
        {
            if (_figure.Segments.Count > 0)
                _figure.Segments.RemoveAt(_figure.Segments.Count - 1);
            _figure.IsClosed = false;
            return _figure.Segments.Count;
        }

        public void SetPoint(int pointIndex, Point point)
        {
            if (pointIndex == 0)
            {
                _figure.StartPoint = point;
                return;
            }
            int index = 0;
            foreach (System.Windows.Media.PathSegment segment in _figure.Segments)
            {
                if (segment is BezierSegment bezier)
                {
                    if (pointIndex == index + 1) { bezier.Point1 = point; return; }
                    if (pointIndex == index + 2) { bezier.Point2 = point; return; }
                    if (pointIndex == index + 3) { bezier.Point3 = point; return; }
                    index += 3;
                }
                else if (segment is LineSegment line)
                {
                    if (pointIndex == index + 1) { line.Point = point; return; }
                    index += 1;
                }
            }
        }

        /// <summary>
        /// Removes the segment that ends at pointIndex (the start point makes the next segment's
        /// end the new start) and returns the number of segments left.
        /// </summary>
        public int RemovePoint(int pointIndex)
        {
            if (_figure.Segments.Count == 0)
                return 0;
            if (pointIndex == 0)
            {
                _figure.StartPoint = GetEndPoint(_figure.Segments[0]);
                _figure.Segments.RemoveAt(0);
                return _figure.Segments.Count;
            }
            int index = 0;
            for (int i = 0; i < _figure.Segments.Count; i++)
            {
                index += _figure.Segments[i] is BezierSegment ? 3 : 1;
                if (index >= pointIndex)
                {
                    _figure.Segments.RemoveAt(i);
                    break;
                }
            }
            return _figure.Segments.Count;
        }

        /// <summary>
        /// Runs the figure the other way round: the last end point becomes the start point.
        /// </summary>
        public void Reverse()
        {
            var points = new List<Point> { _figure.StartPoint };
            var segments = new List<System.Windows.Media.PathSegment>(_figure.Segments);
            if (segments.Count == 0)
                return;
            foreach (var segment in segments)
                points.Add(GetEndPoint(segment));
            var reversed = new List<System.Windows.Media.PathSegment>();
            for (int i = segments.Count - 1; i >= 0; i--)
            {
                Point target = points[i];
                if (segments[i] is BezierSegment bezier)
                    reversed.Add(new BezierSegment(bezier.Point2, bezier.Point1, target, bezier.IsStroked));
                else
                    reversed.Add(new LineSegment(target, segments[i].IsStroked));
            }
            _figure.StartPoint = points[points.Count - 1];
            _figure.Segments.Clear();
            foreach (var segment in reversed)
                _figure.Segments.Add(segment);
        }

        /// <summary>
        /// Appends the other figure to this one, joined by a line to its start point.
        /// </summary>
        public void JoinFigure(PathFigure figure)
        {
            _figure.Segments.Add(new LineSegment(figure.StartPoint, true));
            foreach (System.Windows.Media.PathSegment segment in figure.Segments)
                _figure.Segments.Add(segment.Clone());
        }

        private static Point GetEndPoint(System.Windows.Media.PathSegment segment)
        {
            switch (segment)
            {
                case BezierSegment bezier: return bezier.Point3;
                case LineSegment line: return line.Point;
                case QuadraticBezierSegment quadratic: return quadratic.Point2;
                case ArcSegment arc: return arc.Point;
                default: return new Point();
            }
        }
    }

    /// <summary>
    /// Helpers for the path editor's geometry.
    /// </summary>
    public static class PathGeometryHelper
    {
        /// <summary>
        /// Replaces each poly segment by single segments, so each point and segment index maps to
        /// one segment.
        /// </summary>
        public static void SplitPolySegmentsToSingleSegments(PathGeometry geometry)
        {
            foreach (PathFigure figure in geometry.Figures)
            {
                var segments = new List<System.Windows.Media.PathSegment>();
                foreach (System.Windows.Media.PathSegment segment in figure.Segments)
                {
                    switch (segment)
                    {
                        case PolyLineSegment polyLine:
                            foreach (Point point in polyLine.Points)
                                segments.Add(new LineSegment(point, polyLine.IsStroked));
                            break;
                        case PolyBezierSegment polyBezier:
                            for (int i = 0; i + 2 < polyBezier.Points.Count; i += 3)
                                segments.Add(new BezierSegment(polyBezier.Points[i], polyBezier.Points[i + 1], polyBezier.Points[i + 2], polyBezier.IsStroked));
                            break;
                        default:
                            segments.Add(segment);
                            break;
                    }
                }
                figure.Segments.Clear();
                foreach (var segment in segments)
                    figure.Segments.Add(segment);
            }
        }

        /// <summary>
        /// Joins runs of consecutive line segments, and of consecutive Bezier segments, into poly
        /// segments.
        /// </summary>
        public static void CollapseSingleSegmentsToPolySegments(PathGeometry geometry)
        {
            foreach (PathFigure figure in geometry.Figures)
            {
                var segments = new List<System.Windows.Media.PathSegment>();
                foreach (System.Windows.Media.PathSegment segment in figure.Segments)
                {
                    var last = segments.Count > 0 ? segments[segments.Count - 1] : null;
                    if (segment is LineSegment line)
                    {
                        if (last is PolyLineSegment polyLine && polyLine.IsStroked == line.IsStroked)
                            polyLine.Points.Add(line.Point);
                        else
                            segments.Add(new PolyLineSegment(new[] { line.Point }, line.IsStroked));
                    }
                    else if (segment is BezierSegment bezier)
                    {
                        if (last is PolyBezierSegment polyBezier && polyBezier.IsStroked == bezier.IsStroked)
                        {
                            polyBezier.Points.Add(bezier.Point1);
                            polyBezier.Points.Add(bezier.Point2);
                            polyBezier.Points.Add(bezier.Point3);
                        }
                        else
                        {
                            segments.Add(new PolyBezierSegment(new[] { bezier.Point1, bezier.Point2, bezier.Point3 }, bezier.IsStroked));
                        }
                    }
                    else
                    {
                        segments.Add(segment);
                    }
                }
                figure.Segments.Clear();
                foreach (var segment in segments)
                    figure.Segments.Add(segment);
            }
        }

        /// <summary>
        /// The start point of the first figure, or (0, 0) without figures.
        /// </summary>
        public static Point GetFirstPoint(PathGeometry geometry)
        {
            return geometry.Figures.Count > 0 ? geometry.Figures[0].StartPoint : new Point();
        }
    }
}

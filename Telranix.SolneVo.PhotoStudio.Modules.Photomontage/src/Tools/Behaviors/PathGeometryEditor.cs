/*
 * Edits a wrapped PathGeometry by figure index. Per-figure operations build a fresh
 * PathFigureEditor through CreatePathFigureEditor and forward the call to it, so no editor is kept
 * between calls. Adding, removing and joining figures act directly on the geometry's Figures
 * collection. Indexes are positions in that collection, so removing a figure shifts every later
 * figure down by one.
 */
using System;
using System.Windows.Media;
using System.Windows;
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
     public class PathGeometryEditor
    {
        private PathGeometry pathGeometry;

        public PathGeometryEditor(PathGeometry geometry) => this.pathGeometry = geometry;

        public PathGeometry PathGeometry => pathGeometry;

        /// <summary>
        /// The new figure starts at point with no segments and is appended last, so its index is
        /// Figures.Count - 1 after the call.
        /// </summary>
        public PathFigure BeginFigure(Point point)
        {
            PathFigure pathFigure = new PathFigure()
            {
                StartPoint = point
            };
            PathGeometry.Figures.Add(pathFigure);
            return pathFigure;
        }

        public void RemoveFigure(int figureIndex) => PathGeometry.Figures.RemoveAt(figureIndex);

        public int RemovePoint(int figureIndex, int pointIndex) => CreatePathFigureEditor(figureIndex).RemovePoint(pointIndex);

      public void SetPoint(int figureIndex, int pointIndex, Point point) => CreatePathFigureEditor(figureIndex).SetPoint(pointIndex, point);

        public int RemoveLastSegment(int figureIndex) => CreatePathFigureEditor(figureIndex).RemoveLastSegment();

        public void LineTo(int figureIndex, Point point) => CreatePathFigureEditor(figureIndex).LineTo(point);

        public void BezierTo(
          int figureIndex,
          Point point1,
          Point point2,
          Point point3)
        {
            CreatePathFigureEditor(figureIndex).BezierTo(point1, point2, point3);
        }

        public void LineToAndCloseFigure(int figureIndex) => CreatePathFigureEditor(figureIndex).LineToAndCloseFigure();

        public void BezierToAndCloseFigure(
          int figureIndex,
          Point point1,
          Point point2)
        {
            CreatePathFigureEditor(figureIndex).BezierToAndCloseFigure(point1, point2);
        }

        /// <summary>
        /// Each figure is reversed in place through its own editor, and the order of figures is
        /// kept.
        /// </summary>
        public void Reverse()
        {
            for (int figureIndex = 0; figureIndex < PathGeometry.Figures.Count; ++figureIndex)
                CreatePathFigureEditor(figureIndex).Reverse();
        }

        /// <summary>
        /// The other figure is fetched and joined while both indexes still hold, and only then
        /// removed. If otherFigureIndex is below figureIndex, the joined figure moves down one
        /// slot. For example, joining 3 with 1 leaves the result at index 2.
        /// </summary>
        public void JoinFigure(int figureIndex, int otherFigureIndex)
        {
            PathFigure figure = PathGeometry.Figures[otherFigureIndex];
            CreatePathFigureEditor(figureIndex).JoinFigure(figure);
            PathGeometry.Figures.RemoveAt(otherFigureIndex);
        }

        /// <summary>
        /// A new editor is built on every call and receives both the figure and its index. There is
        /// no range check here.
        /// </summary>
        public PathFigureEditor CreatePathFigureEditor(int figureIndex) => new PathFigureEditor(PathGeometry.Figures[figureIndex], figureIndex);
    }
}

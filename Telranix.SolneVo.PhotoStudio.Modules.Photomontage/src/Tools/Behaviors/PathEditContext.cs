/*
 * Holds four indices that locate a spot in an edited path: figure, part, segment and segment
 * point. They are set once by the constructor and only read afterwards. GetPathFigure resolves the
 * figure index against a given geometry.
 */
using System.Windows.Media;
using System.Windows;
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
     public class PathEditContext
    {
        private int _figureIndex;
        private int _partIndex;
        private int _segmentIndex;
        private int _segmentPointIndex;

        public PathEditContext(
          int figureIndex,
          int partIndex,
          int segmentIndex,
          int segmentPointIndex)
        {
            _figureIndex = figureIndex;
            _partIndex = partIndex;
            _segmentIndex = segmentIndex;
            _segmentPointIndex = segmentPointIndex;
        }

      public PathFigure GetPathFigure(
          PathGeometry pathGeometry)
        {
            PathFigureCollection figures = pathGeometry.Figures;
            // An index at or past the end gives null instead of throwing. For example, with two
            // figures, index 2 returns null.
            return _figureIndex >= figures.Count ? (PathFigure)null : figures[_figureIndex];
        }

        public int FigureIndex => _figureIndex;

        public int PartIndex => _partIndex;

        public int SegmentIndex => _segmentIndex;

        public int SegmentPointIndex => _segmentPointIndex;
    }
}

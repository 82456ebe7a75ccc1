// Stands in for SharpVectors.Runtime.SvgDrawingCanvas (SharpVectors.Wpf): the canvas inside an
// SvgViewbox that draws the converted SVG and exposes its drawings and bounds.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SharpVectors.Runtime
{
    public class SvgDrawingCanvas : Canvas
    {
        private readonly List<Drawing> _drawObjects = new List<Drawing>();
        private DrawingGroup _drawing;
        private Rect _bounds = Rect.Empty;

        /// <summary>The top-level drawings of the SVG (groups hold their children).</summary>
        public IList<Drawing> DrawObjects => new ReadOnlyCollection<Drawing>(_drawObjects);

        /// <summary>The area the SVG occupies; empty when nothing is loaded.</summary>
        public Rect Bounds => _bounds.IsEmpty ? new Rect() : _bounds;

        public DrawingGroup Drawing => _drawing;

        public void Clear()
        {
            _drawObjects.Clear();
            _drawing = null;
            _bounds = Rect.Empty;
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>Shows <paramref name="drawing"/>; its area is the declared size when asked or when the drawing has no bounds.</summary>
        internal void Load(DrawingGroup drawing, Size declaredSize, bool ensureViewboxSize)
        {
            _drawObjects.Clear();
            _drawObjects.AddRange(drawing.Children);
            var drawingBounds = drawing.Bounds;
            if ((ensureViewboxSize || drawingBounds.IsEmpty) && !declaredSize.IsEmpty && declaredSize.Width > 0 && declaredSize.Height > 0)
                _bounds = new Rect(declaredSize);
            else
                _bounds = drawingBounds;
            _drawing = drawing;
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            return _bounds.IsEmpty ? new Size() : _bounds.Size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            base.ArrangeOverride(arrangeSize);
            return _bounds.IsEmpty ? new Size() : _bounds.Size;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (_drawing == null || _bounds.IsEmpty)
                return;
            dc.PushTransform(new TranslateTransform(-_bounds.X, -_bounds.Y));
            dc.DrawDrawing(_drawing);
            dc.Pop();
        }
    }
}

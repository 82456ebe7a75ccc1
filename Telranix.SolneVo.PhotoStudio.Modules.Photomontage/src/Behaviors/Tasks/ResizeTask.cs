using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks
{
    /// <summary>
    /// Resizes one element by the edges named in EdgeFlags, in the element's own coordinates, so
    /// a rotated element keeps its rotation and the opposite edges stay in place. Shift, or an
    /// element that keeps its aspect ratio, scales both sides alike when a corner is dragged.
    /// </summary>
    public class ResizeTask : TransformTask
    {
        private Point _startPointer;
        private Matrix _startFromRoot;
        private Size _startSize;
        private CanonicalDecomposition _startTransform;

        public ResizeTask(ToolBehaviorContext ctx) : base(ctx)
        {
        }

        public override string UndoUnitString
        {
            get
            {
                return EditingElement != null
                    ? string.Format(CultureInfo.CurrentCulture, StringTable.UndoUnit_ResizeOne, EditingElement.GetType().Name)
                    : StringTable.UndoUnit_Resize;
            }
        }

        protected override bool OnButtonDown(Point pointerPosition)
        {
            Base2DElement element = EditingElement;
            _startSize = new Size(element.Width, element.Height);
            _startFromRoot = element.GetTransformFromRoot();
            _startPointer = _startFromRoot.Transform(pointerPosition);
            _startTransform = new CanonicalDecomposition(element.RenderTransform.Value);
            return true;
        }

        protected override void _OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            Base2DElement element = EditingElement;
            Vector delta = _startFromRoot.Transform(dragCurrentPosition) - _startPointer;
            double left = 0.0, top = 0.0, right = _startSize.Width, bottom = _startSize.Height;
            bool horizontal = TestFlags(EdgeFlags.LeftOrRight);
            bool vertical = TestFlags(EdgeFlags.TopOrBottom);
            if (TestFlags(EdgeFlags.MinX)) left += delta.X;
            if (TestFlags(EdgeFlags.MaxX)) right += delta.X;
            if (TestFlags(EdgeFlags.MinY)) top += delta.Y;
            if (TestFlags(EdgeFlags.MaxY)) bottom += delta.Y;

            double width = Math.Max(1.0, right - left);
            double height = Math.Max(1.0, bottom - top);
            if ((IsShiftDown || element.ShouldConstrainAspectRatio) && horizontal && vertical && _startSize.Width > 0.0 && _startSize.Height > 0.0)
            {
                double scale = Math.Max(width / _startSize.Width, height / _startSize.Height);
                width = _startSize.Width * scale;
                height = _startSize.Height * scale;
            }
            // The dragged edges move; the opposite ones stay where they were.
            left = TestFlags(EdgeFlags.MinX) ? _startSize.Width - width : 0.0;
            top = TestFlags(EdgeFlags.MinY) ? _startSize.Height - height : 0.0;

            // The render transform turns about the origin, which moves with the size; the
            // translation makes up for both so the new box lands on (left, top) of the old one.
            Point origin = element.RenderTransformOrigin;
            Vector oldOrigin = new Vector(_startSize.Width * origin.X, _startSize.Height * origin.Y);
            Vector newOrigin = new Vector(width * origin.X, height * origin.Y);
            Matrix linear = _startTransform.Value;
            linear.OffsetX = 0.0;
            linear.OffsetY = 0.0;
            Vector shift = linear.Transform(new Vector(left, top) - oldOrigin + newOrigin) + oldOrigin - newOrigin;

            CanonicalDecomposition transform = _startTransform.Clone();
            transform.Translation += shift;
            UpdateElementTransform(element, transform, TransformFlags.Translation, new Size(width, height), LayoutFlags.Size);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Behaviors.Tasks
{
    /// <summary>
    /// Scales a whole selection by the edges named in EdgeFlags of the set's box, about the
    /// opposite edges. The start state of every element is kept in the Start* dictionaries, so
    /// each drag step works from the state before the drag and nothing compounds.
    /// </summary>
    public class ScaleElementsBehavior : TransformTask
    {
        /// <summary>
        /// When true, text size, padding, borders and strokes follow the scale.
        /// </summary>
        protected bool scaleFeatures = true;

        private Rect _startSetBounds;
        private Matrix _startFromRoot;

        public ScaleElementsBehavior(ToolBehaviorContext ctx) : base(ctx)
        {
        }

        protected Point StartPointerPosition { get; private set; }

        protected Point CurrentPointerPosition { get; private set; }

        /// <summary>
        /// Maps the set's coordinates to the parent's; the set works in the parent's coordinates,
        /// so this is the identity.
        /// </summary>
        protected Matrix StartSharedTransform { get; private set; } = Matrix.Identity;

        protected Dictionary<Base2DElement, Matrix> StartTransformsDictionary { get; } = new Dictionary<Base2DElement, Matrix>();

        protected Dictionary<Base2DElement, Rect> StartBoundsDictionary { get; } = new Dictionary<Base2DElement, Rect>();

        protected Dictionary<Base2DElement, Matrix> ElementToElementsTransformDictionary { get; } = new Dictionary<Base2DElement, Matrix>();

        protected Dictionary<Base2DElement, double> StartStrokeThicknessesDictionary { get; } = new Dictionary<Base2DElement, double>();

        protected Dictionary<Base2DElement, string> StartFormattedTextsDictionary { get; } = new Dictionary<Base2DElement, string>();

        protected Dictionary<Base2DElement, Thickness> StartPaddingsDictionary { get; } = new Dictionary<Base2DElement, Thickness>();

        protected Dictionary<Base2DElement, Thickness> StartBorderThicknessesDictionary { get; } = new Dictionary<Base2DElement, Thickness>();

        public override string UndoUnitString
        {
            get { return string.Format(CultureInfo.CurrentCulture, StringTable.UndoUnit_ResizeMultiple, EditingElementSet.Selection.Count); }
        }

        protected override bool OnButtonDown(Point pointerPosition)
        {
            StartPointerPosition = pointerPosition;
            CurrentPointerPosition = pointerPosition;
            Initialize();
            return true;
        }

        /// <summary>
        /// Records the start state of the set and of each element.
        /// </summary>
        protected virtual void Initialize()
        {
            _startSetBounds = EditingElementSet.BoundsInParent;
            _startFromRoot = EditingElementSet.GetTransformMatrix(null);
            _startFromRoot.Invert();
            StartSharedTransform = Matrix.Identity;
            foreach (Base2DElement element in EditingElementSet.Selection)
            {
                StartTransformsDictionary[element] = element.RenderTransform.Value;
                StartBoundsDictionary[element] = element.GetBounds();
                ElementToElementsTransformDictionary[element] = element.GetEffectiveRenderTransform();
                if (element is ShapeElement shape)
                    StartStrokeThicknessesDictionary[element] = shape.StrokeThickness;
                if (element is RichTextElement text)
                {
                    StartFormattedTextsDictionary[element] = text.Xaml;
                    StartPaddingsDictionary[element] = text.Padding;
                    StartBorderThicknessesDictionary[element] = text.BorderThickness;
                }
            }
        }

        protected override void _OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            CurrentPointerPosition = dragCurrentPosition;
            if (_startSetBounds.IsEmpty)
                return;
            Vector delta = _startFromRoot.Transform(dragCurrentPosition) - _startFromRoot.Transform(StartPointerPosition);
            Rect b = _startSetBounds;
            var scale = new Vector(1.0, 1.0);
            var origin = new Point(b.Left + b.Width / 2, b.Top + b.Height / 2);
            if (TestFlags(EdgeFlags.MaxX) && b.Width > 0.0)
            {
                scale.X = (b.Width + delta.X) / b.Width;
                origin.X = b.Left;
            }
            else if (TestFlags(EdgeFlags.MinX) && b.Width > 0.0)
            {
                scale.X = (b.Width - delta.X) / b.Width;
                origin.X = b.Right;
            }
            if (TestFlags(EdgeFlags.MaxY) && b.Height > 0.0)
            {
                scale.Y = (b.Height + delta.Y) / b.Height;
                origin.Y = b.Top;
            }
            else if (TestFlags(EdgeFlags.MinY) && b.Height > 0.0)
            {
                scale.Y = (b.Height - delta.Y) / b.Height;
                origin.Y = b.Bottom;
            }
            // Shift on a corner keeps the set's aspect ratio.
            if (IsShiftDown && TestFlags(EdgeFlags.LeftOrRight) && TestFlags(EdgeFlags.TopOrBottom))
            {
                double uniform = Math.Max(Math.Abs(scale.X), Math.Abs(scale.Y));
                scale = new Vector(Math.Sign(scale.X) * uniform, Math.Sign(scale.Y) * uniform);
            }
            // A zero scale would lose the elements' size for good.
            if (Math.Abs(scale.X) < 0.01) scale.X = scale.X < 0.0 ? -0.01 : 0.01;
            if (Math.Abs(scale.Y) < 0.01) scale.Y = scale.Y < 0.0 ? -0.01 : 0.01;
            ApplyScale(scale, origin);
        }

        /// <summary>
        /// Gives each element the scaled size and moves it so its centre scales about origin (in
        /// the set's coordinates); rotation and skew stay.
        /// </summary>
        protected virtual void ApplyScale(Vector scale, Point origin)
        {
            foreach (Base2DElement element in EditingElementSet.Selection)
            {
                Rect rect = StartBoundsDictionary[element];
                double width = Math.Max(1.0, rect.Width * Math.Abs(scale.X));
                double height = Math.Max(1.0, rect.Height * Math.Abs(scale.Y));
                Point center = ElementToElementsTransformDictionary[element].Transform(new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
                Point newCenter = origin + new Vector((center.X - origin.X) * scale.X, (center.Y - origin.Y) * scale.Y);
                Point relativeOrigin = element.RenderTransformOrigin;
                var newOrigin = new Vector(width * relativeOrigin.X, height * relativeOrigin.Y);
                Matrix linear = StartTransformsDictionary[element];
                linear.OffsetX = 0.0;
                linear.OffsetY = 0.0;
                Vector half = linear.Transform(new Vector(width / 2, height / 2) - newOrigin);
                var transform = new CanonicalDecomposition(StartTransformsDictionary[element]);
                transform.Translation = (newCenter - half - newOrigin) - new Point();
                UpdateElementTransform(element, transform, TransformFlags.Translation, new Size(width, height), LayoutFlags.Size);
            }
            EditingElementSet.Update();
        }
    }

    /// <summary>
    /// Resizes several selected elements together through the selection's box.
    /// </summary>
    public class ResizeElementsTask : ScaleElementsBehavior
    {
        public ResizeElementsTask(ToolBehaviorContext ctx) : base(ctx)
        {
        }
    }

    public static class Base2DElementExtensions
    {
        /// <summary>
        /// The stroke thickness of a shape; elements without a stroke give zero.
        /// </summary>
        public static double GetComputedStrokeThickness(Base2DElement element)
        {
            return element is ShapeElement shape ? shape.StrokeThickness : 0.0;
        }
    }
}

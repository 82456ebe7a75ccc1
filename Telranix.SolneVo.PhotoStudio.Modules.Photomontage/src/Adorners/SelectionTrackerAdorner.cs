/*
 * Draws selection feedback over the photomontage surface: outlines and resize handles for the
 * selected elements, a dashed frame around the reparenting target, the rubber-band rectangle, a
 * hover preview outline and snap guides. The constructor subscribes to the view model's
 * SelectionChanged event and adds weak PropertyChangedEventManager listeners on the view model, on
 * the active SelectionBehavior and on each selected element. Each of those notifications only
 * calls InvalidateVisual, so OnRender reads the current state when it redraws. Listeners on
 * selected elements are tracked in _previousSelection so they can be moved when the selection
 * changes and removed in DisposeManagedResources. Nothing is drawn unless the active tool behavior
 * is a SelectionBehavior, and the adorner never takes hit tests.
 */
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors.Tasks;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using SelectionBehavior = Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors.SelectionBehavior;
using Point = System.Windows.Point;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Adorners
{
    /// <summary>
    /// Selection tracker adorner, show boundaries for selected elements.
    /// </summary>
    public class SelectionTrackerAdorner : AdornerBase
    {
        /// <summary>
        /// Set only through the SelectionBehavior property so its listeners move with it; it is
        /// null while the active tool is not a SelectionBehavior, and OnRender then draws nothing.
        /// </summary>
        private SelectionBehavior _selectionBehavior;
        /// <summary>
        /// Holds exactly the elements that currently have size, transform and, for shapes,
        /// RenderedGeometry listeners registered, so the selection handler and
        /// DisposeManagedResources can remove the same set they added.
        /// </summary>
        private List<SceneElement> _previousSelection = new List<SceneElement>();
        SceneElement _primarySelection;
        /// <summary>
        /// Backing field for SelectionTracker; assign it only through the property so the Updated
        /// handler is moved from the old tracker to the new one.
        /// </summary>
        private AdornerSceneNodeSet _selectionTracker;
        private PathGeometry _refreshFallback;
        /// <summary>
        /// Gray stroke for the outlines of locked elements; it is frozen in the constructor so the
        /// same brush can be reused on every render.
        /// </summary>
        private Brush _hlockStroke = new SolidColorBrush(Color.FromRgb(162, 162, 162));
        private Base2DElement _reparentingContainer;
        private SelectionHandleHitResult _activeHandle;
        /// <summary>
        /// Set only by UpdateSnapLines, together with _snapRect; a null or empty list means no snap
        /// guides are drawn.
        /// </summary>
        private List<SnapLine> _snapLines;
        private Rect _snapRect;

        /// <summary>
        /// Gets or sets a tracker object that holds the selection tracker information.
        /// </summary>
        public AdornerSceneNodeSet SelectionTracker
        {
            get { return _selectionTracker; }
            set
            {
                // The equality check stops the same tracker from being subscribed twice, and the
                // old tracker is detached first so it no longer triggers redraws of this adorner.
                if (_selectionTracker != value)
                {
                    if (_selectionTracker != null)
                    {
                        _selectionTracker.Updated -= HandleUpdateEvent;
                    }
                    _selectionTracker = value;
                    if (_selectionTracker != null)
                    {
                        _selectionTracker.Updated += HandleUpdateEvent;
                    }
                }
            }
        }

        /// <summary>
        /// The tracker only signals that something changed; the redraw reads its bounds and
        /// selection again in OnRender.
        /// </summary>
        private void HandleUpdateEvent(object sender, EventArgs eventArgs)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Creates a new instance of <see cref="SelectionTrackerAdorner"/> for element.
        /// </summary>
        /// <param name="view">View object.</param>
        /// <param name="adornedElement">The image element to adorn.</param>
        public SelectionTrackerAdorner(PhotomontageView view, UIElement adornedElement)
            : base(view, adornedElement)
        {
            // The adorner is visual only, so mouse input goes through to the elements underneath.
            IsHitTestVisible = false;
            _hlockStroke.Freeze();

            ViewModel.SelectionChanged += OnSceneViewModelSelectionChanged;
#pragma warning disable S1125
            // Assigning through the property also registers the behavior listeners when the
            // current tool is a selection tool; any other tool gives null.
            SelectionBehavior = ActiveToolBehavior as SelectionBehavior;
            SelectionTracker = ViewModel.SelectionTracker;
            // Changes to ActiveSceneInsertionPoint need a redraw because the rubber band is drawn
            // in that element's coordinate space; both notifications arrive in
            // OnReceivePropertyChanged.
            PropertyChangedEventManager.AddListener(ViewModel, this, PropertyNameHelper.GetPropertyName((SceneViewModel v) => v.ActiveSceneInsertionPoint));
            PropertyChangedEventManager.AddListener(ViewModel, this, PropertyNameHelper.GetPropertyName((PhotomontageViewModel v) => v.SelectionTracker));

            _refreshFallback = new PathGeometry();
            _refreshFallback.AddGeometry(Geometry.Parse("M8,10C8.135416,10 8.264322,10.026042 8.386719,10.078125 8.509114,10.130209 8.615885,10.201823 8.707031,10.292969 8.798177,10.384115 8.869791,10.490886 8.921875,10.613281 8.973958,10.735678 9,10.864584 9,11 9,11.140625 8.973958,11.270834 8.921875,11.390625 8.869791,11.510417 8.798177,11.615886 8.707031,11.707031 8.615885,11.798178 8.510416,11.869792 8.390625,11.921875 8.270833,11.973959 8.140625,12 8,12 7.859375,12 7.727864,11.973959 7.605469,11.921875 7.483073,11.869792 7.377604,11.799479 7.289062,11.710938 7.200521,11.622396 7.130208,11.516928 7.078125,11.394531 7.026042,11.272136 7,11.140625 7,11 7,10.859375 7.026042,10.729167 7.078125,10.609375 7.130208,10.489584 7.201823,10.384115 7.292969,10.292969 7.384114,10.201823 7.489583,10.130209 7.609375,10.078125 7.729167,10.026042 7.859375,10 8,10z M4,7C3.859375,7 3.729167,7.026042 3.609375,7.078125 3.489583,7.130209 3.384115,7.201823 3.292969,7.292969 3.201823,7.384115 3.130208,7.489584 3.078125,7.609375 3.026042,7.729167 3,7.859375 3,8L3,14C3,14.140625 3.026042,14.272136 3.078125,14.394531 3.130208,14.516927 3.200521,14.622396 3.289062,14.710938 3.377604,14.799479 3.483073,14.869792 3.605469,14.921875 3.727865,14.973958 3.859375,15 4,15L12,15C12.140624,15 12.270832,14.973958 12.390625,14.921875 12.510416,14.869792 12.615885,14.798177 12.707031,14.707031 12.798176,14.615886 12.869791,14.510417 12.921875,14.390625 12.973958,14.270833 13,14.140625 13,14L13,8C13,7.864584 12.973958,7.735678 12.921875,7.613281 12.869791,7.490886 12.798176,7.384115 12.707031,7.292969 12.615885,7.201823 12.509114,7.130209 12.386719,7.078125 12.264322,7.026042 12.135416,7 12,7L4,7z M8,1C7.583333,1.000001 7.192708,1.078126 6.828125,1.234375 6.463541,1.390626 6.145833,1.604168 5.875,1.875 5.604167,2.145834 5.390625,2.463542 5.234375,2.828125 5.078125,3.192709 5,3.583334 5,4L5,6 11,6 11,4C11,3.583334 10.921875,3.192709 10.765625,2.828125 10.609375,2.463542 10.395833,2.145834 10.125,1.875 9.854166,1.604168 9.536458,1.390626 9.171875,1.234375 8.807291,1.078126 8.416666,1.000001 8,1z M8,0C8.552083,0 9.071614,0.104167 9.558594,0.3125 10.045572,0.520834 10.470052,0.80599 10.832031,1.167969 11.19401,1.529948 11.479166,1.954428 11.6875,2.441406 11.895833,2.928386 12,3.447917 12,4L12,6C12.276041,6 12.535156,6.052084 12.777344,6.15625 13.019531,6.260417 13.231771,6.403646 13.414062,6.585938 13.596354,6.768229 13.739582,6.980469 13.84375,7.222656 13.947916,7.464844 14,7.723959 14,8L14,14C14,14.276042 13.947916,14.535156 13.84375,14.777344 13.739582,15.019531 13.596354,15.231771 13.414062,15.414062 13.231771,15.596354 13.019531,15.739583 12.777344,15.84375 12.535156,15.947917 12.276041,16 12,16L4,16C3.723958,16 3.464844,15.947917 3.222656,15.84375 2.980469,15.739583 2.768229,15.596354 2.585938,15.414062 2.403646,15.231771 2.260417,15.019531 2.15625,14.777344 2.052083,14.535156 2,14.276042 2,14L2,8C2,7.723959 2.052083,7.464844 2.15625,7.222656 2.260417,6.980469 2.403646,6.768229 2.585938,6.585938 2.768229,6.403646 2.980469,6.260417 3.222656,6.15625 3.464844,6.052084 3.723958,6 4,6L4,4C4,3.447917 4.104167,2.928386 4.3125,2.441406 4.520833,1.954428 4.805989,1.529948 5.167969,1.167969 5.529948,0.80599 5.954427,0.520834 6.441406,0.3125 6.928385,0.104167 7.447916,0 8,0z"));
#pragma warning restore S1125
        }

        /// <inheritdoc/>
        protected override void OnActiveToolBehaviorChanged(PhotoStudioToolBehavior toolBehavior)
        {
            // When the user switches to a tool that is not a SelectionBehavior, this becomes null,
            // which unregisters the old listeners and stops all drawing.
            SelectionBehavior = toolBehavior as SelectionBehavior;
        }

        /// <summary>
        /// Gets/sets the element that `Reparenting` mode highlights when hovering
        /// over it.
        /// </summary>
        public Base2DElement ReparentingContainer
        {
            get { return _reparentingContainer; }
            set
            {
                if (_reparentingContainer != value)
                {
                    _reparentingContainer = value;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets/sets the <see cref="SelectionBehavior"/> from which to get
        /// information about whether to show the highlight.
        /// </summary>
        public SelectionBehavior SelectionBehavior
        {
            get { return _selectionBehavior; }
            set
            {
                // Listeners are removed while the getter still returns the old behavior; if the
                // field were assigned first, the removal would target the new behavior and the old
                // listeners would remain.
                if (_selectionBehavior != null)
                {
                    UnregisterForPropertyChanges();
                }
                _selectionBehavior = value;
                if (_selectionBehavior != null)
                {
                    RegisterForPropertyChanges();
                }
            }
        }

        /// <summary>
        /// Requires a non-null SelectionBehavior. It caches the current ActiveHandle first so the
        /// cache is correct before any change notification arrives.
        /// </summary>
        private void RegisterForPropertyChanges()
        {
            _activeHandle = SelectionBehavior.ActiveHandle;
            PropertyChangedEventManager.AddListener(SelectionBehavior, this, PropertyNameHelper.GetPropertyName((SelectionBehavior s) => s.PreviewElement));
            PropertyChangedEventManager.AddListener(SelectionBehavior, this, PropertyNameHelper.GetPropertyName((SelectionBehavior s) => s.ActiveHandle));
            PropertyChangedEventManager.AddListener(SelectionBehavior, this, PropertyNameHelper.GetPropertyName((SelectionBehavior s) => s.RubberBand));
        }

        /// <summary>
        /// Must list the same three property names as RegisterForPropertyChanges, otherwise weak
        /// listeners on a replaced behavior would keep raising redraws.
        /// </summary>
        private void UnregisterForPropertyChanges()
        {
            PropertyChangedEventManager.RemoveListener(SelectionBehavior, this, PropertyNameHelper.GetPropertyName((SelectionBehavior s) => s.PreviewElement));
            PropertyChangedEventManager.RemoveListener(SelectionBehavior, this, PropertyNameHelper.GetPropertyName((SelectionBehavior s) => s.ActiveHandle));
            PropertyChangedEventManager.RemoveListener(SelectionBehavior, this, PropertyNameHelper.GetPropertyName((SelectionBehavior s) => s.RubberBand));
        }

        /// <summary>
        /// <see cref="PropertyChangedEventManager.PropertyChanged"/> handler.
        /// </summary>
        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            // The base class handles a notification first; this class reacts only when the base
            // did not handle it.
            if(!base.OnReceivePropertyChanged(sender, propertyName))
            {
                if (propertyName == PropertyNameHelper.GetPropertyName((SelectionBehavior s) => s.ActiveHandle))
                {
                    // The sender is cast to SelectionBehavior, since only the behavior listener is
                    // registered for this property name.
                    _activeHandle = ((SelectionBehavior)sender).ActiveHandle;
                }
                else if (propertyName == PropertyNameHelper.GetPropertyName((PhotomontageViewModel v) => v.SelectionTracker))
                {
                    // Goes through the property so the Updated subscription moves to the view
                    // model's new tracker.
                    SelectionTracker = ViewModel.SelectionTracker;
                }
                // Every other forwarded property (element size and transforms, PreviewElement,
                // RubberBand, ActiveSceneInsertionPoint) needs only a redraw.
                InvalidateVisual();
                return true;
            }
            return true;
        }

        /// <summary>
        /// Reverses the constructor's subscriptions; setting SelectionTracker to null also removes
        /// the Updated handler.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            PropertyChangedEventManager.RemoveListener(ViewModel, this, PropertyNameHelper.GetPropertyName((PhotomontageViewModel v) => v.SelectionTracker));
            SelectionTracker = null;
            PropertyChangedEventManager.RemoveListener(ViewModel, this, PropertyNameHelper.GetPropertyName((SceneViewModel v) => v.ActiveSceneInsertionPoint));
            ViewModel.SelectionChanged -= OnSceneViewModelSelectionChanged;
            // The typed foreach casts every stored element to Base2DElement; an element of another
            // type would throw an InvalidCastException here.
            foreach (Base2DElement el in _previousSelection)
            {
                PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement e) => e.Width));
                PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement e) => e.Height));
                PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement e) => e.RenderTransform));
                PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement e) => e.RenderTransformOrigin));
                if (el is ShapeElement)
                {
                    PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((ShapeElement e) => e.RenderedGeometry));
                }
            }

            base.DisposeManagedResources();
        }

        private void OnSceneViewModelSelectionChanged(object sender, EventArgs e)
        {
            // Old listeners must be removed before Clear, because after that the previously
            // selected elements are no longer known.
            foreach (Base2DElement el in _previousSelection)
            {
                PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement x) => x.Width));
                PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement x) => x.Height));
                PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement x) => x.RenderTransform));
                PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement x) => x.RenderTransformOrigin));
                if (el is ShapeElement)
                {
                    PropertyChangedEventManager.RemoveListener(el, this, PropertyNameHelper.GetPropertyName((ShapeElement x) => x.RenderedGeometry));
                }
            }
            _previousSelection.Clear();
            // The selection is copied into this class's own list, so the set of registered
            // elements does not follow later changes to the view model's collection until the next
            // SelectionChanged.
            _previousSelection.AddRange(ViewModel.ElementSelectionSet.Selection);
            _primarySelection = ViewModel.ElementSelectionSet.PrimarySelection;
            foreach (Base2DElement el in _previousSelection)
            {
                PropertyChangedEventManager.AddListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement x) => x.Width));
                PropertyChangedEventManager.AddListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement x) => x.Height));
                PropertyChangedEventManager.AddListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement x) => x.RenderTransform));
                PropertyChangedEventManager.AddListener(el, this, PropertyNameHelper.GetPropertyName((Base2DElement x) => x.RenderTransformOrigin));
                if (el is ShapeElement)
                {
                    PropertyChangedEventManager.AddListener(el, this, PropertyNameHelper.GetPropertyName((ShapeElement x) => x.RenderedGeometry));
                }
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Update the snap lines shown by the adorner.
        /// </summary>
        /// <param name="rect">Bounds from which to calculate the snap indicators.</param>
        /// <param name="snapLines">
        /// The snap lines to display.
        /// <see langword="null"/> to remove the display.
        /// </param>
        public void UpdateSnapLines(Rect rect, List<SnapLine> snapLines)
        {
            // Only stores the values. The lines are drawn on the next render, and the rectangle is
            // used to stretch each line over the moving bounds.
            _snapRect = rect;
            _snapLines = snapLines;
            InvalidateVisual();
        }

        private void DrawSnapLines(DrawingContext dc)
        {
            if(_snapLines != null && _snapLines.Count > 0)
            {
                // Two geometries are built so all lines are stroked with one pen and all offset
                // bands are filled with one brush, using two draw calls in total.
                var linesGeometry = new StreamGeometry();
                var targetRectsGeometry = new StreamGeometry();
                using (var linesContext = linesGeometry.Open())
                using (var targetRectsContext = targetRectsGeometry.Open())
                {
                    foreach(SnapLine line in _snapLines)
                    {
                        var start = line.LineStart;
                        var end = line.LineEnd;
                        // A horizontal line is extended along X to cover both its own span and the
                        // snap rectangle; a vertical line is extended along Y. Example: a line
                        // from X=50 to X=120 with _snapRect Left=30 and Right=200 is drawn from 30
                        // to 200.
                        if(line.Orientation == Orientation.Horizontal)
                        {
                            start.X = System.Math.Min(start.X, _snapRect.Left);
                            end.X = System.Math.Max(end.X, _snapRect.Right);
                        }
                        else
                        {
                            start.Y = System.Math.Min(start.Y, _snapRect.Top);
                            end.Y = System.Math.Max(end.Y, _snapRect.Bottom);
                        }
                        linesContext.AddLine(start, end);

                        // A nonzero offset adds a filled band between the line and a parallel line
                        // at that offset. Example, horizontal with start.Y=100: an offset of -8
                        // fills Y 92..100, and an offset of +8 fills Y 100..108.
                        if(line.OffsetRelativeToTarget != 0.0)
                        {
                            if(line.Orientation == Orientation.Horizontal)
                            {
                                Rect targetRect = new Rect(
                                    System.Math.Min(start.X, end.X),
                                    start.Y + System.Math.Min(0.0, line.OffsetRelativeToTarget),
                                    System.Math.Abs(end.X - start.X),
                                    System.Math.Abs(line.OffsetRelativeToTarget));
                                targetRectsContext.AddRectangle(targetRect, true);
                            }
                            else
                            {
                                Rect targetRect = new Rect(
                                    start.X + System.Math.Min(0.0, line.OffsetRelativeToTarget),
                                    System.Math.Min(start.Y, end.Y),
                                    System.Math.Abs(line.OffsetRelativeToTarget),
                                    System.Math.Abs(end.Y - start.Y));
                                targetRectsContext.AddRectangle(targetRect, true);
                            }
                        }
                    }
                }
                // The bands use SnappingPen's color with alpha 0x3f (63 of 255). The cast requires
                // SnappingPen.Brush to be a SolidColorBrush.
                dc.DrawGeometry(null, SnappingPen, linesGeometry);
                var col = ((SolidColorBrush)SnappingPen.Brush).Color;
                dc.DrawGeometry(new SolidColorBrush(Color.FromArgb(0x3f, col.R, col.G, col.B)), null, targetRectsGeometry);
            }
        }

        /// <summary>
        /// <see cref="FrameworkElement.OnRender(DrawingContext)"/> implementation.
        /// Draws the selection handles.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            // Nothing is drawn unless a selection tool is active.
            if (SelectionBehavior == null)
            {
                return;
            }
            // The container's bounds are in its local space, so its transform to root is pushed
            // before the dashed frame is drawn and popped right after.
            if(ReparentingContainer != null)
            {
                Matrix transform = ReparentingContainer.GetTransformToRoot();
                dc.PushTransform(new MatrixTransform(transform));
                dc.DrawRectangle(null, ReparentingDashPen, ReparentingContainer.GetBounds());
                dc.Pop();
            }

            // The call order sets the stacking order: reparenting frame, selections, snap lines,
            // rubber band, and the hover preview on top.
            DrawSelections(dc);

            DrawSnapLines(dc);

            if (SelectionBehavior == null)
            {
                return;
            }
            if (SelectionBehavior.RubberBand.HasValue)
            {
                // The rubber band rectangle is in the insertion point's coordinates. The cast
                // requires that insertion point to be a Base2DElement.
                Matrix transform = ((Base2DElement)ViewModel.ActiveSceneInsertionPoint).GetTransformToRoot();
                dc.PushTransform(new MatrixTransform(transform));
                dc.DrawRectangle(RubberBandBrush, RubberBandPen, SelectionBehavior.RubberBand.Value);
                dc.Pop();
            }

            // A shape's preview outline follows its rendered geometry, and any other element is
            // outlined by its bounds. The geometry itself is transformed instead of pushing a
            // transform, so the pen is not scaled by the element's transform.
            Base2DElement previewElement = SelectionBehavior.PreviewElement;
            if (previewElement != null)
            {
                Matrix transform = previewElement.GetTransformToRoot();
                if (previewElement is ShapeElement shapeElement)
                {
#pragma warning disable S3903
                    dc.DrawGeometry(null, SelectionPen, shapeElement.RenderedGeometry.TransformGeometry(new MatrixTransform(transform)));
#pragma warning restore S3903
                }
                else
                {
#pragma warning disable S3903
                    dc.DrawGeometry(null, SelectionPen, new RectangleGeometry(previewElement.GetBounds()).TransformGeometry(new MatrixTransform(transform)));
#pragma warning restore S3903
                }
            }
        }

        /// <summary>
        /// Draws, in order, a yellow marker for a rich text element in edit mode, resize handles
        /// around the tracker bounds (none for a single locked element), and then an outline for
        /// each selected element.
        /// </summary>
        private void DrawSelections(DrawingContext dc)
        {
            var selectionTracker = SelectionTracker;
            if (selectionTracker == null)
            {
                return;
            }
            // if a rich text box is in edit mode
            foreach (var sel in selectionTracker.Selection)
            {
                // Only the first rich text element found in edit mode gets the marker, because of
                // the break. The inflate and the pen width are multiplied by InvZoomFactor, as the
                // handle size is below.
                if (sel is RichTextElement rt && rt.IsInEditMode)
                {
                    var bounds = sel.GetBounds();
                    dc.PushTransform(new MatrixTransform(sel.GetEffectiveRenderTransform()));
                    var markerBounds = bounds.Inflate(new Thickness(2 * InvZoomFactor));
                    dc.DrawRectangle(null, new Pen(Brushes.Yellow, 3 * InvZoomFactor), markerBounds);
                    dc.Pop();
                    break;
                }
            }

            // These defaults serve a multi-element selection: the tracker's combined bounds and
            // its matrix to the adorner layer.
            Matrix transform = selectionTracker.GetTransformMatrixToAdornerLayer();

            Rect boundingBox = selectionTracker.Bounds;

            bool isPrimaryLocked = false;
            double rotationAngle = selectionTracker.BoundingBoxRotationAngle;

            // For a single element, its own render transform and bounds are used so the handles
            // fit it exactly; if it is locked, no handles are drawn.
            if (!selectionTracker.AdornsMultipleElements)
            {
                var primary = selectionTracker.PrimarySelection;
                transform = primary.GetEffectiveRenderTransform();
                boundingBox = primary.GetBounds();
                // if a rich text box is in edit mode
                _ = (primary as RichTextElement)?.IsInEditMode;
                isPrimaryLocked = primary.IsLocked;
            }

            if (!isPrimaryLocked)
            {
                #region Handles
                // The transform is pushed first, then an optional rotation about
                // RenderTransformOriginInElementCoordinates; the pops below must match, which is
                // why the IsZero test is repeated before the second pop.
                dc.PushTransform(new MatrixTransform(transform));

                if (!rotationAngle.IsZero())
                {
                    var point = selectionTracker.RenderTransformOriginInElementCoordinates;
                    dc.PushTransform(new RotateTransform(rotationAngle, point.X, point.Y));
                }
                // For multiple elements a dotted frame is drawn. The inner pen is clipped to the
                // box so only the inside half of its stroke shows, then the outer pen is drawn
                // over it without the clip.
                if (selectionTracker.AdornsMultipleElements)
                {
                    dc.PushClip(new RectangleGeometry(boundingBox));
                    dc.DrawRectangle(null, SelectionDottedInnerPen, boundingBox);
                    dc.Pop();
                    dc.DrawRectangle(null, SelectionDottedOuterPen, boundingBox);
                }

                // Handles are squares of side s = 11 * InvZoomFactor, placed outside the box.
                // Example: with s=5.5 and a box at 0,0 of size 100x40, the top-left handle starts
                // at (-5.5,-5.5) and the bottom-right one at (100,40).
                double sizeSelector = InvZoomFactor * 11.0;
                var size = new Size(sizeSelector, sizeSelector);
                // Handles at the middle of an edge appear only when that side is longer than s, so
                // they do not overlap the corner handles; a box 8 wide with s=11 gets no top or
                // bottom middle handles.
                bool isWidthEnoughBig = boundingBox.Width > size.Width;
                bool isHeightEnoughBig = boundingBox.Height > size.Height;

                // Each handle is filled with SelectionInnerPen's brush and stroked with
                // SelectionOuterPen.
                dc.DrawRectangle(SelectionInnerPen.Brush, SelectionOuterPen, new Rect(boundingBox.TopLeft + new Vector(-sizeSelector, -sizeSelector), size));
                dc.DrawRectangle(SelectionInnerPen.Brush, SelectionOuterPen, new Rect(boundingBox.TopRight + new Vector(0.0, -sizeSelector), size));

                dc.DrawRectangle(SelectionInnerPen.Brush, SelectionOuterPen, new Rect(boundingBox.BottomLeft + new Vector(-sizeSelector, 0.0), size));
                dc.DrawRectangle(SelectionInnerPen.Brush, SelectionOuterPen, new Rect(boundingBox.BottomRight, size));

                if (isWidthEnoughBig)
                {
                    // Shifting by -s/2 along the edge centers the handle on the edge's midpoint.
                    dc.DrawRectangle(SelectionInnerPen.Brush, SelectionOuterPen, new Rect(boundingBox.TopCenter() + new Vector(-sizeSelector * 0.5, -sizeSelector), size));
                    dc.DrawRectangle(SelectionInnerPen.Brush, SelectionOuterPen, new Rect(boundingBox.BottomCenter() + new Vector(-sizeSelector * 0.5, 0), size));
                }

                if (isHeightEnoughBig)
                {
                    dc.DrawRectangle(SelectionInnerPen.Brush, SelectionOuterPen, new Rect(boundingBox.MiddleLeft() + new Vector(-sizeSelector, -sizeSelector * 0.5), size));
                    dc.DrawRectangle(SelectionInnerPen.Brush, SelectionOuterPen, new Rect(boundingBox.MiddleRight() + new Vector(0.0, -sizeSelector * 0.5), size));
                }

                dc.Pop();
                if (!rotationAngle.IsZero())
                {
                    dc.Pop();
                }
                #endregion
            }

            #region element boundaries
            // Each selected element is outlined in its own transform. The primary element uses
            // PrimarySelectionInnerPen and a locked element uses the gray stroke at the same
            // thickness, with the same clip-then-outer-pen method as the multi-selection frame.
            foreach (var el in selectionTracker.Selection)
            {
                var childBoundingBox = el.GetBounds();
                dc.PushTransform(new MatrixTransform(el.GetEffectiveRenderTransform()));
                var SelectionInnerPenToUse = el == selectionTracker.PrimarySelection ? PrimarySelectionInnerPen : SelectionInnerPen;
                if (el.IsLocked)
                {
                    SelectionInnerPenToUse = new Pen(_hlockStroke, SelectionInnerPenToUse.Thickness);
                }
                dc.PushClip(new RectangleGeometry(childBoundingBox));
                dc.DrawRectangle(null, SelectionInnerPenToUse, childBoundingBox);
                dc.Pop();
                dc.DrawRectangle(null, PrimarySelectionOuterPen, childBoundingBox);

                dc.Pop();
            }
            #endregion
        }

        /// <summary>
        /// Builds a matrix whose rows are xv and yv and whose offset is anchor + xvLength*xv +
        /// yvLength*yv. Example: xv=(1,0), yv=(0,1), anchor (10,10) and lengths 5 and 3 give an
        /// offset of (15,13).
        /// </summary>
        private Matrix CalcMatrixForSelection(Vector xv, Vector yv, Point anchor, double xvLength, double yvLength)
        {
            Matrix transform = new Matrix();
            transform.M11 = xv.X;
            transform.M12 = xv.Y;
            transform.M21 = yv.X;
            transform.M22 = yv.Y;
            var pts = xvLength * xv + yvLength * yv;
            transform.OffsetX = anchor.X + pts.X;
            transform.OffsetY = anchor.Y + pts.Y;
            return transform;
        }
    }
}

/*
 * Draws the trimap painting overlay on top of an image element. Points handed to AddPoints appear
 * as translucent discs, and a brush outline follows the pointer. The colour of both depends on the
 * behavior's Label: 0 gives the red background brush, 255 the green foreground brush, and any
 * other value the amber contour brush. The adorner repaints when busy, loading, drawing or trimap
 * settings change. Nothing is drawn while loading, when trimap use is off, or when the pointer is
 * outside the adorner layer.
 */
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Adorners
{
    public class TrimapAdorner : SkyReplacementToolAdorner<TrimapBehavior>
    {
        public static SolidColorBrush BackgroundBrush = new SolidColorBrush(Color.FromRgb(223, 0, 36)) { Opacity = 0.4 };
        public static SolidColorBrush ForegroundBrush = new SolidColorBrush(Color.FromRgb(0, 159, 61)) { Opacity = 0.4 };
        public static SolidColorBrush UnknownBrush = new SolidColorBrush(Color.FromRgb(0, 133, 199)) { Opacity = 0.4 };
        public static SolidColorBrush ContourBrush = new SolidColorBrush(Color.FromRgb(255, 185, 0)) { Opacity = 0.4 };

        private int _id = 1;

        /// <summary>
        /// Each entry pairs a disc centre with its radius, which is half the brush size given to
        /// the AddPoints call that added it.
        /// </summary>
        private List<Tuple<Point, double>> _points = new List<Tuple<Point, double>>();

        /// <summary>
        /// Behavior property names handed to the base class through RenderPropertyNames.
        /// </summary>
        private static readonly string[] RenderPropertyNamesInternal = new[] { nameof(TrimapBehavior.ZoomedBrushSize), nameof(TrimapBehavior.PointerPosition), nameof(TrimapBehavior.Label) };

        public TrimapAdorner(SkyReplacementView view, UIElement adornedElement, int id = 1)
            : base(view, adornedElement)
        {
            _id = id;

            // These are weak-event subscriptions, so the view model and settings do not keep the
            // adorner alive through them.
            PropertyChangedEventManager.AddListener(ViewModel, this, nameof(ViewModel.IsBusy));
            PropertyChangedEventManager.AddListener(ViewModel, this, nameof(ViewModel.IsDrawing));
            PropertyChangedEventManager.AddListener(ViewModel, this, nameof(SkyReplacementViewModel.IsLoading));
            PropertyChangedEventManager.AddListener(ViewModel.Document.Settings.Trimap, this, nameof(TrimapSettings.UseTrimap));
        }

        protected override void DisposeManagedResources()
        {
            PropertyChangedEventManager.RemoveListener(ViewModel, this, nameof(SkyReplacementViewModel.IsBusy));
            PropertyChangedEventManager.RemoveListener(ViewModel, this, nameof(SkyReplacementViewModel.IsDrawing));
            PropertyChangedEventManager.RemoveListener(ViewModel, this, nameof(SkyReplacementViewModel.IsLoading));
            PropertyChangedEventManager.RemoveListener(ViewModel.Document.Settings.Trimap, this, nameof(TrimapSettings.TrimapVersion));
            PropertyChangedEventManager.RemoveListener(ViewModel.Document.Settings.Trimap, this, nameof(TrimapSettings.UseTrimap));

            base.DisposeManagedResources();
        }

        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            // Matching is by property name only, so the sender is not checked; a match repaints
            // and reports the change as handled, and other names go to the base class.
            if (propertyName is nameof(ViewModel.IsBusy)
                or nameof(ViewModel.IsLoading)
                or nameof(ViewModel.IsDrawing)
                or nameof(TrimapSettings.UseTrimap)
                or nameof(TrimapSettings.TrimapVersion))
            {
                InvalidateVisual();
                return true;
            }

            return base.OnReceivePropertyChanged(sender, propertyName);
        }

        protected override string[] RenderPropertyNames => RenderPropertyNamesInternal;

        protected override void OnRender(DrawingContext dc)
        {
            if (Behavior is null || ViewModel.IsLoading || !ViewModel.Document.Settings.Trimap.UseTrimap)
                return;

            var adorner = AdornerLayer.GetAdornerLayer(AdornedElement);
            // The pointer is read relative to the adorner layer, so it is tested against the
            // layer's whole size rather than this adorner's size.
            var position = Mouse.GetPosition(adorner);
            var hitBounds = new Rect(adorner.RenderSize);

            // Do not continue if the pointer is not inside the control
            if (!hitBounds.Contains(position))
                return;

            var bounds = new Rect(RenderSize);

            // For example, a Label of 128 is neither 0 nor 255, so the contour brush is chosen.
            var brush = Behavior.Label == 0
                            ? BackgroundBrush
                            : Behavior.Label == 255
                                ? ForegroundBrush
                                : ContourBrush;

            // Draw current points
            if (_points.Count > 0)
            {
                // The frozen copy keeps only the colour, and the 0.4 opacity is pushed for the
                // whole group instead, so overlapping discs blend into one even tint rather than
                // getting darker where they overlap.
                var clipboard = new SolidColorBrush(brush.Color);
                clipboard.Freeze();

                dc.PushOpacity(0.4);
                // Clips to this adorner's own size so discs near the edge do not draw outside it.
                dc.PushClip(new RectangleGeometry(bounds));

                foreach (var point in _points)
                {
                    dc.DrawEllipse(clipboard, null, point.Item1, point.Item2, point.Item2);
                }

                // Pops the clip and then the opacity, in reverse order of the pushes; every Push
                // needs its own Pop.
                dc.Pop();
                dc.Pop();
            }

            // Draw auto brush
            if (!Behavior.PointerPosition.HasValue)
                return;

            // The radius is half the zoomed brush size, so a zoomed size of 40 draws a circle of
            // radius 20.
            DrawAutoBrush(dc, Behavior.PointerPosition.Value, Behavior.ZoomedBrushSize * 0.5, Behavior.Label, true);
        }

        public void ClearPoints()
        {
            _points.Clear();
            InvalidateVisual();
        }

        public void AddPoints(List<Int32Point> points, double brushSize)
        {
            // A brush size of 30 stores a radius of 15 with every point in this batch.
            var radius = brushSize * 0.5;

            foreach (var point in points)
            {
                _points.Add(new Tuple<Point, double>(point.AsPoint(), radius));
            }

            InvalidateVisual();
        }

        protected void DrawAutoBrush(DrawingContext dc, Point center, double radius, byte label, bool useGrayLevel = true)
        {
            var bounds = new Rect(AdornedElement.RenderSize);
            // Inflating by the radius lets the fill show while the circle still overlaps the
            // element; with radius 20, a centre at x = -10 still counts as inside.
            bounds.Inflate(radius, radius);

            // While drawing, the circle is always filled; otherwise it is filled only inside the
            // inflated bounds and when the view model is not busy.
            var fill = ViewModel.IsDrawing || (bounds.Contains(center) && !ViewModel.IsBusy);

            #region Draw inner ellipse

            var shadowPen = WhitePenShadow;
            var pen = WhitePen;
            var brush = label switch
            {
                255 => ForegroundBrush,
                0 => BackgroundBrush,
                _ => ContourBrush
            };

            var geometry = new EllipseGeometry(center, radius, radius);
            geometry.Freeze();

            // The shadow pen draws first with the optional fill, and the white pen then traces the
            // same circle on top of it.
            dc.DrawGeometry(fill ? brush : null, shadowPen, geometry);
            dc.DrawGeometry(null, pen, geometry);

            #endregion
        }
    }
}

/*
 * Contract between a ScrollView, held in the settable ScrollOwner, and the content it scrolls and
 * zooms, using WPF geometry types. The offsets, viewport size, zoomed extent and zoom factor are
 * read-only here, and the Line, Page, MouseWheel, Set...Offset and Zoom methods take the requests
 * that move them. Zoom limits come in two settable pairs: one general pair and one pair for fit
 * operations.
 */
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public interface IScrollAndZoomInfo
    {
        ScrollView ScrollOwner { get; set; }
        bool CanHorizontallyScroll { get; set; }
        bool CanVerticallyScroll { get; set; }

        double HorizontalOffset { get; }
        double VerticalOffset { get; }

        double ViewportHeight { get; }
        double ViewportWidth { get; }

        double ZoomedExtentHeight { get; }
        double ZoomedExtentWidth { get; }

        double ZoomFactor { get; }

        void LineDown();
        void LineLeft();
        void LineRight();
        void LineUp();

        /// <summary>
        /// Takes a Visual and a Rect and returns a Rect, with the same shape as WPF's
        /// IScrollInfo.MakeVisible.
        /// </summary>
        Rect MakeVisible(Visual visual, Rect rectangle);

        void MouseWheelDown();

        void MouseWheelLeft();

        void MouseWheelRight();

        void MouseWheelUp();

        void PageDown();

        void PageLeft();

        void PageRight();

        void PageUp();

        void SetHorizontalOffset(double offset);
        void SetVerticalOffset(double offset);
        void ZoomToFactor(double offset);

        void ZoomToFit();
        void ZoomToFill();
        void ZoomToFitRectangle(Rect rect);

        void MouseWheelZoom(double zoomChange, Point mousePoint);
        /// <summary>
        /// Returns a bool and takes the point to hold fixed, along with the CoordinateSpace that
        /// point is expressed in.
        /// </summary>
        bool ZoomAroundFixedPoint(double zoomValue, ZoomValueAction action, Point fixedPoint, CoordinateSpace coordinateSpace);
        void ChangeView(double offsetX, double offsetY, double zoomFactor);
        void SyncView(ZoomState zoomState, double offsetX, double offsetY, double zoomFactor);
        double MinZoomFactor { get; set; }
        double MaxZoomFactor { get; set; }
        double FitMinZoomFactor  { get; set; }
        double FitMaxZoomFactor  { get; set; }
        bool CanScrollOutsideBounds { get; set; }
        ZoomMode ZoomMode { get; set; }
        ZoomState ZoomState { get; set; }
        Thickness ViewportMargin { get; set; }
    }
}

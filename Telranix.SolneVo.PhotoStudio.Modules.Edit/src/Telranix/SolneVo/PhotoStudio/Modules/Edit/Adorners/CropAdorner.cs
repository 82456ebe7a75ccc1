using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.Imaging.Crop;
using Telranix.SolneVo.PhotoStudio.Core.Adorners;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Adorners;

/// <summary>
/// Adorner for the crop tool. It draws the image clipped to the crop rect, dims the rest of the
/// rotated image, and adds the frame, the marks, the thirds guides, the size label and the
/// straightening line.
/// </summary>
public class CropAdorner : EditAdorner
{
    private CropBehavior cropBehavior;
    public CropAdorner(EditView view, UIElement adornedElement) : base(view, adornedElement)
    {
        // The adorner only draws, so mouse input passes through to the element and the tool below.
        base.IsHitTestVisible = false;
        CropBehavior = base.ActiveToolBehavior as CropBehavior;
    }

    protected override void OnActiveToolBehaviorChanged(PhotoStudioToolBehavior toolBehavior)
    {
        CropBehavior = toolBehavior as CropBehavior;
    }

    public CropBehavior CropBehavior
    {
        get
        {
            return cropBehavior;
        }
        set
        {
            // Stop listening to the old behavior before swapping, so it cannot keep raising
            // redraws on this adorner.
            if (cropBehavior != null)
            {
                DetachBehaviorListeners();
            }
            cropBehavior = value;
            if (cropBehavior != null)
            {
                AttachBehaviorListeners();
            }
            // Redraw even when the value is null, so an old crop overlay does not stay on screen
            // after the tool changes.
            base.InvalidateVisual();
        }
    }

    private void AttachBehaviorListeners()
    {
        // Weak listeners, so the behavior does not keep this adorner alive. Every property named
        // here must also be removed in DetachBehaviorListeners.
        PropertyChangedEventManager.AddListener(CropBehavior, this, "Angle");
        PropertyChangedEventManager.AddListener(CropBehavior, this, "CropRect");
        PropertyChangedEventManager.AddListener(CropBehavior, this, "RotateFlip");
        PropertyChangedEventManager.AddListener(CropBehavior, this, "IsStraightening");
        PropertyChangedEventManager.AddListener(CropBehavior, this, "DragStartPosition");
        PropertyChangedEventManager.AddListener(CropBehavior, this, "DragCurrentPosition");
    }

    private void DetachBehaviorListeners()
    {
        PropertyChangedEventManager.RemoveListener(CropBehavior, this, "Angle");
        PropertyChangedEventManager.RemoveListener(CropBehavior, this, "CropRect");
        PropertyChangedEventManager.RemoveListener(CropBehavior, this, "RotateFlip");
        PropertyChangedEventManager.RemoveListener(CropBehavior, this, "IsStraightening");
        PropertyChangedEventManager.RemoveListener(CropBehavior, this, "DragStartPosition");
        PropertyChangedEventManager.RemoveListener(CropBehavior, this, "DragCurrentPosition");
    }

    protected override bool OnReceivePropertyChanged(object sender, string propertyName)
    {
        // Any notification the base does not handle counts as a crop change and redraws. It always
        // returns true.
        if (!base.OnReceivePropertyChanged(sender, propertyName))
        {
            base.InvalidateVisual();
            return true;
        }
        else
        {
            return true;
        }
    }

    protected override void OnRender(DrawingContext dc)
    {
        if (CropBehavior == null)
        {
            return;
        }
        CropHelper2 cropHelper = CropBehavior.cropHelper;
        IppMemoryBitmap cropImage = CropBehavior.CropImage;
        Rect imageRect = cropHelper.ImageRect;
        Rect cropRect = cropHelper.CropRect;
        Rect rect2 = cropHelper.RotatedImageRect;
        Matrix rotationMatrix = cropHelper.RotationMatrix;
        Matrix orientationMatrix = cropHelper.OrientationMatrix;
        // The orientation transform stays pushed through the frame and guides and is popped just
        // before the size label. The label is placed from already transformed coordinates.
        dc.PushTransform(new MatrixTransform(orientationMatrix));
        // The clip is in oriented space but outside the rotation, so the crop box stays
        // axis-aligned while the image turns under it.
        dc.PushClip(new RectangleGeometry(cropRect));
        dc.PushTransform(new MatrixTransform(rotationMatrix));
        dc.DrawRectangle(new ImageBrush(cropImage), null, imageRect);
        dc.Pop();
        dc.Pop();
        // This covers the rotated image area minus the crop rect, and only this area gets the
        // half-opacity copy. It dims without drawing twice over the sharp part.
        dc.PushClip(Geometry.Combine(new RectangleGeometry(rect2), new RectangleGeometry(cropRect), GeometryCombineMode.Exclude, null));
        dc.PushTransform(new MatrixTransform(rotationMatrix));
        DrawingContext drawingContext = dc;
        ImageBrush imageBrush = new ImageBrush(cropImage);
        imageBrush.Opacity = 0.5;
        drawingContext.DrawRectangle(imageBrush, null, imageRect);
        dc.Pop();
        dc.Pop();
        // The sizes scale with InvZoomFactor, so at any zoom the marks are 3 screen units thick
        // and 12 long.
        Geometry geometry = CreateCornerMarksGeometry(cropRect, base.InvZoomFactor * 3.0, base.InvZoomFactor * 12.0);
        Geometry geometry2 = CreateGuideGeometry(cropRect, CropGuideType.Thirds);
        // All shadow strokes are drawn first, and the bold white strokes go on top. The shadow
        // then shows only as an outline and never covers another element's white.
        if (geometry != null && !geometry.IsEmpty())
        {
            dc.DrawGeometry(null, base.WhitePenShadow, geometry);
        }
        dc.DrawRectangle(null, base.WhitePenShadow, cropRect);
        if (geometry2 != null && !geometry2.IsEmpty())
        {
            // The guides are drawn at a third of full opacity so they stay lighter than the frame.
            dc.PushOpacity(1.0 / 3.0);
            dc.DrawGeometry(null, base.WhitePenShadow, geometry2);
            dc.Pop();
        }
        if (geometry != null && !geometry.IsEmpty())
        {
            dc.DrawGeometry(Brushes.White, base.BoldWhitePen, geometry);
        }
        dc.DrawRectangle(null, base.BoldWhitePen, cropRect);
        if (geometry2 != null && !geometry2.IsEmpty())
        {
            dc.PushOpacity(1.0 / 3.0);
            dc.DrawGeometry(null, base.WhitePen, geometry2);
            dc.Pop();
        }
        dc.Pop();
        // The crop rect is mapped through orientation only, so a 90° turn swaps the width and
        // height shown.
        Rect rect3 = orientationMatrix.Transform(cropRect);
        // The return value is discarded, so rect3 keeps its fractional size. The F0 format below
        // does the visible rounding.
        rect3.AsInt32RectRound();
        // A crop with zero height gets no label.
        if (rect3.Height > 0.0)
        {
            // For example, 4000 × 3000 gives 12000000 / 1000000 = 12.0 MP. Crops under 0.1 MP show
            // only the pixel size.
            double num = rect3.Width * rect3.Height / 1000000.0;
            string text = $"{rect3.Width:F0} × {rect3.Height:F0} px";
            if (num >= 0.1)
            {
                text += $" ({num:F1} MP)";
            }
            double num2 = 14.0 * base.InvZoomFactor;
            FormattedText formattedText = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Arial"), num2, Brushes.Black);
            FormattedText formattedText2 = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Arial"), num2, Brushes.White);
            // The black copy sits one screen unit lower than the white copy, so it shows as a drop
            // shadow above the crop's top-left corner.
            dc.DrawText(formattedText, rect3.TopLeft + new Vector(0.0, -formattedText.Height - 3.0 * base.InvZoomFactor));
            dc.DrawText(formattedText2, rect3.TopLeft + new Vector(0.0, -formattedText2.Height - 4.0 * base.InvZoomFactor));
        }
        // The reference line needs straightening mode and both drag points to be set.
        if (!CropBehavior.IsStraightening || !CropBehavior.DragStartPosition.HasValue || !CropBehavior.DragCurrentPosition.HasValue)
        {
            return;
        }
        Point point = CropBehavior.DragStartPosition.Value;
        Point point2 = CropBehavior.DragCurrentPosition.Value;
        // Nothing is drawn until the pointer moves away from the start point.
        if (!point.IsClose(point2))
        {
            base.DrawLine(dc, point, point2, AdornerBase.CommonStates.Showed);
            base.DrawHandle(dc, point, AdornerBase.CommonStates.Previous);
            base.DrawHandle(dc, point2, AdornerBase.CommonStates.Next);
        }
    }
    /// <summary>
    /// Builds closed, filled L shapes at the four corners, with thickness e pointing outward. Each
    /// arm is f long, capped at half the side. Edge tabs at the side midpoints are added when there
    /// is room.
    /// </summary>
    internal static Geometry CreateCornerMarksGeometry(Rect b, double e, double f)
    {
        StreamGeometry streamGeometry = new StreamGeometry();
        double num = System.Math.Min(f, b.Width * 0.5);
        double num2 = System.Math.Min(f, b.Height * 0.5);
        // The half-length of an edge tab is the average of f and e. With e=3 and f=12 it is 7.5,
        // so a tab is 15 long.
        double num3 = (f + e) * 0.5;
        using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
        {
            streamGeometryContext.BeginFigure(b.TopLeft, isFilled: true, isClosed: true);
            streamGeometryContext.LineTo(b.TopLeft + new Vector(0.0, num2), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.TopLeft + new Vector(0.0 - e, num2), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.TopLeft + new Vector(0.0 - e, 0.0 - e), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.TopLeft + new Vector(num, 0.0 - e), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.TopLeft + new Vector(num, 0.0), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.BeginFigure(b.TopRight, isFilled: true, isClosed: true);
            streamGeometryContext.LineTo(b.TopRight + new Vector(0.0 - num, 0.0), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.TopRight + new Vector(0.0 - num, 0.0 - e), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.TopRight + new Vector(e, 0.0 - e), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.TopRight + new Vector(e, num2), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.TopRight + new Vector(0.0, num2), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.BeginFigure(b.BottomRight, isFilled: true, isClosed: true);
            streamGeometryContext.LineTo(b.BottomRight + new Vector(0.0, 0.0 - num2), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.BottomRight + new Vector(e, 0.0 - num2), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.BottomRight + new Vector(e, e), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.BottomRight + new Vector(0.0 - num, e), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.BottomRight + new Vector(0.0 - num, 0.0), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.BeginFigure(b.BottomLeft, isFilled: true, isClosed: true);
            streamGeometryContext.LineTo(b.BottomLeft + new Vector(num, 0.0), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.BottomLeft + new Vector(num, e), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.BottomLeft + new Vector(0.0 - e, e), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.BottomLeft + new Vector(0.0 - e, 0.0 - num2), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(b.BottomLeft + new Vector(0.0, 0.0 - num2), isStroked: true, isSmoothJoin: false);
            // The side tabs are added only if the space between the top and bottom corner arms is
            // longer than the half-tab. Otherwise they would overlap the corner marks.
            if (num3 < b.Height - num2 - num2)
            {
                streamGeometryContext.BeginFigure(b.MiddleRight() + new Vector(0.0, num3), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(b.MiddleRight() + new Vector(0.0, 0.0 - num3), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(b.MiddleRight() + new Vector(e, 0.0 - num3), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(b.MiddleRight() + new Vector(e, num3), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.BeginFigure(b.MiddleLeft() + new Vector(0.0, 0.0 - num3), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(b.MiddleLeft() + new Vector(0.0, num3), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(b.MiddleLeft() + new Vector(0.0 - e, num3), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(b.MiddleLeft() + new Vector(0.0 - e, 0.0 - num3), isStroked: true, isSmoothJoin: false);
            }
            // The same test for the top and bottom tabs, using the space left between the left and
            // right corner arms.
            if (num3 < b.Width - num - num)
            {
                streamGeometryContext.BeginFigure(b.TopCenter() + new Vector(0.0 - num3, 0.0), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(b.TopCenter() + new Vector(0.0 - num3, 0.0 - e), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(b.TopCenter() + new Vector(num3, 0.0 - e), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(b.TopCenter() + new Vector(num3, 0.0), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.BeginFigure(b.BottomCenter() + new Vector(0.0 - num3, 0.0), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(b.BottomCenter() + new Vector(num3, 0.0), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(b.BottomCenter() + new Vector(num3, e), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(b.BottomCenter() + new Vector(0.0 - num3, e), isStroked: true, isSmoothJoin: false);
            }
        }
        // It is frozen so the geometry can be shared and drawn without change tracking.
        streamGeometry.Freeze();
        return streamGeometry;
    }
    internal static Geometry CreateGuideGeometry(Rect b, CropGuideType e)
    {
        // Zero is treated as no guides, and an empty geometry is returned. Any other value that is
        // not Thirds gives an empty but frozen StreamGeometry.
        if (e != 0)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
            {
                if (e == CropGuideType.Thirds)
                {
                    streamGeometryContext.BeginFigure(b.RelativePoint(1.0 / 3.0, 0.0), isFilled: false, isClosed: false);
                    streamGeometryContext.LineTo(b.RelativePoint(1.0 / 3.0, 1.0), isStroked: true, isSmoothJoin: false);
                    streamGeometryContext.BeginFigure(b.RelativePoint(2.0 / 3.0, 0.0), isFilled: false, isClosed: false);
                    streamGeometryContext.LineTo(b.RelativePoint(2.0 / 3.0, 1.0), isStroked: true, isSmoothJoin: false);
                    streamGeometryContext.BeginFigure(b.RelativePoint(0.0, 1.0 / 3.0), isFilled: false, isClosed: false);
                    streamGeometryContext.LineTo(b.RelativePoint(1.0, 1.0 / 3.0), isStroked: true, isSmoothJoin: false);
                    streamGeometryContext.BeginFigure(b.RelativePoint(0.0, 2.0 / 3.0), isFilled: false, isClosed: false);
                    streamGeometryContext.LineTo(b.RelativePoint(1.0, 2.0 / 3.0), isStroked: true, isSmoothJoin: false);
                }
            }
            streamGeometry.Freeze();
            return streamGeometry;
        }
        return Geometry.Empty;
    }
}

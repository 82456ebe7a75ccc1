/*
 * Draws the crop tool's on-canvas preview over the edited image. The adorner tracks the active
 * CropBehavior, listens through weak events for six of its properties and repaints whenever one of
 * them changes. Each render reads the geometry from the behavior's cropHelper and draws the kept
 * area at full opacity and the cut-away area at half opacity. It then adds the crop frame, corner
 * and edge marks, rule-of-thirds guides and a size label. While straightening, it also draws the
 * dragged reference line. The two static geometry builders are also reachable from elsewhere in
 * the assembly.
 */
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
/// Adorner that only paints, tied to whichever CropBehavior is active. It draws nothing while no
/// crop behavior is set.
/// </summary>
public class CropAdorner : EditAdorner
{
    /// <summary>
    /// Backing field for CropBehavior. Always assign it through the property so that listeners are
    /// moved to the new behavior.
    /// </summary>
    private CropBehavior cropBehavior;
    public CropAdorner(EditView view, UIElement adornedElement) : base(view, adornedElement)
    {
        // Mouse input passes through to the element underneath, because the crop tool's behavior
        // handles it.
        base.IsHitTestVisible = false;
        // Picks up a crop tool that is already active. If the active tool is not a CropBehavior,
        // this is null and OnRender returns at once.
        CropBehavior = base.ActiveToolBehavior as CropBehavior;
    }

    protected override void OnActiveToolBehaviorChanged(PhotoStudioToolBehavior toolBehavior)
    {
        // Switching to any tool that is not a crop tool sets this to null, which detaches the
        // listeners and clears the drawing.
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
            // Detach must run before the field is replaced, because DetachBehaviorListeners reads
            // the CropBehavior property. Run afterwards, it would unhook the new behavior instead
            // of the old one.
            if (cropBehavior != null)
            {
                DetachBehaviorListeners();
            }
            cropBehavior = value;
            if (cropBehavior != null)
            {
                AttachBehaviorListeners();
            }
            // Repaints on every assignment, including null, so a stale crop frame never remains on
            // screen.
            base.InvalidateVisual();
        }
    }

    private void AttachBehaviorListeners()
    {
        // The weak-event manager does not let the behavior keep this adorner alive. Only these six
        // property names reach OnReceivePropertyChanged, so a new property that affects drawing
        // must be added here and in DetachBehaviorListeners.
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
        // Repaints only when the base class did not handle the notification. Both branches report
        // the event as handled.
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

    /// <summary>
    /// The draw order matters. The image layers go first, then shadow strokes with white strokes on
    /// top, all inside the orientation transform. The label is drawn after that transform is
    /// popped.
    /// </summary>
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
        Rect rotatedImageRect = cropHelper.RotatedImageRect;
        Matrix rotationMatrix = cropHelper.RotationMatrix;
        Matrix orientationMatrix = cropHelper.OrientationMatrix;
        // The orientation transform wraps everything up to the Pop after the guides, so the crop
        // frame and marks follow the image's rotate or flip state.
        dc.PushTransform(new MatrixTransform(orientationMatrix));
        // The clip is pushed before the rotation, so it stays an axis-aligned crop rectangle while
        // the image inside it is drawn rotated.
        dc.PushClip(new RectangleGeometry(cropRect));
        dc.PushTransform(new MatrixTransform(rotationMatrix));
        // The full image is drawn rotated, but only the part inside cropRect shows at full
        // opacity.
        dc.DrawRectangle(new ImageBrush(cropImage), null, imageRect);
        dc.Pop();
        dc.Pop();
        // The second clip is the rotated image bounds minus the crop rectangle. This draws the
        // dimmed surround without drawing over the full-opacity area again.
        dc.PushClip(Geometry.Combine(new RectangleGeometry(rotatedImageRect), new RectangleGeometry(cropRect), GeometryCombineMode.Exclude, null));
        dc.PushTransform(new MatrixTransform(rotationMatrix));
        ImageBrush imageBrush = new ImageBrush(cropImage);
        imageBrush.Opacity = 0.5;
        dc.DrawRectangle(imageBrush, null, imageRect);
        dc.Pop();
        dc.Pop();
        // Thickness and arm length are multiplied by InvZoomFactor, so the marks keep one size as
        // the artboard zoom changes.
        Geometry cornerMarks = CreateCornerMarksGeometry(cropRect, base.InvZoomFactor * 3.0, base.InvZoomFactor * 12.0);
        Geometry guides = CreateGuideGeometry(cropRect, CropGuideType.Thirds);
        if (cornerMarks != null && !cornerMarks.IsEmpty())
        {
            // The shadow pass comes first, so the bold white strokes drawn afterwards sit on top
            // of it.
            dc.DrawGeometry(null, base.WhitePenShadow, cornerMarks);
        }
        dc.DrawRectangle(null, base.WhitePenShadow, cropRect);
        if (guides != null && !guides.IsEmpty())
        {
            // The guides are drawn at one-third opacity, so they stay fainter than the frame.
            dc.PushOpacity(1.0 / 3.0);
            dc.DrawGeometry(null, base.WhitePenShadow, guides);
            dc.Pop();
        }
        if (cornerMarks != null && !cornerMarks.IsEmpty())
        {
            dc.DrawGeometry(Brushes.White, base.BoldWhitePen, cornerMarks);
        }
        dc.DrawRectangle(null, base.BoldWhitePen, cropRect);
        if (guides != null && !guides.IsEmpty())
        {
            dc.PushOpacity(1.0 / 3.0);
            dc.DrawGeometry(null, base.WhitePen, guides);
            dc.Pop();
        }
        // Pops the orientation transform pushed at the start. The label that follows is placed
        // with explicit coordinates instead.
        dc.Pop();
        // Maps the crop rectangle through the orientation matrix by hand, because that transform
        // is no longer pushed. The result gives both the label position and the displayed width
        // and height.
        Rect labelRect = orientationMatrix.Transform(cropRect);
        // The return value is discarded, so labelRect keeps its fractional size. The F0 format below
        // does the visible rounding.
        labelRect.AsInt32RectRound();
        if (labelRect.Height > 0.0)
        {
            // For a 4000 × 3000 crop, this gives 12,000,000 / 1,000,000 = 12, and the label reads
            // "4000 × 3000 px (12.0 MP)". A 300 × 300 crop gives 0.09, so the MP suffix is left
            // off.
            double megapixels = labelRect.Width * labelRect.Height / 1000000.0;
            string label = $"{labelRect.Width:F0} × {labelRect.Height:F0} px";
            if (megapixels >= 0.1)
            {
                label += $" ({megapixels:F1} MP)";
            }
            double fontSize = 14.0 * base.InvZoomFactor;
            FormattedText shadowText = new FormattedText(label, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Arial"), fontSize, Brushes.Black);
            FormattedText labelText = new FormattedText(label, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Arial"), fontSize, Brushes.White);
            // The black copy sits one zoom-scaled unit lower than the white copy drawn next, which
            // gives the label a drop shadow just above the crop frame.
            dc.DrawText(shadowText, labelRect.TopLeft + new Vector(0.0, -shadowText.Height - 3.0 * base.InvZoomFactor));
            dc.DrawText(labelText, labelRect.TopLeft + new Vector(0.0, -labelText.Height - 4.0 * base.InvZoomFactor));
        }
        // The straightening line is drawn only while straightening and only after both drag points
        // have been recorded.
        if (!CropBehavior.IsStraightening || !CropBehavior.DragStartPosition.HasValue || !CropBehavior.DragCurrentPosition.HasValue)
        {
            return;
        }
        Point dragStart = CropBehavior.DragStartPosition.Value;
        Point dragCurrent = CropBehavior.DragCurrentPosition.Value;
        // Nothing is drawn until the pointer has moved away from the start point, so a plain click
        // shows no line or handles.
        if (!dragStart.IsClose(dragCurrent))
        {
            base.DrawLine(dc, dragStart, dragCurrent, AdornerBase.CommonStates.Showed);
            base.DrawHandle(dc, dragStart, AdornerBase.CommonStates.Previous);
            base.DrawHandle(dc, dragCurrent, AdornerBase.CommonStates.Next);
        }
    }
    /// <summary>
    /// Builds closed, filled L shapes at the four corners, with thickness pointing outward. Each
    /// arm is armLength long, capped at half the side. Edge tabs at the side midpoints are added
    /// when there is room.
    /// </summary>
    internal static Geometry CreateCornerMarksGeometry(Rect rect, double thickness, double armLength)
    {
        StreamGeometry streamGeometry = new StreamGeometry();
        // Each arm is capped at half the side. For a crop 16 wide with armLength 12, horizontalArm
        // becomes 8, so the arms from the two top corners meet at the midpoint and do not overlap.
        double horizontalArm = System.Math.Min(armLength, rect.Width * 0.5);
        double verticalArm = System.Math.Min(armLength, rect.Height * 0.5);
        // The half-length of an edge tab is the average of armLength and thickness. With thickness=3
        // and armLength=12 it is 7.5, so a tab is 15 long.
        double tabHalfLength = (armLength + thickness) * 0.5;
        using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
        {
            // Each corner is one closed six-point figure. It runs along the rectangle edge, steps
            // out by thickness, goes around the outside of the corner and comes back, so the L
            // lies fully outside the crop area.
            streamGeometryContext.BeginFigure(rect.TopLeft, isFilled: true, isClosed: true);
            streamGeometryContext.LineTo(rect.TopLeft + new Vector(0.0, verticalArm), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.TopLeft + new Vector(0.0 - thickness, verticalArm), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.TopLeft + new Vector(0.0 - thickness, 0.0 - thickness), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.TopLeft + new Vector(horizontalArm, 0.0 - thickness), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.TopLeft + new Vector(horizontalArm, 0.0), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.BeginFigure(rect.TopRight, isFilled: true, isClosed: true);
            streamGeometryContext.LineTo(rect.TopRight + new Vector(0.0 - horizontalArm, 0.0), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.TopRight + new Vector(0.0 - horizontalArm, 0.0 - thickness), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.TopRight + new Vector(thickness, 0.0 - thickness), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.TopRight + new Vector(thickness, verticalArm), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.TopRight + new Vector(0.0, verticalArm), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.BeginFigure(rect.BottomRight, isFilled: true, isClosed: true);
            streamGeometryContext.LineTo(rect.BottomRight + new Vector(0.0, 0.0 - verticalArm), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.BottomRight + new Vector(thickness, 0.0 - verticalArm), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.BottomRight + new Vector(thickness, thickness), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.BottomRight + new Vector(0.0 - horizontalArm, thickness), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.BottomRight + new Vector(0.0 - horizontalArm, 0.0), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.BeginFigure(rect.BottomLeft, isFilled: true, isClosed: true);
            streamGeometryContext.LineTo(rect.BottomLeft + new Vector(horizontalArm, 0.0), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.BottomLeft + new Vector(horizontalArm, thickness), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.BottomLeft + new Vector(0.0 - thickness, thickness), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.BottomLeft + new Vector(0.0 - thickness, 0.0 - verticalArm), isStroked: true, isSmoothJoin: false);
            streamGeometryContext.LineTo(rect.BottomLeft + new Vector(0.0, 0.0 - verticalArm), isStroked: true, isSmoothJoin: false);
            // The left and right tabs are added only when tabHalfLength is less than the height
            // left between the two vertical arms. With height 100, the arms are 12 each and 76 is
            // left, so the tabs appear. With height 30, only 6 is left, so they are left out.
            if (tabHalfLength < rect.Height - verticalArm - verticalArm)
            {
                // Each tab is a closed rectangle, thickness deep and 2 × tabHalfLength long,
                // centred on the side's midpoint and lying outside the edge.
                streamGeometryContext.BeginFigure(rect.MiddleRight() + new Vector(0.0, tabHalfLength), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(rect.MiddleRight() + new Vector(0.0, 0.0 - tabHalfLength), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(rect.MiddleRight() + new Vector(thickness, 0.0 - tabHalfLength), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(rect.MiddleRight() + new Vector(thickness, tabHalfLength), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.BeginFigure(rect.MiddleLeft() + new Vector(0.0, 0.0 - tabHalfLength), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(rect.MiddleLeft() + new Vector(0.0, tabHalfLength), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(rect.MiddleLeft() + new Vector(0.0 - thickness, tabHalfLength), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(rect.MiddleLeft() + new Vector(0.0 - thickness, 0.0 - tabHalfLength), isStroked: true, isSmoothJoin: false);
            }
            // The same test runs along the width and decides whether the top and bottom tabs are
            // added.
            if (tabHalfLength < rect.Width - horizontalArm - horizontalArm)
            {
                streamGeometryContext.BeginFigure(rect.TopCenter() + new Vector(0.0 - tabHalfLength, 0.0), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(rect.TopCenter() + new Vector(0.0 - tabHalfLength, 0.0 - thickness), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(rect.TopCenter() + new Vector(tabHalfLength, 0.0 - thickness), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(rect.TopCenter() + new Vector(tabHalfLength, 0.0), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.BeginFigure(rect.BottomCenter() + new Vector(0.0 - tabHalfLength, 0.0), isFilled: true, isClosed: true);
                streamGeometryContext.LineTo(rect.BottomCenter() + new Vector(tabHalfLength, 0.0), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(rect.BottomCenter() + new Vector(tabHalfLength, thickness), isStroked: true, isSmoothJoin: false);
                streamGeometryContext.LineTo(rect.BottomCenter() + new Vector(0.0 - tabHalfLength, thickness), isStroked: true, isSmoothJoin: false);
            }
        }
        // The geometry is frozen after building, so it cannot be changed later and can be shared
        // with the renderer.
        streamGeometry.Freeze();
        return streamGeometry;
    }
    internal static Geometry CreateGuideGeometry(Rect rect, CropGuideType guideType)
    {
        // None is treated as no guides, and an empty geometry is returned. Any other value that is
        // not Thirds gives an empty but frozen StreamGeometry.
        if (guideType != CropGuideType.None)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
            {
                if (guideType == CropGuideType.Thirds)
                {
                    // Draws two vertical lines at one third and two thirds of the width, each
                    // spanning the full height. The two horizontal lines follow at the same
                    // fractions of the height.
                    streamGeometryContext.BeginFigure(rect.RelativePoint(1.0 / 3.0, 0.0), isFilled: false, isClosed: false);
                    streamGeometryContext.LineTo(rect.RelativePoint(1.0 / 3.0, 1.0), isStroked: true, isSmoothJoin: false);
                    streamGeometryContext.BeginFigure(rect.RelativePoint(2.0 / 3.0, 0.0), isFilled: false, isClosed: false);
                    streamGeometryContext.LineTo(rect.RelativePoint(2.0 / 3.0, 1.0), isStroked: true, isSmoothJoin: false);
                    streamGeometryContext.BeginFigure(rect.RelativePoint(0.0, 1.0 / 3.0), isFilled: false, isClosed: false);
                    streamGeometryContext.LineTo(rect.RelativePoint(1.0, 1.0 / 3.0), isStroked: true, isSmoothJoin: false);
                    streamGeometryContext.BeginFigure(rect.RelativePoint(0.0, 2.0 / 3.0), isFilled: false, isClosed: false);
                    streamGeometryContext.LineTo(rect.RelativePoint(1.0, 2.0 / 3.0), isStroked: true, isSmoothJoin: false);
                }
            }
            streamGeometry.Freeze();
            return streamGeometry;
        }
        return Geometry.Empty;
    }
}

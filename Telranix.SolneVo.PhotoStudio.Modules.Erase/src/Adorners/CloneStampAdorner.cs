/*
 * Draws the clone stamp cursor. It shows a plain brush circle until a source is chosen or while
 * the source is being picked. After that it adds a crosshair at the source point and a preview of
 * the source pixels clipped to the brush. The source point is the stored Source until an Offset
 * exists, and the pointer plus that Offset after. The outline is drawn with the shadow pen before
 * the preview and with the white pen after it, so the outline sits on top of the image.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;


namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Adorners;

public class CloneStampAdorner : EraseToolAdorner<CloneStampBehavior>
{
    #region Constructor

    public CloneStampAdorner(EraseView view, UIElement adornedElement)
        : base(view, adornedElement)
    {
    }

    #endregion

    #region Overriden Methods

    protected static string[] s_renderPropertyNames = {
        nameof(CloneStampBehavior.PointerPosition),
        nameof(CloneStampBehavior.ZoomedBrushSize),
        nameof(CloneStampBehavior.IsCloning),
        nameof(CloneStampBehavior.SelectSource)
    };

    protected override string[] RenderPropertyNames => s_renderPropertyNames;

    protected override void OnRender(DrawingContext dc)
    {
        if (Behavior == null || !Behavior.PointerPosition.HasValue)
        {
            return;
        }

        var radius = Behavior.ZoomedBrushSize * 0.5;
        var brushPosition = Behavior.PointerPosition.Value;

        // Without a source, or while picking one, only the ordinary brush circle is shown.
        if (Behavior.IsSourceSelected == false || Behavior.SelectSource)
        {
            DrawBrushCircle(dc, Behavior.PointerPosition.Value, radius, SelectionCombineMode.New);
            return;
        }
        else
        {
            var geo = new PathGeometry();
            geo.AddGeometry(new EllipseGeometry(brushPosition, radius, radius));

            var sourcePosition = brushPosition;

            // The crosshair arm length is divided by the zoom factor; e.g. at ZoomFactor 2 each
            // arm is 5 units long.
            var crossSize = 10.0 / ZoomFactor;
            // Before an offset exists, the crosshair marks the stored source point itself.
            if (Behavior.Source.HasValue && Behavior.Offset == null)
            {
                // Translate system from brush to source
                sourcePosition = Behavior.Source.Value.AsPoint();
                geo.AddGeometry(new LineGeometry(new Point(sourcePosition.X, sourcePosition.Y - crossSize),
                    new Point(sourcePosition.X, sourcePosition.Y + crossSize)));
                geo.AddGeometry(new LineGeometry(new Point(sourcePosition.X - crossSize, sourcePosition.Y),
                    new Point(sourcePosition.X + crossSize, sourcePosition.Y)));
            }
            else if (Behavior.Offset.HasValue)
            {
                // Translate system from source to brush
                sourcePosition = new Point(
                    Behavior.PointerPosition.Value.X + Behavior.Offset.Value.AsPoint().X,
                    Behavior.PointerPosition.Value.Y + Behavior.Offset.Value.AsPoint().Y);
                // With an offset, the crosshair follows the pointer at that fixed distance.
                geo.AddGeometry(new LineGeometry(new Point(sourcePosition.X, sourcePosition.Y - crossSize),
                    new Point(sourcePosition.X, sourcePosition.Y + crossSize)));
                geo.AddGeometry(new LineGeometry(new Point(sourcePosition.X - crossSize, sourcePosition.Y),
                    new Point(sourcePosition.X + crossSize, sourcePosition.Y)));
            }
            else
            {
                // Translate system from source to brush
                sourcePosition = Behavior.PointerPosition.Value;
            }

            geo.Freeze();
            // Shadow pass of the outline; the white pass at the end is drawn after the preview.
            dc.DrawGeometry(null, WhitePenShadow, geo);

            // The preview is shown only when not cloning and a source bitmap is available.
            if (Behavior.Source.HasValue && !Behavior.IsCloning && Behavior.SourceBitmap != null &&
                Behavior.PointerPosition.HasValue)
            {
                var bounds = Behavior.SourceBitmap.Bounds();

                var brushP = Behavior.PointerPosition.Value.AsInt32Point();
                // A zero offset is only a default; sp below uses off only when Offset has a value.
                var off = Behavior.Offset ?? new Int32Point(0, 0);

                // Softness is 1 - Hardness * 0.97, so Hardness 1 gives 0.03 and Hardness 0 gives
                // 1.
                var actualBrushSize = BrushBuilder.GetActualBrushSize(Behavior.ZoomedBrushSize,
                    1 - Behavior.Hardness * 0.97);
                var arrowSize = new Int32Rect(0, 0, actualBrushSize, actualBrushSize);
                // Despite its name, this is the top-left corner of the brush square; e.g. pointer
                // (100,100) with size 20 gives (90,90).
                var center = new Int32Point(brushP.X - actualBrushSize / 2, brushP.Y - actualBrushSize / 2);
                // Top-left of the source square: centred on Source when there is no offset,
                // otherwise the brush square shifted by the offset.
                var sp = Behavior.Offset == null
                    ? new Int32Point(Behavior.Source.Value.X - actualBrushSize / 2,
                        Behavior.Source.Value.Y - actualBrushSize / 2)
                    : new Int32Point(center.X + off.X, center.Y + off.Y);
                var bp = new Int32Point(0, 0);
                var width = actualBrushSize;
                var height = actualBrushSize;

                // The ellipse clip is pushed outside the bounds check, so the pop at the end runs
                // whether or not anything is drawn.
                dc.PushClip(new EllipseGeometry(new Rect(center.X, center.Y, width, height)));

                // CheckBounds can shrink or move the two rectangles through its ref arguments to
                // fit the bitmap bounds, which are passed for both areas; when it returns false,
                // no preview is drawn.
                if (BoundsHelper.CheckBounds(ref sp, ref center, ref bp,
                        ref width, ref height, bounds, bounds, arrowSize))
                {
                    var sourceRect = new Int32Rect(sp.X, sp.Y, width, height);
                    var brushRect = new Int32Rect(center.X, center.Y, width, height);

                    var cb = new CroppedBitmap(Behavior.SourceBitmap, sourceRect);

                    // Opacity and a hardness-based opacity mask soften the preview the same way
                    // the brush would; both are popped in reverse order.
                    dc.PushOpacity(Behavior.Opacity);
                    dc.PushOpacityMask(BrushBuilder.GetOpacityMask(Behavior.ZoomedBrushSize,
                        Behavior.Hardness * 0.97, brushP.AsPoint(), 20));

                    dc.DrawImage(cb, brushRect.AsRect());

                    dc.Pop(); // opacityMask
                    dc.Pop(); // opacity
                }

                dc.Pop(); // clip
            }

            dc.DrawGeometry(null, WhitePen, geo);
        }
    }

    #endregion
}

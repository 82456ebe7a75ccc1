/*
 * Draws the on-canvas controls for the tilt-shift tool over the edited image. The gradient style
 * gets two boundary lines, two dashed inner lines, the gradient axis and three drag handles. The
 * radial style gets the circle, its feather rings and a center handle, and the wipe style gets a
 * brush cursor at the pointer. The TiltShiftBehavior setter copies the behavior's values into
 * fields and registers weak PropertyChanged listeners for fourteen property names.
 * OnReceivePropertyChanged refreshes the matching field and calls InvalidateVisual, which leads
 * WPF to run OnRender again. Switching to any other tool clears the behavior, after which nothing
 * is drawn.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Adorners;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Adorners
{
    public class TiltShiftAdorner : EditAdorner
    {
        /// <summary>
        /// Bound behavior, and the source of both the cached fields and the values OnRender reads
        /// directly.
        /// </summary>
        private TiltShiftBehavior tiltShiftBehavior;
        private Point startPoint;
        private Point endPoint;
        private double midPoint;
        /// <summary>
        /// Hides an inherited member named center; the radial handle in OnRender is placed at this
        /// cached copy.
        /// </summary>
        private new Point center;
        private double radius;
        private double feather;
        private int iterations;
        private bool isIdentity;
        private bool showMask;
        /// <summary>
        /// Null while the behavior reports no pointer position, which suppresses the wipe brush
        /// cursor.
        /// </summary>
        private Point? pointerPosition;
        private double brushSize;
        private double brushHardness;
        private bool isErase;
        TiltShiftBehavior.Action tiltShiftAction;
        TiltShiftStyle tiltShiftStyle;

        #region Constructor

        public TiltShiftAdorner(EditView view, UIElement adornedElement)
            : base(view, adornedElement)
        {
            // The adorner only draws, so hit testing is turned off and pointer input reaches the
            // element underneath.
            IsHitTestVisible = false;

            // Picks up a tilt-shift behavior that is already active when the adorner is created;
            // any other behavior type gives null through the as-cast.
            TiltShiftBehavior = ActiveToolBehavior as TiltShiftBehavior;
        }

        /// <summary>
        /// When the user switches tools, a behavior of another type becomes null through the
        /// as-cast, which unbinds the old one and leaves OnRender drawing nothing.
        /// </summary>
        protected override void OnActiveToolBehaviorChanged(PhotoStudioToolBehavior toolBehavior)
        {
            TiltShiftBehavior = toolBehavior as TiltShiftBehavior;
        }

        #endregion

        #region Public

        public TiltShiftBehavior TiltShiftBehavior
        {
            get
            {
                return tiltShiftBehavior;
            }
            set
            {
                // Unbinding must come before the assignment because UnbindClipping removes
                // listeners from whatever the property currently returns.
                if (tiltShiftBehavior != null)
                {
                    UnbindClipping();
                }

                tiltShiftBehavior = value;

                if (tiltShiftBehavior != null)
                {
                    BindClipping();
                }

                // Redraws even when the new value is null, so stale handles disappear.
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Copies every watched value first, so rendering has current state before any change
        /// notification arrives, then subscribes by property name. PropertyChangedEventManager
        /// holds the listener weakly, so the behavior does not keep the adorner alive.
        /// </summary>
        private void BindClipping()
        {
            startPoint = TiltShiftBehavior.StartPoint;
            endPoint = TiltShiftBehavior.EndPoint;
            midPoint = TiltShiftBehavior.MidPoint;
            center = TiltShiftBehavior.Center;
            radius = TiltShiftBehavior.Radius;
            feather = TiltShiftBehavior.Feather;
            tiltShiftAction = TiltShiftBehavior.CurrentAction;
            tiltShiftStyle = TiltShiftBehavior.TiltShiftStyle;
            showMask = TiltShiftBehavior.ShowMask;
            isIdentity = TiltShiftBehavior.IsIdentity;
            pointerPosition = TiltShiftBehavior.PointerPosition; 
            brushSize = TiltShiftBehavior.BrushSize;
            brushHardness = TiltShiftBehavior.BrushHardness;
            isErase = TiltShiftBehavior.IsErase;

            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "StartPoint");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "EndPoint");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "MidPoint");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "Center");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "Radius");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "Feather");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "TiltShiftStyle");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "CurrentAction");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "IsIdentity");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "ShowMask");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "PointerPosition");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "BrushSize");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "BrushHardness");
            PropertyChangedEventManager.AddListener(TiltShiftBehavior, this, "IsErase");
        }

        /// <summary>
        /// Must remove the same names BindClipping adds; a name added there but missing here would
        /// stay registered after the behavior changes.
        /// </summary>
        private void UnbindClipping()
        {
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "StartPoint");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "EndPoint");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "MidPoint");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "Center");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "Radius");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "Feather");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "TiltShiftStyle");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "CurrentAction");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "IsIdentity");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "ShowMask");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "PointerPosition");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "BrushSize");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "BrushHardness");
            PropertyChangedEventManager.RemoveListener(TiltShiftBehavior, this, "IsErase");
        }



        /// <summary>
        /// The base class gets the first chance to handle the change; otherwise the field matching
        /// propertyName is refreshed from the behavior. A name that matches none of the branches
        /// still triggers a redraw and is reported as handled.
        /// </summary>
        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            if (base.OnReceivePropertyChanged(sender, propertyName))
            {
                return true;
            }

            #region StartPoint

            if (propertyName == "StartPoint")
            {
                startPoint = TiltShiftBehavior.StartPoint;                
            }
            else if (propertyName == "PointerPosition")
            {
                pointerPosition = TiltShiftBehavior.PointerPosition;

            }
            else if (propertyName == "BrushSize")
            {
                brushSize = TiltShiftBehavior.BrushSize;

            }
            else if (propertyName == "BrushHardness")
            {
                brushHardness = TiltShiftBehavior.BrushHardness;

            }
            else if (propertyName == "IsErase")
            {
                isErase = TiltShiftBehavior.IsErase;

            }
            else if (propertyName == "EndPoint")
            {
                endPoint = TiltShiftBehavior.EndPoint;                
            }
            else if (propertyName == "MidPoint")
            {
                midPoint = TiltShiftBehavior.MidPoint;
            }
            else if (propertyName == "Center")
            {
                center = TiltShiftBehavior.Center;
            }
            else if (propertyName == "Radius")
            {
                radius = TiltShiftBehavior.Radius;
            }
            else if (propertyName == "Feather")
            {
                feather = TiltShiftBehavior.Feather;
            }
            else if (propertyName == "TiltShiftStyle")
            {               
                tiltShiftStyle = TiltShiftBehavior.TiltShiftStyle;
            }
            else if (propertyName == "CurrentAction")
            {
                tiltShiftAction = TiltShiftBehavior.CurrentAction;
            }
            else if (propertyName == "IsIdentity")
            {               
                isIdentity = TiltShiftBehavior.IsIdentity;
            }
            else if (propertyName == "ShowMask")
            {                
                showMask = TiltShiftBehavior.ShowMask;
            }

            InvalidateVisual();
            return true;

            #endregion
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Read once so the null check and every later use see the same instance.
            var behavior = TiltShiftBehavior;

            if (behavior == null)
            {
                return;
            }

            // Only its invertibility is checked, so a degenerate image-to-screen matrix, such as
            // one with zero scale, skips drawing entirely.
            var screenTransform = behavior.ActiveViewModel.ImageToScreen();

            if (!screenTransform.HasInverse)
            {
                return;
            }

            // Clip bounds for every gradient line, in the adorned element's own coordinates
            // starting at (0,0).
            Rect region = new Rect(AdornedElement.RenderSize);

            // Only the three styles below draw anything; any other style value leaves the adorner
            // empty.
            if ((behavior.TiltShiftStyle == TiltShiftStyle.GradientIris))
            {
                // Each flag marks which part of the gradient is being dragged, according to the
                // cached tiltShiftAction; the dragged part is drawn in the Active state.
                bool p1clicked = (tiltShiftAction == TiltShiftBehavior.Action.MoveGradientStartPoint);
                bool p2clicked = (tiltShiftAction == TiltShiftBehavior.Action.MoveGradientEndPoint);
                bool l1clicked = (tiltShiftAction == TiltShiftBehavior.Action.MoveGradientStartLine);
                bool l2clicked = (tiltShiftAction == TiltShiftBehavior.Action.MoveGradientEndLine);
                bool gradientclicked = (tiltShiftAction == TiltShiftBehavior.Action.MoveGradient);

                // Line and mid-line drags are left out, so the handles stay visible while those
                // are moved.
                bool isGradientHandleClicked = p2clicked || p1clicked || gradientclicked;

                #region points
                // These locals shadow the fields of the same name, so this.startPoint and
                // this.endPoint below refer to the cached fields.
                Point startPoint = behavior.StartPoint;
                Point endPoint = behavior.EndPoint;
                Point gradientMid = behavior.StartPoint.Midpoint(behavior.EndPoint);

                Point mid = behavior.StartPoint.Midpoint(behavior.EndPoint);
                // The inner dashed lines sit between the gradient midpoint and each end, placed by
                // Lerp with the behavior's MidPoint factor.
                Point mid1 = mid.Lerp(this.startPoint, behavior.MidPoint);
                Point mid2 = mid.Lerp(this.endPoint, behavior.MidPoint);

                // The perpendicular is normalized and then stretched to 50000 units, so each line
                // runs far past the element on both sides before RectLineIntersect trims it to
                // region.
                Vector perpendicular = (behavior.StartPoint - behavior.EndPoint).Perpendicular();
                perpendicular.Normalize();
                perpendicular *= 50000;


                #endregion


                #region StartPoint And EndPoint

                Point lineStart = this.startPoint - perpendicular;
                Point lineEnd = this.startPoint + perpendicular;
                // Drawn only when RectLineIntersect reports that the line crosses region; the ref
                // arguments let it hand back trimmed endpoints.
                if (CollisionHelper.RectLineIntersect(region, ref lineStart, ref lineEnd))
                {
                    this.DrawLine(dc, lineStart, lineEnd, l1clicked ? CommonStates.Active : CommonStates.Normal);
                }


                // The end boundary uses the local endPoint read from the behavior, while the start
                // line above uses the cached field.
                lineStart = endPoint - perpendicular;
                lineEnd = endPoint + perpendicular;
                if (CollisionHelper.RectLineIntersect(region, ref lineStart, ref lineEnd))
                {
                    this.DrawLine(dc, lineStart, lineEnd, l2clicked ? CommonStates.Active : CommonStates.Normal);
                }

                #endregion

                #region Middle Lines


                lineStart = mid1 - perpendicular;
                lineEnd = mid1 + perpendicular;
                if (CollisionHelper.RectLineIntersect(region, ref lineStart, ref lineEnd))
                {
                    this.DrawDashedLine(dc, lineStart, lineEnd, tiltShiftAction == TiltShiftBehavior.Action.MoveMidLine1 ? CommonStates.Active : CommonStates.Normal);
                }



                lineStart = mid2 - perpendicular;
                lineEnd = mid2 + perpendicular;
                if (CollisionHelper.RectLineIntersect(region, ref lineStart, ref lineEnd))
                {
                    this.DrawDashedLine(dc, lineStart, lineEnd, tiltShiftAction == TiltShiftBehavior.Action.MoveMidLine2 ? CommonStates.Active : CommonStates.Normal);
                }

                #endregion


                #region Gradient Line

                // Copies are passed because RectLineIntersect takes them by ref, and the original
                // points are still needed for the handles.
                Point gradientLineStart = startPoint;
                Point gradientLineEnd = endPoint;
                if (CollisionHelper.RectLineIntersect(region, ref gradientLineStart, ref gradientLineEnd))
                {
                    this.DrawLine(dc, gradientLineStart, gradientLineEnd, CommonStates.Normal);
                }

                #endregion

                // Handles at the midpoint and both ends are drawn only when none of them is being
                // dragged; inside this branch all three flags are false, so each handle uses the
                // Normal state.
                if (!isGradientHandleClicked)
                {
                    this.DrawHandle(dc, gradientMid, gradientclicked ? CommonStates.Active : CommonStates.Normal);
                    this.DrawHandle(dc, startPoint, p1clicked ? CommonStates.Active : CommonStates.Normal);
                    this.DrawHandle(dc, endPoint, p2clicked ? CommonStates.Active : CommonStates.Normal);
                    return;
                }
            }
            else if (behavior.TiltShiftStyle == TiltShiftStyle.RadialIris)
            {
                // Radial values are read from the behavior directly; only the center handle uses
                // the cached center.
                Point circleCenter = behavior.Center;
                double circleRadius = behavior.Radius;

                Geometry circle = new EllipseGeometry(circleCenter, circleRadius, circleRadius);




                var centerCenter = ViewModel.ImageToScreen();

                // We draw the shadow of the main circle
                dc.DrawGeometry(null, this.WhiteDashedPenShadow, circle);



                // we draw the boundaries of the transition zone
                if (behavior.Feather > 0)
                {
                    // The inner and outer feather rings scale the radius by c and d. With Feather
                    // 0.5: f = 0.5, d = 1 + 0.65 × 0.5 = 1.325 and c = −0.65 × 0.25 + 1.65 × 0.5 =
                    // 0.6625, so the rings sit at 0.6625r and 1.325r. Feather 1 gives c = 0 and d
                    // = 1.65. At Feather 0 both would equal 1 and coincide with the main circle, a
                    // case the guard above skips.
                    double f = 1.0 - behavior.Feather;
                    double d = 1.0 + 0.65f * behavior.Feather;
                    double c = -0.65f * f * f + (1.0f + 0.65f) * f;

                    Geometry secondCircle = new EllipseGeometry(circleCenter, circleRadius * c, circleRadius * c);
                    Geometry thirdCircle = new EllipseGeometry(circleCenter, circleRadius * d, circleRadius * d);

                    // Both shadows go down before both pens, so no shadow stroke covers the other
                    // ring.
                    dc.DrawGeometry(null, this.WhiteDotPenShadow, secondCircle);
                    dc.DrawGeometry(null, this.WhitePenShadow, thirdCircle);

                    dc.DrawGeometry(null, this.WhiteDotPen, secondCircle);
                    dc.DrawGeometry(null, this.WhitePen, thirdCircle);
                }


                // We draw the main circle
                dc.DrawGeometry(null, this.WhiteDashedPen, circle);

                // We dot the center

                if (tiltShiftAction != TiltShiftBehavior.Action.RadialMove )
                {
                    // Hidden while the whole circle is being moved.
                    this.DrawHandle(dc, center, CommonStates.Normal);
                }

            }
            else if (behavior.TiltShiftStyle == TiltShiftStyle.RadialWipe)
            {
                // With no pointer over the image there is no cursor to draw.
                if (!pointerPosition.HasValue)
                {
                    return;
                }

                // Radius of the cursor circle, as computed by ComputeHalfBrushRadius.
                var z = behavior.ComputeHalfBrushRadius();
                var brushConverter = new BrushConverter();
                // Erase and paint cursors use different colours; each brush2 string is the same
                // colour with an 80 hex alpha prefix, about half opacity. The strings are parsed
                // on every render.
                var brush1 = isErase ? brushConverter.ConvertFromInvariantString("#e12d10") as Brush : brushConverter.ConvertFromInvariantString("#18fe13") as Brush;
                var brush2 = isErase ? brushConverter.ConvertFromInvariantString("#80e12d10") as Brush : brushConverter.ConvertFromInvariantString("#8018fe13") as Brush;
                Pen pen = new Pen(brush1, WhitePen.Thickness);
                // The translucent pen takes the wider shadow thickness and is drawn first, forming
                // a halo under the solid ring.
                Pen pen2 = new Pen(brush2, WhitePenShadow.Thickness);
                dc.DrawEllipse(null, pen2, pointerPosition.Value, z, z);
                dc.DrawEllipse(null, pen, pointerPosition.Value, z, z);

                // Softer brushes get an extra dotted ring showing where the fade ends.
                if (!brushHardness.IsOne())
                {
                    // Example: z = 20 and hardness 0.5 give 20 + 20 × 0.65 × 0.5 = 26.5. Hardness
                    // 0 gives 1.65z, the same 0.65 factor used for the radial feather ring.
                    var fadeZone = z + z * 0.65f * (1.0f - brushHardness);
                    dc.DrawEllipse(null, WhiteDotPenShadow, pointerPosition.Value, fadeZone, fadeZone);
                    dc.DrawEllipse(null, WhiteDotPen, pointerPosition.Value, fadeZone, fadeZone);
                }
            }
        }

        #endregion

    }
}

/*
 * Turns pointer, wheel and key input on the edit view into edits of the tilt-shift settings, which
 * take one of three shapes: a linear gradient set by a start point, an end point and a mid
 * fraction; a radial region set by a center and a radius; or painted strokes. On a button press,
 * GetAction hit-tests the pointer against the handles of the current style and stores the result
 * as CurrentAction. The press also snapshots the starting geometry, so that OnDrag can add the
 * total drag delta to those snapshots. The point and radius properties convert between view
 * coordinates and the normalized values kept in Settings, and they raise change notifications.
 * While attached, the behavior keeps a view-model stroke list in two-way sync with
 * Settings.Strokes, and two flags stop each sync handler from echoing the other. Brush hardness,
 * opacity, flow and mask are kept in static properties, so each new instance starts with the
 * values last set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using EditViewModels;


namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors
{
    public class TiltShiftBehavior : EditToolBehavior
    {
        //--------------------------------------------------------------------------------------------------------------
        #region Defines
        public enum Action
        {
            /// <summary>
            /// None is both the no-hit result of GetAction and the state that CurrentAction returns
            /// to when a drag or a click ends; every other value selects one branch of OnDrag.
            /// </summary>
            None,
            CreateGradient,
            SelectGradient,
            MoveGradientStartPoint,
            MoveGradient,
            MoveGradientEndPoint,
            MoveGradientStartLine,
            MoveGradientEndLine,
            MoveMidLine0,
            MoveMidLine1,
            MoveMidLine2,
            RotateGradient,
            RadialCreate,
            RadialMove,
            RadialResize,
            RadialFeather,
            PaintCreateOrAppend,
        }
        #endregion
        //--------------------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------------------
        #region Last brush parameters
        public static double LastBrushRadius { get; set; }
        /// <summary>
        /// Because this field is static, BrushSize is shared by every instance and keeps its value
        /// across attach and detach; the BrushSize getter and setter read and write it directly,
        /// starting at 0.15.
        /// </summary>
        private static double XxxxBrushRadius = 0.15;

        /// <summary>
        /// The Last* members carry brush settings from one instance to the next: the constructor
        /// copies them into the instance fields, and each instance setter writes the new value back
        /// only when it actually changed.
        /// </summary>
        public static double LastBrushHardness { get; set; }
        public static double LastBrushOpacity { get; set; }
        public static double LastBrushFlow { get; set; }
        public static bool LastBrushMask;
        #endregion
        //--------------------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------------------
        #region Fields
        private Point   m_startStartPoint;
        /// <summary>
        /// These press-time snapshots, together with m_startStartPoint above, are taken on every
        /// button down after any create branch has run. Each drag frame therefore recomputes the
        /// result from the press state plus the total mouse delta, rather than adding up small
        /// changes frame by frame.
        /// </summary>
        private Point   m_startEndPoint;
        /// <summary>
        /// A fraction of the half-length of the gradient axis, not a coordinate; see the
        /// MoveMidLine cases in OnDrag.
        /// </summary>
        private double  m_startMidPoint;
        private Point   m_startCenter;
        private double  m_startRadius;
        private double  m_startFeather;

        /// <summary>
        /// Set from GetAction on button down and reset to None in OnDragEnd and OnClickEnd, so a
        /// drag keeps the action chosen at the press even if the pointer moves over other handles.
        /// </summary>
        private Action  m_currentAction;
        /// <summary>
        /// Created on a paint-mode press; OnDrag feeds it each pointer position and appends the
        /// points it returns to the last stroke.
        /// </summary>
        private BrushStroke m_brushStroke;

        /// <summary>
        /// Null while the pointer is outside the view; OnHoverExit clears it.
        /// </summary>
        private Point?  m_pointerPosition;
        private Point?  m_dragStartPosition;
        private Point?  m_dragCurrentPosition;
        private bool    m_showMask;

        /// <summary>
        /// Exists only between OnAttach and OnDetach, so Strokes returns null while the behavior is
        /// detached.
        /// </summary>
        private ObservableCollection<StrokeInfoViewModel> m_strokes;

        private double  m_brushHardness;
        private double  m_brushOpacity;
        private double  m_brushFlow;
        private bool    m_brushMask;
        /// <summary>
        /// Each new stroke records 0 when this is true and 1 when false; the X key toggles it.
        /// </summary>
        private bool    m_isErase;
        #endregion
        //--------------------------------------------------------------------------------------------------------------

        //--------------------------------------------------------------------------------------------------------------

        static TiltShiftBehavior()
        {
            // Defaults for the first instance in the process; later instances start from whatever
            // the previous instance last set.
            LastBrushRadius = 0.15;

            LastBrushHardness = 0;
            LastBrushOpacity = 1.0;
            LastBrushFlow = 0.5;
            LastBrushMask = false;
        }

        //--------------------------------------------------------------------------------------------------------------

        public TiltShiftBehavior(ToolBehaviorContext toolContext) : base(toolContext)
        {
            // Goes through the property setters so bindings get notified; writing the same value
            // back into the Last* members changes nothing.
            BrushHardness = LastBrushHardness;
            BrushOpacity = LastBrushOpacity;
            BrushFlow = LastBrushFlow;

            BrushMask = LastBrushMask;

            // A new instance always starts in erase mode, whatever mode the previous instance was
            // in.
            IsErase = true;
        }
        //--------------------------------------------------------------------------------------------------------------
        public RelayCommand ResetCommand => Settings.ResetCommand;

        //--------------------------------------------------------------------------------------------------------------
        internal TiltShiftSettings Settings => RenderSettings.TiltShift;

        //--------------------------------------------------------------------------------------------------------------
        protected override void OnAttach()
        {
            base.OnAttach();

            // The tilt-shift adorner is visible only while this behavior is attached; OnDetach
            // hides it again.
            ActiveView.IsTiltShiftAdornerVisible = true;

            // Settings changes are re-raised as property changes on this behavior (see
            // OnSettingsPropertyChanged), so bindings to the behavior refresh.
            Settings.PropertyChanged += OnSettingsPropertyChanged;
            // The view models are built before either collection handler is subscribed, so this
            // first fill does not pass through OnStrokesChanged and add the same models to
            // Settings.Strokes a second time.
            m_strokes = new ObservableCollection<StrokeInfoViewModel>();
            foreach (StrokeInfo strokeInfo in Settings.Strokes)
                m_strokes.Add(new StrokeInfoViewModel(this, strokeInfo));

            Settings.Strokes.CollectionChanged += OnSettingsStrokesChanged;
            Strokes.CollectionChanged += OnStrokesChanged;
        }
        //--------------------------------------------------------------------------------------------------------------

        private bool  m_isSettingsNotify;

        /// <summary>
        /// Mirrors changes in the view-model list into Settings.Strokes. It returns early while
        /// OnSettingsStrokesChanged is writing to Strokes, and it sets m_isSettingsNotify so that
        /// the Settings events it causes are not echoed back.
        /// </summary>
        private void OnStrokesChanged (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (m_isStrokesNotify)
                return;

            m_isSettingsNotify = true;

            // Only Add, Remove and Reset are mirrored; any other collection action leaves
            // Settings.Strokes as it is.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:

                    // Items are inserted at the same index so the two lists keep the same order.
                    // For example, two items added at index 2 go to positions 2 and 3.
                    int i = e.NewStartingIndex;
                    foreach (StrokeInfoViewModel info in e.NewItems)
                        Settings.Strokes.Insert(i++, info.Model);
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:

                    // Matches by model reference, so each view model must wrap the same StrokeInfo
                    // instance that is held in Settings.Strokes.
                    foreach (StrokeInfoViewModel info in e.OldItems)
                        Settings.Strokes.Remove(info.Model);
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:

                    // A Reset rebuilds the whole model list from the current view models.
                    Settings.Strokes.Clear();
                    foreach (StrokeInfoViewModel info in Strokes)
                        Settings.Strokes.Add(info.Model);
                    break;
            }

            m_isSettingsNotify = false;
        }
        //--------------------------------------------------------------------------------------------------------------

        private bool  m_isStrokesNotify;

        /// <summary>
        /// The reverse direction: it mirrors Settings.Strokes changes, for example those caused by
        /// a reset or an undo in the settings, into the view-model list, and it is guarded by the
        /// opposite flag.
        /// </summary>
        private void OnSettingsStrokesChanged (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (m_isSettingsNotify)
                return;

            m_isStrokesNotify = true;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:

                    int i = e.NewStartingIndex;
                    foreach (StrokeInfo strokeInfo in e.NewItems)
                        Strokes.Insert(i++, new StrokeInfoViewModel(this, strokeInfo));
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:

                    foreach (StrokeInfo strokeInfo in e.OldItems)
                        Strokes.Remove(Strokes.First(s => s.Model == strokeInfo));
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:

                    // Removing items one by one raises Remove events on Strokes instead of a
                    // single Reset; OnStrokesChanged ignores them while m_isStrokesNotify is set.
                    while (Strokes.Count > 0)
                        Strokes.RemoveAt(Strokes.Count - 1);

                    foreach (StrokeInfo strokeInfo in Settings.Strokes)
                        Strokes.Add(new StrokeInfoViewModel(this, strokeInfo));
                    break;
            }

            m_isStrokesNotify = false;
        }
        //--------------------------------------------------------------------------------------------------------------
        protected override void OnDetach()
        {
            base.OnDetach();

            ActiveView.IsTiltShiftAdornerVisible = false;

            // Unsubscribes from the same three events that OnAttach subscribed to, so a detached
            // behavior no longer reacts to settings changes.
            Settings.PropertyChanged -= OnSettingsPropertyChanged;
            Settings.Strokes.CollectionChanged -= OnSettingsStrokesChanged;
            Strokes.CollectionChanged -= OnStrokesChanged;

            m_strokes = null;
        }

        //--------------------------------------------------------------------------------------------------------------
        private void OnSettingsPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // TiltShiftStyle, IsLinear and IsRadial all derive from Settings.Style, so a Style
            // change notifies all three. Any other name is re-raised as is, which refreshes a
            // binding on this behavior's property of the same name.
            if (e.PropertyName == "Style")
            {
                RaisePropertyChanged("TiltShiftStyle");
                RaisePropertyChanged("IsLinear");
                RaisePropertyChanged("IsRadial");
            }
            else
                RaisePropertyChanged(e.PropertyName);
        }
        //--------------------------------------------------------------------------------------------------------------
        #region CurrentAction Property
        public Action CurrentAction
        {
            get { return m_currentAction; }
            set
            {
                if (m_currentAction != value)
                {
                    m_currentAction = value;
                    RaisePropertyChanged("CurrentAction");
                }
            }
        }

        private Action GetAction (Point point)
        {
            // The hit tolerance is 9 divided by the zoom factor, so it stays the same size on
            // screen. At a zoom factor of 2, for example, a handle is hit within 4.5 units.
            double distance = 9.0 / ActiveView.DpiAwareZoomFactor;
            // A press that misses every handle starts a new shape only inside the image bounds.
            System.Windows.Rect imageBounds = ActiveViewModel.GetImageBounds().AsRect();

            // Linear style
            if (TiltShiftStyle == TiltShiftStyle.Linear)
            {
                // Tests run in priority order and the first match wins. Points come before lines,
                // so a press on StartPoint, which also lies on StartLine, moves the point.
                if (point.Distance(StartPoint) < distance)
                    return Action.MoveGradientStartPoint;
                if (point.Distance(CenterPoint) < distance)
                    return Action.MoveGradient;
                if (point.Distance(EndPoint) < distance)
                    return Action.MoveGradientEndPoint;

                // The edge lines come before the mid lines and the center line, so where lines
                // overlap, the edge handle wins.
                if (StartLine.GetDistanceFromPoint(point) < distance)
                    return Action.MoveGradientStartLine;
                if (EndLine.GetDistanceFromPoint(point) < distance)
                    return Action.MoveGradientEndLine;

                if (MidLine1.GetDistanceFromPoint(point) < distance)
                    return Action.MoveMidLine1;
                if (MidLine2.GetDistanceFromPoint(point) < distance)
                    return Action.MoveMidLine2;

                // The perpendicular line through the center rotates the gradient; only the center
                // point itself moves it.
                if (CenterLine.GetDistanceFromPoint(point) < distance)
                    return Action.RotateGradient;
                // Any other press inside the image replaces the current gradient with a new one.
                if (imageBounds.Contains(point))
                    return Action.CreateGradient;

                return Action.None;
            }
            // Radial style
            if (TiltShiftStyle == TiltShiftStyle.Radial)
            {
                // The center handle wins over the ring, so with a tiny radius the press moves the
                // circle instead of resizing it.
                if (point.Distance(Center) < distance)
                    return Action.RadialMove;
                if (PointCircleDistanceWithPerspective(point) < distance)
                    return Action.RadialResize;
                if (imageBounds.Contains(point))
                    return Action.RadialCreate;

                return Action.None;
            }
            // Paint style
            if (TiltShiftStyle == TiltShiftStyle.Paint)
                return Action.PaintCreateOrAppend;

            // Any other style, such as None, ignores the pointer.
            return Action.None;
        }
        #endregion
        //--------------------------------------------------------------------------------------------------------------
        #region Process Event from ToolBehavior
        public double PointCircleDistanceWithPerspective (Point point)
        {
            double distance;

            // Passes Radius as both semi-axes with zero rotation, so the shape tested is a circle
            // around Center in view coordinates.
            distance = CollisionHelper.DistancePointEllipse(point, Center, Radius, Radius, 0.0);

            return distance;
        }
        protected override bool OnButtonDown (Point pointerPosition)
        {
            PointerPosition = pointerPosition;

            CurrentAction = GetAction(pointerPosition);

            // A new gradient starts with both ends on the press point; OnDrag then moves only
            // EndPoint.
            if (CurrentAction == Action.CreateGradient)
                StartPoint = EndPoint = pointerPosition;
            else if (CurrentAction == Action.RadialCreate)
            {
                Center = pointerPosition;
                // The radius starts near zero, and the drag then sets it to the distance from the
                // press point.
                Radius = 0.000001;
            }
            else if (CurrentAction == Action.PaintCreateOrAppend)
            {
                double  brushSizePx;
                double  radiusRel;
                Point   mainPos;

                // The brush size is halved and converted to view units at the current zoom. The
                // relative radius and the normalized position are what the stored StrokeInfo
                // keeps, so the stroke does not depend on zoom.
                brushSizePx = ComputeHalfBrushRadius();
                radiusRel = RadiusMaxAbsoluteToRelative(brushSizePx);
                mainPos = PointToNormalizedPoint(pointerPosition);

                m_brushStroke = new BrushStroke(brushSizePx, Feather, 0.25);
                m_brushStroke.Begin(pointerPosition);

                // Adding to Strokes fires OnStrokesChanged, which inserts the new model into
                // Settings.Strokes. The mode is encoded as 0 for erase and 1 for paint, and the
                // mask as 1 or 0.
                Strokes.Add(new StrokeInfoViewModel(this, new StrokeInfo(mainPos, radiusRel, BrushHardness, BrushOpacity, BrushFlow, IsErase ? 0 : 1, BrushMask ? 1 : 0)));
            }

            // The snapshot is taken after the create branches, so a create drag starts from the
            // geometry just placed at the press.
            m_startStartPoint = StartPoint;
            m_startEndPoint = EndPoint;
            m_startMidPoint = MidPoint;

            m_startCenter = Center;
            m_startRadius = Radius;
            m_startFeather = Feather;

            return base.OnButtonDown(pointerPosition);
        }
        //--------------------------------------------------------------------------------------------------------------
        protected override bool OnDrag (Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            PointerPosition = dragCurrentPosition;

            // This is the total offset since the press, not the change since the last frame; it is
            // added to the press-time snapshots.
            Vector deltaMouse = dragCurrentPosition - dragStartPosition;

            switch (CurrentAction)
            {
                // Gradient linear
                case Action.CreateGradient:

                    // Holding Shift passes the drag vector through Snap, which constrains the
                    // direction of a new gradient.
                    if (IsShiftDown)
                        deltaMouse = deltaMouse.Snap(24);
                    // Without Shift this is simply the current pointer position.
                    EndPoint = dragStartPosition + deltaMouse;
                    return true;

                case Action.MoveGradientStartPoint:

                    StartPoint = m_startStartPoint + deltaMouse;
                    return true;

                case Action.MoveGradientEndPoint:

                    EndPoint = m_startEndPoint + deltaMouse;
                    return true;

                case Action.MoveGradient:
                    {
                        // Move and rotate open a settings change group, named after the action, if
                        // none is open yet; OnDragEnd closes it.
                        if (!ActiveViewModel.Document.IsInSettingsChanges)
                            ActiveViewModel.Document.BeginSettingsChanges("MoveGradient");

                        StartPoint = m_startStartPoint + deltaMouse;
                        EndPoint = m_startEndPoint + deltaMouse;
                    }
                    return true;

                case Action.MoveGradientStartLine:
                    {
                        // The pointer's movement is projected onto the gradient axis. A plane
                        // whose normal is the axis and which passes through the end point gives
                        // signed distances along the axis, so sideways movement is ignored. For
                        // example, with the start 100 units from the end and the pointer moving 20
                        // units along the axis away from the end, the start ends up 120 units from
                        // the end.
                        Vector dir = m_startStartPoint - m_startEndPoint;
                        dir.Normalize();

                        Plane2D plane = new Plane2D(dir, m_startEndPoint);
                        double distanceStart = plane.GetSignedDistanceFromPoint(m_startStartPoint);
                        double distanceStartMouse = plane.GetSignedDistanceFromPoint(dragStartPosition);
                        double distanceCurrentMouse = plane.GetSignedDistanceFromPoint(dragCurrentPosition);

                        double distanceFinal = distanceStart + (distanceCurrentMouse - distanceStartMouse);

                        // The start stays on the original axis through the end point; a negative
                        // final distance puts it on the other side of the end.
                        StartPoint = m_startEndPoint + dir * distanceFinal;
                    }
                    return true;

                case Action.MoveGradientEndLine:
                    {
                        // Mirrors the start-line case: the end point slides along the axis
                        // measured from the fixed start point.
                        Vector dir = m_startEndPoint - m_startStartPoint;
                        dir.Normalize();

                        Plane2D plane = new Plane2D(dir, m_startStartPoint);
                        double distanceStart = plane.GetSignedDistanceFromPoint(m_startEndPoint);
                        double distanceStartMouse = plane.GetSignedDistanceFromPoint(dragStartPosition);
                        double distanceCurrentMouse = plane.GetSignedDistanceFromPoint(dragCurrentPosition);

                        double distanceFinal = distanceStart + (distanceCurrentMouse - distanceStartMouse);

                        EndPoint = m_startStartPoint + dir * distanceFinal;
                    }
                    return true;

                case Action.MoveMidLine1:
                    {
                        // Distances are measured from the center toward the start, and MidPoint is
                        // a fraction of that half-length. For example, with a half-length of 50
                        // and MidPoint 0.4 the line starts at 20; a pointer move of 10 toward the
                        // start gives 30, so MidPoint becomes 0.6.
                        Point midStart = m_startStartPoint.Midpoint(m_startEndPoint);
                        Vector dir = m_startStartPoint - midStart;
                        dir.Normalize();

                        Plane2D plane = new Plane2D(dir, midStart);
                        double dist = m_startStartPoint.Distance(midStart);
                        double distanceStart = dist * m_startMidPoint;
                        double distanceStartMouse = plane.GetSignedDistanceFromPoint(dragStartPosition);
                        double distanceCurrentMouse = plane.GetSignedDistanceFromPoint(dragCurrentPosition);

                        double distanceFinal = distanceStart + (distanceCurrentMouse - distanceStartMouse);

                        // The clamp keeps the mid line between the center and the edge. Both mid
                        // lines read the same MidPoint, so dragging one moves the other
                        // symmetrically.
                        MidPoint = (distanceFinal / dist).Clamp(0.0, 1.0);
                    }
                    return true;

                case Action.MoveMidLine2:
                    {
                        // Same as MoveMidLine1, but measured from the center toward the end point.
                        Point midEnd = m_startStartPoint.Midpoint(m_startEndPoint);
                        Vector dir = m_startEndPoint - midEnd;
                        dir.Normalize();

                        Plane2D plane = new Plane2D(dir, midEnd);
                        double dist = midEnd.Distance(m_startEndPoint);
                        double distanceStart = dist * m_startMidPoint;
                        double distanceStartMouse = plane.GetSignedDistanceFromPoint(dragStartPosition);
                        double distanceCurrentMouse = plane.GetSignedDistanceFromPoint(dragCurrentPosition);

                        double distanceFinal = distanceStart + (distanceCurrentMouse - distanceStartMouse);

                        MidPoint = (distanceFinal / dist).Clamp(0.0, 1.0);
                    }
                    return true;

                case Action.RotateGradient:
                    {
                        if (!ActiveViewModel.Document.IsInSettingsChanges)
                            ActiveViewModel.Document.BeginSettingsChanges("RotateGradient");

                        // Rotates about the press-time center and keeps the half-length. The
                        // pointer's angular change around the center is added to the start point's
                        // angle. For example, a start at 90 degrees with the pointer turning from
                        // 0 to 30 degrees gives 120.
                        Point center = m_startStartPoint.Midpoint(m_startEndPoint);
                        double startAngle = (m_startStartPoint - center).AngleInDegrees();
                        // The half-length vector is built along the x axis and rotated to the
                        // final angle, so its length is preserved; the end point is placed
                        // opposite the start.
                        Vector dir = new Vector(m_startStartPoint.Distance(center), 0.0);

                        double anglePoint = (dragStartPosition - center).AngleInDegrees();
                        double angleVector = (dragCurrentPosition - center).AngleInDegrees() - anglePoint;
                        double angleFinal = startAngle + angleVector;
                        // Shift snaps the final angle through MathHelper.SnapToAngle with a step
                        // argument of 15.
                        if (IsShiftDown)
                            angleFinal = MathHelper.SnapToAngle(angleFinal, 15);

                        dir = dir.Rotated(angleFinal);
                        StartPoint = center + dir;
                        EndPoint = center - dir;
                    }
                    return true;
                case Action.RadialCreate:

                    // The center stays at the press point, and the radius follows the pointer's
                    // distance from it.
                    Radius = dragStartPosition.Distance(dragCurrentPosition);
                    return true;

                case Action.RadialMove:

                    Center = m_startCenter + deltaMouse;
                    return true;

                case Action.RadialResize:

                    // The radius becomes the pointer's distance from the center, so it jumps to
                    // the pointer on the first move, whatever the offset was at the press.
                    Radius = dragCurrentPosition.Distance(Center);
                    return true;

                case Action.RadialFeather:

                    // Feather is 1 at the center and falls to 0 at the ring and beyond. For
                    // example, with radius 100 and the pointer 25 units from the center, feather
                    // becomes 1 - 0.25 = 0.75.
                    Feather = 1.0 - (dragCurrentPosition.Distance(Center) / Radius).Clamp(0.0, 1.0);
                    return true;

                case Action.PaintCreateOrAppend:
                    {
                        // Relies on the stroke added at button down still being the last one. The
                        // points are copied into a list, the new points are appended, and a new
                        // array is assigned only when the stroke produced points, so the Points
                        // setter runs only on real growth.
                        StrokeInfoViewModel strokeInfoViewModel = Strokes.Last();
                        var tabPts = new System.Collections.Generic.List<Point>(strokeInfoViewModel.Points);
                        foreach (Point pt in m_brushStroke.Append(dragCurrentPosition))
                            tabPts.Add(pt);

                        if (strokeInfoViewModel.Points.Length < tabPts.Count)
                            strokeInfoViewModel.Points = tabPts.ToArray();
                    }
                    return true;
            }

            // CurrentAction None, and any action without a case above, falls through to the base
            // handling.
            return base.OnDrag(dragStartPosition, dragCurrentPosition, scrollNow);
        }
        //--------------------------------------------------------------------------------------------------------------
        protected override bool OnDragEnd (Point dragStartPosition, Point dragEndPosition)
        {
            PointerPosition = dragEndPosition;
            // Closes the change group that the move or rotate case opened; other drags never
            // opened one.
            if (ActiveViewModel.Document.IsInSettingsChanges)
                ActiveViewModel.Document.EndSettingsChanges(true, true);

            CurrentAction = Action.None;
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }
        //--------------------------------------------------------------------------------------------------------------
        protected override bool OnClickEnd (Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;

            // A press with no drag also ends the action; whatever OnButtonDown created, such as a
            // new stroke or a collapsed gradient, stays in place.
            CurrentAction = Action.None;
            return base.OnClickEnd(pointerPosition, clickCount);
        }
        //--------------------------------------------------------------------------------------------------------------
        protected override bool OnMouseWheel (Point pointerPosition, int delta)
        {
            // Ctrl+wheel steps the square root of BrushSize by 0.01 and squares the result, so the
            // steps grow larger as the brush grows. For example, 0.15 has a root of about 0.3873,
            // which becomes 0.3973 and squares to about 0.1578.
            if (IsControlDown)
            {
                // Growth stops at 1. Each wheel event is one step, whatever the size of delta.
                if (delta > 0 && BrushSize < 1)
                {
                    var brushSize = BrushSize;

                    brushSize = System.Math.Sqrt(brushSize);

                    brushSize = System.Math.Min(brushSize + 0.01, 1);

                    brushSize *= brushSize;

                    BrushSize = brushSize;

                    return true;
                }
                if (delta < 0 && BrushSize > 0.001)
                {
                    var brushSize = BrushSize;

                    brushSize = System.Math.Sqrt(brushSize);

                    // The root is floored at 0.001, so one step can bring BrushSize down to
                    // 0.000001; below 0.001 further shrinking is refused.
                    brushSize = System.Math.Max(brushSize - 0.01, 0.001);

                    brushSize *= brushSize;

                    BrushSize = brushSize;

                    return true;
                }
            }

            // Without Ctrl, or once a limit is reached, the wheel is left to the base behavior,
            // for example for zooming or scrolling.
            return base.OnMouseWheel(pointerPosition, delta);
        }
        //--------------------------------------------------------------------------------------------------------------
        protected override bool OnKey (Key key, bool isDown)
        {
            // X toggles erase mode on key release, and the key is then marked as handled.
            if (key == Key.X && !isDown)
            {
                IsErase = !IsErase;

                return true;
            }
            else if (key == Key.Enter)
            {
                // Enter switches to the first registered PanTool and still passes the key on to
                // the base handler.
                ActiveViewModel.DesignerContext.ToolManager.ActiveTool = ActiveViewModel.DesignerContext.ToolManager.Tools.OfType<PanTool>().First();
            }

            return base.OnKey(key, isDown);
        }

        //--------------------------------------------------------------------------------------------------------------
        protected override Cursor OnQueryCursor (Point pointerPosition)
        {
            PointerPosition = pointerPosition;

            Cursor cursor;
            // Uses the same hit test as OnButtonDown, so the cursor shows what a press at this
            // point would do.
            Action action = GetAction(pointerPosition);

            if (action == Action.MoveGradient || action == Action.MoveGradientStartPoint || action == Action.MoveGradientEndPoint || action == Action.RadialMove)
                cursor = IsDragging ? ToolCursors.Grabbing : ToolCursors.Grab;
            else if (action == Action.MoveGradientStartLine || action == Action.MoveGradientEndLine || action == Action.MoveMidLine1 || action == Action.MoveMidLine2)
            {
                int index;
                (EndPoint - StartPoint).Snap(8, out index);
                switch (index)
                {
                    case 0: case 4: cursor = Cursors.SizeWE; break;
                    case 2: case 6: cursor = Cursors.SizeNS; break;
                    case 1: case 5: cursor = Cursors.SizeNWSE; break;
                    case 3: case 7: cursor = Cursors.SizeNESW; break;
                    default: cursor = Cursors.SizeAll; break;
                }
            }
            else if (action == Action.RadialResize || action == Action.RadialFeather)
            {
                int index;
                (pointerPosition - Center).Snap(8, out index);
                switch (index)
                {
                    case 0: case 4: cursor = Cursors.SizeWE; break;
                    case 2: case 6: cursor = Cursors.SizeNS; break;
                    case 1: case 5: cursor = Cursors.SizeNWSE; break;
                    case 3: case 7: cursor = Cursors.SizeNESW; break;
                    default: cursor = Cursors.SizeAll; break;
                }
            }
            else if (action == Action.RotateGradient)
                cursor = ToolCursors.GetRotation(pointerPosition - CenterPoint) ?? (IsDragging ? ToolCursors.Grabbing : ToolCursors.Grab);
            else if (action == Action.CreateGradient || action == Action.RadialCreate)
                cursor = ToolCursors.Cross;
            else if (action == Action.PaintCreateOrAppend)
                cursor = Cursors.None;
            else
                cursor = Cursors.Arrow;

            return cursor;
        }
        //--------------------------------------------------------------------------------------------------------------
        protected override bool OnHoverExit ()
        {
            // Clearing the position tells bindings that the pointer has left the view.
            PointerPosition = null;

            return base.OnHoverExit();
        }
        #endregion
        //--------------------------------------------------------------------------------------------------------------
        #region Properties binding to settings
        public Point StartPoint
        {
            // Settings holds normalized coordinates. The getter converts them to view coordinates,
            // and the setter compares in view space before converting back.
            get { return NormalizedPointToPoint(Settings.StartPoint); }
            set
            {
                if (StartPoint != value)
                {
                    Settings.StartPoint = PointToNormalizedPoint(value);
                    RaisePropertyChanged("StartPoint");
                }
            }
        }

        public Point EndPoint
        {
            get { return NormalizedPointToPoint(Settings.EndPoint); }
            set
            {
                if (EndPoint != value)
                {
                    Settings.EndPoint = PointToNormalizedPoint(value);
                    RaisePropertyChanged("EndPoint");
                }
            }
        }
        public double MidPoint
        {
            // MidPoint is already a fraction, so it is passed through without conversion.
            get { return Settings.MidPoint; }
            set
            {
                if (Settings.MidPoint != value)
                {
                    Settings.MidPoint = value;
                    RaisePropertyChanged("MidPoint");
                }
            }
        }

        public Point Center
        {
            get { return NormalizedPointToPoint(Settings.Center); }
            set
            {
                if (Center != value)
                {
                    Settings.Center = PointToNormalizedPoint(value);
                    RaisePropertyChanged("Center");
                }
            }
        }

        public double Radius
        {
            // Settings.Radius is relative: the getter scales it by RadiusMaxRelativeToAbsolute(),
            // and the setter by RadiusMaxAbsoluteToRelative().
            get { return RadiusMaxRelativeToAbsolute() * Settings.Radius; }
            set
            {
                if (Radius != value)
                {
                    Settings.Radius = RadiusMaxAbsoluteToRelative() * value;
                    RaisePropertyChanged("Radius");
                }
            }
        }

        public double BokehBrightness
        {
            get { return Settings.BokehBrightness; }
            set
            {
                if (Settings.BokehBrightness != value)
                {
                    Settings.BokehBrightness = value;
                    RaisePropertyChanged("BokehBrightness");
                }
            }
        }

        public double Feather
        {
            get { return Settings.Feather; }
            set
            {
                if (Settings.Feather != value)
                {
                    Settings.Feather = value;
                    RaisePropertyChanged("Feather");
                }
            }
        }

        public double BlurRadius
        {
            get { return Settings.BlurRadius; }
            set
            {
                if (Settings.BlurRadius != value)
                {
                    Settings.BlurRadius = value;
                    RaisePropertyChanged("BlurRadius");
                    // IsIdentity is computed from BlurRadius, so it is notified together with it.
                    RaisePropertyChanged("IsIdentity");
                }
            }
        }

        /// <summary>
        /// A blur radius of zero means the effect leaves the image unchanged.
        /// </summary>
        public bool IsIdentity => BlurRadius.IsZero();

        public TiltShiftStyle TiltShiftStyle
        {
            get { return Settings.Style; }
            set
            {
                if (Settings.Style != value)
                {
                    Settings.Style = value;
                    RaisePropertyChanged("TiltShiftStyle");
                    RaisePropertyChanged("IsLinear");
                    RaisePropertyChanged("IsRadial");
                }
            }
        }

        public bool IsLinear
        {
            // Setting this to true switches the style to Linear. Setting it to false while the
            // style is Linear switches it to None, so clearing the option turns the effect off.
            get { return Settings.Style == TiltShiftStyle.Linear; }
            set
            {
                if (IsLinear != value)
                {
                    Settings.Style = IsLinear ? TiltShiftStyle.None : TiltShiftStyle.Linear;
                    RaisePropertyChanged("TiltShiftStyle");
                    RaisePropertyChanged("IsLinear");
                    RaisePropertyChanged("IsRadial");
                }
            }
        }
        public bool IsRadial
        {
            // Same toggle logic as IsLinear, applied to the Radial style.
            get { return Settings.Style == TiltShiftStyle.Radial; }
            set
            {
                if (IsRadial != value)
                {
                    Settings.Style = IsRadial ? TiltShiftStyle.None : TiltShiftStyle.Radial;
                    RaisePropertyChanged("TiltShiftStyle");
                    RaisePropertyChanged("IsLinear");
                    RaisePropertyChanged("IsRadial");
                }
            }
        }
        #endregion
        //--------------------------------------------------------------------------------------------------------------
        #region Shortcut property
        public Point CenterPoint => StartPoint.Midpoint(EndPoint);

        /// <summary>
        /// MidPoint0 interpolates along the whole axis, while MidPoint1 and MidPoint2 interpolate
        /// from the center toward each end. With MidPoint 0 both sit on the center, and with 1 they
        /// sit on the end points.
        /// </summary>
        public Point MidPoint0 => StartPoint.Lerp(EndPoint, MidPoint);

        public Point MidPoint1 => CenterPoint.Lerp(StartPoint, MidPoint);

        public Point MidPoint2 => CenterPoint.Lerp(EndPoint, MidPoint);

        /// <summary>
        /// Each line runs through its point and points along the axis's perpendicular, so all the
        /// lines are parallel to each other and crosswise to the gradient.
        /// </summary>
        public Line StartLine => new Line(StartPoint, StartPoint + (EndPoint - StartPoint).Perpendicular());

        public Line EndLine => new Line(EndPoint, EndPoint + (EndPoint - StartPoint).Perpendicular());

        public Line MidLine0 => new Line(MidPoint0, MidPoint0 + (EndPoint - StartPoint).Perpendicular());

        public Line MidLine1 => new Line(MidPoint1, MidPoint1 + (EndPoint - StartPoint).Perpendicular());

        public Line MidLine2 => new Line(MidPoint2, MidPoint2 + (EndPoint - StartPoint).Perpendicular());

        public Line CenterLine => new Line(CenterPoint, CenterPoint + (EndPoint - StartPoint).Perpendicular());

        public virtual Point? PointerPosition
        {
            get { return m_pointerPosition; }
            set { SetAndRaisePropertyChanged(ref m_pointerPosition, value, "PointerPosition"); }
        }

        public Point? DragStartPosition
        {
            get { return m_dragStartPosition; }
            set
            {
                if (!m_dragStartPosition.Equals(value))
                {
                    m_dragStartPosition = value;
                    RaisePropertyChanged("DragStartPosition");
                }
            }
        }
        public Point? DragCurrentPosition
        {
            get { return m_dragCurrentPosition; }
            set
            {
                if (!m_dragCurrentPosition.Equals(value))
                {
                    m_dragCurrentPosition = value;
                    RaisePropertyChanged("DragCurrentPosition");
                }
            }
        }
        public bool ShowMask
        {
            get { return m_showMask; }
            set { SetAndRaisePropertyChanged(ref m_showMask, value, "ShowMask"); }
        }
        #endregion
        //--------------------------------------------------------------------------------------------------------------
        #region Mask variables
        public ObservableCollection<StrokeInfoViewModel>  Strokes => m_strokes;
        #endregion
        //--------------------------------------------------------------------------------------------------------------
        #region Brush variables
        public double   ScaledBrushSize => BrushSizeRelativeToViewportMin(BrushSize) / ((SceneView)ActiveView).Artboard.DpiAwareZoomFactor;

        /// <summary>
        /// Uses ActiveView.ZoomFactor, whereas ScaledBrushSize divides by the artboard's
        /// DpiAwareZoomFactor.
        /// </summary>
        internal double ComputeViewBrushSize ()
        {
            return BrushSizeRelativeToViewportMin(BrushSize) / ActiveView.ZoomFactor;
        }

        /// <summary>
        /// Half of BrushSize gives the brush radius. For example, BrushSize 0.2 passes 0.1 before
        /// the zoom division.
        /// </summary>
        internal double ComputeHalfBrushRadius ()
        {
            return BrushSizeRelativeToViewportMin(BrushSize * 0.5) / ActiveView.ZoomFactor;
        }

        /// <summary>
        /// Backed by the static XxxxBrushRadius, so a change here affects every instance;
        /// ScaledBrushSize is notified because it is derived from it.
        /// </summary>
        public double   BrushSize
        {
            get { return XxxxBrushRadius; }

            set
            {
#pragma warning disable
                if (SetAndRaisePropertyChanged(ref XxxxBrushRadius, value, "BrushSize"))
                    RaisePropertyChanged("ScaledBrushSize");
#pragma warning restore
            }
        }

        /// <summary>
        /// Hardness, opacity, flow and mask store a changed value back into their Last*
        /// counterpart, so the next instance starts with it.
        /// </summary>
        public double BrushHardness
        {
            get { return m_brushHardness; }

            set
            {
                if (SetAndRaisePropertyChanged(ref m_brushHardness, value, "BrushHardness"))
                    LastBrushHardness = value;
            }
        }
        public double BrushOpacity
        {
            get { return m_brushOpacity; }
            set
            {
                if (SetAndRaisePropertyChanged(ref m_brushOpacity, value, "BrushOpacity"))
                    LastBrushOpacity = value;
            }
        }
        public double BrushFlow
        {
            get { return m_brushFlow; }
            set
            {
                if (SetAndRaisePropertyChanged(ref m_brushFlow, value, "BrushFlow"))
                    LastBrushFlow = value;
            }
        }
        public bool BrushMask
        {
            get { return m_brushMask; }
            set
            {
                if (SetAndRaisePropertyChanged(ref m_brushMask, value, "BrushMask"))
                    LastBrushMask = value;
            }
        }
        /// <summary>
        /// Unlike the other brush settings, erase mode is not copied to a static; each instance
        /// starts with it set to true.
        /// </summary>
        public bool IsErase
        {
            get { return m_isErase; }
            set { SetAndRaisePropertyChanged(ref m_isErase, value, "IsErase"); }
        }
        #endregion
        //--------------------------------------------------------------------------------------------------------------
    };
}

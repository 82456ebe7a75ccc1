/*
 * Draws the brush-selection tool's overlay: a hover highlight of detected objects when auto
 * detection is on, the painted selection and selected objects in translucent red, and the brush
 * circle that serves as the cursor. The base class listens for the behavior properties in
 * s_renderPropertyNames and redraws when they change. The constructor adds a listener for the view
 * model's IsAutoDetection, and DisposeManagedResources removes it. OnRender records whether the
 * pointer is over an object, and that choice sets the final cursor.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Adorners;

public class BrushSelectionToolAdorner : EraseToolAdorner<BrushSelectionToolBehavior>
{
    #region Constructor

    public BrushSelectionToolAdorner(EraseView view, UIElement adornedElement)
        : base(view, adornedElement)
    {
        // Weak listener on the view model, so toggling auto detection redraws the overlay;
        // DisposeManagedResources removes the same registration.
        PropertyChangedEventManager.AddListener(ViewModel, this, nameof(EraseViewModel.IsAutoDetection));
    }

    #endregion

    #region Overriden Methods

    protected override void DisposeManagedResources()
    {
        // Removed before the base disposal runs, matching the registration made in the
        // constructor.
        PropertyChangedEventManager.RemoveListener(ViewModel, this, nameof(EraseViewModel.IsAutoDetection));

        base.DisposeManagedResources();
    }

    protected override bool OnReceivePropertyChanged(object sender, string propertyName)
    {
        // Only IsAutoDetection is handled here; other names go to the base, which redraws for
        // anything in RenderPropertyNames.
        if (propertyName == nameof(EraseViewModel.IsAutoDetection))
        {
            InvalidateVisual();
            return true;
        }

        return base.OnReceivePropertyChanged(sender, propertyName);
    }

    /// <summary>
    /// A change to any of these behavior properties redraws the overlay through the base class's
    /// listeners.
    /// </summary>
    private static readonly string[] s_renderPropertyNames = {
        nameof(BrushSelectionToolBehavior.PointerPosition),
        nameof(BrushSelectionToolBehavior.IsDrawing),
        nameof(BrushSelectionToolBehavior.ZoomedBrushSize),
        nameof(BrushSelectionToolBehavior.SelectionVersion)
    };

    protected override string[] RenderPropertyNames => s_renderPropertyNames;

    protected override void OnRender(DrawingContext dc)
    {
        if (Behavior == null)
        {
            return;
        }

        // Read once so every auto-detection branch below sees the same value during this render.
        var autoDetectEnabled = IsAutoDetection;

        // These flags record whether the pointer is over an object, and they pick the cursor at
        // the end of OnRender.
        var hoveringSelection = false;
        var hoveringGray = false;

        if (autoDetectEnabled)
        {
            // Hover feedback needs detected objects and no held Shift key; with Shift down, only
            // strokes and the brush circle are drawn.
            if (Behavior.SelectionObjects?.Count > 0 && !IsShiftPressed)
            {
                if (Behavior.PointerPosition.HasValue)
                {
                    // No hover feedback while a stroke is being drawn, so the brush circle stays
                    // visible under the stroke.
                    if (!Behavior.IsDrawing)
                    {
                        // Selected objects are tested first; a hit is filled with its own color at
                        // 0.4 opacity and outlined with a pen as thick as BoldWhitePen.
                        var hit = Behavior.FindObjectAt(Behavior.PointerPosition.Value,
                            Behavior.GetSelectedObjects());
                        if (hit != null)
                        {
                            hoveringSelection = true;

                            var pathBrush = new SolidColorBrush(hit.Color);
                            pathBrush.Opacity = 0.4;
                            pathBrush.Freeze();

                            var pen = new Pen(new SolidColorBrush(hit.Color),
                                BoldWhitePen.Thickness);
                            pen.Freeze();
                            dc.DrawGeometry(pathBrush, pen, hit.Geometry);
                        }
                        else
                        {
                            // If no selected object is hit, the selectable objects not yet
                            // selected are tested; a hit only sets the flag that switches to the
                            // hand cursor.
                            hit = Behavior.FindObjectAt(Behavior.PointerPosition.Value,
                                Behavior.ActiveViewModel.SelectableObjects.Except(Behavior.GetSelectedObjects())
                                    .ToList());
                            if (hit != null)
                            {
                                hoveringGray = true;
                            }
                            else
                            {
                                // Neither test hit, so every selected object that FindObjectsAt
                                // reports at the pointer is highlighted the same way, and the
                                // hover flags stay false.
                                var objects = Behavior.FindObjectsAt(Behavior.PointerPosition.Value,
                                    Behavior.GetSelectedObjects());
                                if (objects.Count > 0)
                                {
                                    foreach (var o in objects)
                                    {
                                        var pathBrush = new SolidColorBrush(o.Color);
                                        pathBrush.Opacity = 0.4;
                                        pathBrush.Freeze();

                                        var pen = new Pen(new SolidColorBrush(o.Color),
                                            BoldWhitePen.Thickness);
                                        pen.Freeze();
                                        dc.DrawGeometry(pathBrush, pen, o.Geometry);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // The selection is clipped to the adorner's RenderSize and drawn at 40% opacity; each
        // stroke point becomes a red disc, e.g. BrushSize 30 gives radius 15.
        if (Behavior.HasSelection())
        {
            dc.PushClip(new RectangleGeometry(new Rect(RenderSize)));
            dc.PushOpacity(0.4);

            foreach (var brushstroke in Behavior.GetStrokes())
            {
                var radius = brushstroke.BrushSize * 0.5;
                foreach (var pt in brushstroke.Points)
                {
                    dc.DrawEllipse(Brushes.Red, null, pt, radius, radius);
                }
            }

            // Selected objects are filled red as part of the selection only while auto detection
            // is on.
            if (autoDetectEnabled && Behavior.GetSelectedObjects() != null)
            {
                foreach (var o in Behavior.GetSelectedObjects())
                {
                    dc.DrawGeometry(Brushes.Red, null, o.Geometry);
                }
            }

            // Pops run in the reverse order of the pushes: opacity first, then clip.
            dc.Pop(); //opacity
            dc.Pop(); // clip
        }


        // Over an object the hand cursor is used; otherwise the system cursor is hidden and the
        // brush circle drawn at the pointer acts as the cursor.
        if (Behavior.PointerPosition.HasValue)
        {
            if (!hoveringSelection && !hoveringGray)
            {
                DrawBrushCircle(dc, Behavior.PointerPosition.Value, Behavior.ZoomedBrushSize * 0.5,
                    SelectionCombineMode.New);
                Behavior.Cursor = Cursors.None;
            }
            else
            {
                Behavior.Cursor = Cursors.Hand;
            }
        }
    }

    #endregion

    private bool IsAutoDetection => ViewModel.IsAutoDetection;

    /// <summary>
    /// Reads the Shift state from the primary keyboard at render time.
    /// </summary>
    private bool IsShiftPressed =>
        (InputManager.Current.PrimaryKeyboardDevice.Modifiers & ModifierKeys.Shift) != 0;
}

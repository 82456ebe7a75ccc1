using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Views;
using System;
using System.Windows;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Tools.Behaviors;

/// <summary>
/// Base behavior for skyreplacement tools.
/// </summary>
public class SkyReplacementToolBehavior : PhotoStudioToolBehavior
{
    /// <summary>
    /// Zoom times DPI scale, kept for converting lengths and distances.
    /// </summary>
    private double _scaleX;
    private double _scaleY;
    private double _zoomFactor;

    /// <summary>
    /// Initializes a new instance of the <see cref="SkyReplacementToolBehavior"/> class.
    /// </summary>
    /// <param name="toolContext">Tool behaviour context</param>
    public SkyReplacementToolBehavior(ToolBehaviorContext toolContext)
       : base(toolContext)
    {
        _scaleX = 1.0;
        _scaleY = 1.0;
    }

    #region Protected members

    protected virtual bool UseQueryCursor => true;

    /// <summary>
    /// Zero asks for mouse moves without throttling.
    /// </summary>
    public override double MouseMoveInterval => 0.0;

    /// <summary>
    /// Attaches event handlers to artboard.
    /// </summary>
    protected override void OnAttach()
    {
        // The scales are set before base attach, so code run during attach already sees the
        // current zoom.
        _scaleX = Artboard.ZoomFactor * Artboard.DpiScaleX;
        _scaleY = Artboard.ZoomFactor * Artboard.DpiScaleY;
        base.OnAttach();

        ZoomFactor = Artboard.ZoomFactor;
        Artboard.ZoomFactorChanged += OnZoomFactorChanged;

        // Subclasses can turn off cursor handling on the main artboard; the trimap artboard always
        // uses this handler.
        if (UseQueryCursor)
            Artboard.QueryCursor += OnQueryCursor;

        ActiveView.TrimapArtboard.QueryCursor += OnQueryCursor;
    }

    /// <summary>
    /// Detaches event handlers from artboard.
    /// </summary>
    protected override void OnDetach()
    {
        // Must match OnAttach; UseQueryCursor has to give the same value on detach, or a handler
        // is left attached.
        ActiveView.TrimapArtboard.QueryCursor -= OnQueryCursor;
        Artboard.ZoomFactorChanged -= OnZoomFactorChanged;

        if (UseQueryCursor)
            Artboard.QueryCursor -= OnQueryCursor;

        base.OnDetach();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets Scroll view
    /// </summary>
    public ScrollView Artboard => ActiveView?.Artboard;

    /// <summary>
    /// Gets the active document in the view.
    /// </summary>
    public new SkyReplacementDocument ActiveDocument => base.ActiveDocument as SkyReplacementDocument;

    /// <summary>
    /// Gets the active view.
    /// </summary>
    public new SkyReplacementView ActiveView => base.ActiveView as SkyReplacementView;

    /// <summary>
    /// Gets the active view model.
    /// </summary>
    public new SkyReplacementViewModel ActiveViewModel => base.ActiveViewModel as SkyReplacementViewModel;
    public Settings Settings => ActiveDocument?.Settings;

    #endregion

    #region Events

    /// <summary>
    /// Handles the query cursor event.
    /// </summary>
    /// <param name="sender">The event sender.</param>
    /// <param name="e">The event args.</param>
    private void OnQueryCursor(object sender, QueryCursorEventArgs e)
    {
        var artboard = (ScrollView)sender;
        // While space is held the artboard pans, and the grab cursors override any tool cursor.
        if (artboard.HandlesMouseScrolling) // pan mode
        {
            e.Cursor = artboard.IsPanning
               ? ToolCursors.Grabbing  // pan mode and mouse down
               : ToolCursors.Grab;     // pan mode and no mouse down
        }
        else
        {
            e.Cursor = OnQueryCursorCore(artboard, e);
        }

        // Marked handled in every branch so WPF does not pick a cursor of its own.
        e.Handled = true;
    }

    /// <summary>
    /// When overriden, allows custom query cursor event handling.
    /// </summary>
    /// <param name="artboard">The artboard where the event was raised.</param>
    /// <param name="e">The event data.</param>
    /// <returns>The new cursor that should be assigned to </returns>
    protected virtual Cursor OnQueryCursorCore(ScrollView artboard, System.Windows.Input.QueryCursorEventArgs e)
    {
        var matrixHost = artboard.Content as IInputElement;
        // The position is taken relative to the artboard content, which is in image space, not in
        // the scroll viewport.
        Point position = InputManager.Current.PrimaryMouseDevice.GetPosition(matrixHost);
        return OnQueryCursor(position);
    }

    /// <summary>
    /// Retrieves the cursor to show based on the cursor position
    /// </summary>
    /// <param name="position">The mouse position</param>
    /// <returns>The corresponding tool cursor</returns>
    protected virtual Cursor OnQueryCursor(Point position)
    {
        return Cursors.Arrow;
    }

    /// <summary>
    /// Occurs when the zoom factor changes.
    /// </summary>
    /// <param name="sender">The artboard.</param>
    /// <param name="e">The event participants.</param>
    private void OnZoomFactorChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        var artboard = (ScrollView)sender;

        ZoomFactor = artboard.ZoomFactor;

        _scaleX = artboard.ZoomFactor * artboard.DpiScaleX;
        _scaleY = artboard.ZoomFactor * artboard.DpiScaleY;

        // Update mouse position to reflect the new zoom. 
        // If the mouse if directly over the artboard, get the new mouse position and update the position accordingly.
        if (InputManager.Current.PrimaryMouseDevice.DirectlyOver == artboard.Content)
        {
            Point position = InputManager.Current.PrimaryMouseDevice.GetPosition((IInputElement)artboard.Content);
            PointerPosition = position;
        }

        OnZoomChanged();
    }

    /// <summary>
    /// Allows custom handling of the zoom changed event.
    /// </summary>
    protected virtual void OnZoomChanged()
    {
    }

    /// <summary>
    /// Gets or sets the current zoom factor.
    /// </summary>
    public double ZoomFactor
    {
       get => _zoomFactor;
       set => SetAndRaisePropertyChanged(ref _zoomFactor, value);
    }
    #endregion

    /// <summary>
    /// When overriden handles the key event.
    /// Return true to abort further key processing.
    /// </summary>
    /// <param name="args">The key event arguments.</param>
    /// <returns>True to abort further key processing.</returns>
    public override bool HandleKey(KeyEventArgs args)
    {
        if (args.Key == Key.Space)
        {
            // Space turns panning on both artboards on while held and off when released.
            Artboard.HandlesMouseScrolling = args.IsDown;
            ActiveView.TrimapArtboard.HandlesMouseScrolling = args.IsDown;
        }

        // Wheel zoom works only with no modifier down, leaving modified wheel moves to other
        // handlers; this runs on every key, not only space.
        bool noModifierDown = !IsAltDown && !IsControlDown && !IsShiftDown;
        Artboard.HandlesMouseWheelZooming = noModifierDown;
        ActiveView.TrimapArtboard.HandlesMouseWheelZooming = noModifierDown;

        return base.HandleKey(args);
    }

    #region Misc

    /// <summary>
    /// Scale a length in view coordinates to image coordinates taking into account zoom and dpi.
    /// </summary>
    /// <param name="length">The length to scale.</param>
    /// <returns>The scaled length.</returns>
    public Vector ScaleLength(double length)
    {
        // Multiplies by zoom times DPI: with zoom 2 and DPI scale 1.5, a length of 10 becomes 30.
        return new Vector(length * _scaleX, length * _scaleY);
    }

    /// <summary>
    /// Returns the distance between two points in view coordinates taking zoom and dpi into account.
    /// </summary>
    /// <param name="p1">The first point.</param>
    /// <param name="p2">The second pointt.</param>
    /// <returns></returns>
    public double Distance(Point p1, Point p2)
    {
        // Divides by the scale, the reverse of ScaleLength: a difference of 30 at zoom 2 and DPI
        // 1.5 gives 10.
        var dx = (p1.X - p2.X) / _scaleX;
        var dy = (p1.Y - p2.Y) / _scaleY;
        return System.Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Same as Distance without the square root, for cheaper comparisons against a squared
    /// threshold.
    /// </summary>
    public double SquaredDistance(Point p1, Point p2)
    {
        var dx = (p1.X - p2.X) / _scaleX;
        var dy = (p1.Y - p2.Y) / _scaleY;
        return dx * dx + dy * dy;
    }
    #endregion
}

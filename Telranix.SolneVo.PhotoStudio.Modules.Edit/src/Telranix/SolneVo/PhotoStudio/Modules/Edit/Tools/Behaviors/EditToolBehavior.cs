using System;
using System.Windows;
using System.Windows.Input;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors
{
    /// <summary>
    /// Represents the behavior of an Edit tool.
    /// </summary>
    public class EditToolBehavior : PhotoStudioToolBehavior
    {
        private double _xFactor;
        private double _yFactor;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditToolBehavior"/> class.
        /// </summary>
        /// <param name="toolContext">The tool context.</param>
        public EditToolBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
            _xFactor = 1.0d;
            _yFactor = 1.0d;
        }

        /// <summary>
        /// Gets a value indicating whether [use query cursor].
        /// </summary>
        /// <value><c>True</c> if [use query cursor]; otherwise, <c>false</c>.</value>
        protected virtual bool UseQueryCursor
        {
            get { return true; }
        }

        /// <summary>
        /// Ons the attach by the ToolAdorner.
        /// </summary>
        protected override void OnAttach()
        {
            // The factors are set before the base attach runs, so anything the base triggers
            // already sees the current zoom and DPI scale.
            _xFactor = Artboard.ZoomFactor * Artboard.DpiScaleX;
            _yFactor = Artboard.ZoomFactor * Artboard.DpiScaleY;

            base.OnAttach();

            ZoomFactor = Artboard.ZoomFactor;
            // This handler must be removed again in OnDetach, or the artboard keeps this behaviour
            // alive and keeps calling it.
            Artboard.ZoomFactorChanged += Artboard_ZoomFactorChanged;

            if (UseQueryCursor)
            {
                Artboard.QueryCursor += Artboard_QueryCursor;
            }
        }
        /// <summary>
        /// Ons the detach by the ToolAdorner.
        /// </summary>
        protected override void OnDetach()
        {
            Artboard.ZoomFactorChanged -= Artboard_ZoomFactorChanged;

            // UseQueryCursor must return the same value at detach as at attach, or the handler is
            // never removed or a handler that was never added is removed.
            if (UseQueryCursor)
            {
                Artboard.QueryCursor -= Artboard_QueryCursor;
            }

            // Clearing the cursor lets the next tool or the artboard choose its own cursor.
            Artboard.Cursor = null;
            base.OnDetach();
        }

        /// <summary>
        /// Gets the active artboard.
        /// </summary>
        /// <value>The active artboard.</value>
        public ScrollView? Artboard => ActiveView?.Artboard;

        /// <summary>
        /// Gets the active document.
        /// </summary>
        /// <value>The active document.</value>
        public new EditDocument? ActiveDocument => base.ActiveDocument as EditDocument;

        /// <summary>
        /// Gets the active view.
        /// </summary>
        /// <value>The active view.</value>
        public new EditView? ActiveView => base.ActiveView as EditView;

        /// <summary>
        /// Gets the active view model.
        /// </summary>
        /// <value>The active view model.</value>
        public new EditViewModel? ActiveViewModel => base.ActiveViewModel as EditViewModel;

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <value>The settings.</value>
        public EditSettings? RenderSettings => ActiveDocument?.Settings;

        private void Artboard_QueryCursor(object sender, QueryCursorEventArgs e)
        {
            ScrollView artboard = (ScrollView)sender;

            // While the space bar pan mode is active, the grab cursors take priority over the
            // tool's own cursor.
            if (artboard.HandlesMouseScrolling)
            {
                e.Cursor = artboard.IsPanning ? ToolCursors.Grabbing : ToolCursors.Grab;
                return;
            }

            e.Cursor = OnQueryCursorCore(artboard, e);
        }

        /// <summary>
        /// Called when [query cursor core].
        /// </summary>
        /// <param name="artboard">The artboard.</param>
        /// <param name="e">The <see cref="QueryCursorEventArgs"/> instance containing the event data.</param>
        protected virtual Cursor OnQueryCursorCore(ScrollView artboard, QueryCursorEventArgs e)
        {
            var content = artboard.Content as IInputElement;
            // The position is relative to the artboard content, so the tool's hit tests use image
            // coordinates rather than viewport coordinates.
            Point position = InputManager.Current.PrimaryMouseDevice.GetPosition(content);

            return OnQueryCursor(position);
        }

        /// <summary>
        /// Called when [query cursor].
        /// </summary>
        /// <param name="position">The position.</param>
        protected virtual Cursor OnQueryCursor(Point position)
        {            
            return Cursors.Arrow;
        }

        private void Artboard_ZoomFactorChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollView artboard = (ScrollView)sender;

            // Falls back to 1 when there is no artboard.
            ZoomFactor = Artboard?.ZoomFactor ?? 1d;

            // Each factor is the zoom multiplied by the DPI scale; for example, zoom 2 at 150%
            // scaling gives 3.
            _xFactor = _zoomFactor * Artboard!.DpiScaleX;
            _yFactor = _zoomFactor * Artboard!.DpiScaleY;

            var content = artboard.Content as IInputElement;

            // The pointer position is refreshed only when the mouse is over the content, so a
            // pointer outside the image does not move the tool's position.
            if (InputManager.Current.PrimaryMouseDevice.DirectlyOver == content)
            {
                PointerPosition = InputManager.Current.PrimaryMouseDevice.GetPosition(content);
            }
        }

        private double _zoomFactor;
        /// <summary>
        /// Gets or sets the 'zoom factor'.
        /// </summary>
        /// <value>The amount a radius value has to be multiplied in order to get a value behaving properly with the current 'zoom factor'.</value>
        public double ZoomFactor
        { get { return _zoomFactor; } set { SetAndRaisePropertyChanged(ref _zoomFactor, value); } }

        /// <summary>
        /// Handles a keyboard event.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        public override bool HandleKey(KeyEventArgs args)
        {
            if (args.Key == Key.Space)
            {
                // Holding space turns on pan mode and releasing it turns pan mode off again.
                Artboard!.HandlesMouseScrolling = args.IsDown;
            }

            // Wheel zoom doesn't trigger when shift or alt or control are down.
            Artboard!.HandlesMouseWheelZooming = !IsAltDown && !IsControlDown && !IsShiftDown;
            return base.HandleKey(args);
        }

        /// <summary>
        /// Corrects a radius when slider is expressed relative 
        /// to image shortest size but radius is to be rendered in absolute. 
        /// Returns corrected radius.
        /// </summary>
        public double RadiusMaxRelativeToAbsolute()
        {
            // A relative radius is a fraction of the longer image side; for example, 0.1 on a 4000
            // by 3000 image gives 400 pixels.
            return Math.Max(ActiveViewModel!.OriginalPixelWidth, ActiveViewModel.OriginalPixelHeight);
        }

        /// <summary>
        /// Corrects a radius when slider is expressed relative 
        /// to image shortest size but radius is to be rendered in absolute. 
        /// Modifies the radius provided in argument.
        /// </summary>
        public double RadiusMaxRelativeToAbsolute(double radius)
        {
            return RadiusMaxRelativeToAbsolute() * radius;
        }

        /// <summary>
        /// Corrects a radius when slider is expressed relative 
        /// to image to be rendered in absolute. Returns
        /// corrected radius.
        /// </summary>
        public double RadiusMaxAbsoluteToRelative()
        {
            // This is the inverse of the conversion above. With a 4000 pixel longer side, 400
            // pixels becomes 0.1. A zero-sized image gives infinity.
            return 1d / Math.Max(ActiveViewModel!.OriginalPixelWidth, ActiveViewModel.OriginalPixelHeight);
        }

        /// <summary>
        /// Corrects a radius when slider is expressed relative 
        /// to image to be rendered in absolute. Modifies
        /// the radius provided in argument.
        /// </summary>
        public double RadiusMaxAbsoluteToRelative(double radius)
        {
            return RadiusMaxAbsoluteToRelative() * radius;
        }

        /// <summary>
        /// Corrects a brush size when it has to be expressed relative to the viewport.
        /// Returns the corrected brush size.
        /// </summary>
        public double BrushSizeRelativeToViewportMin(double brushSize)
        {
              // The brush size is scaled by the shorter side of the viewport; for example, 0.05 in
              // an 800 by 600 viewport gives 30.
              return brushSize * Math.Min(ActiveView!.Artboard.ViewportWidth,
                                          ActiveView!.Artboard.ViewportHeight);
        }

        /// <summary>
        /// Convert the point with respect to the viewport resolution.
        /// </summary>
        public virtual Point NormalizedPointToPoint(Point point)
        {
            return ActiveViewModel!.NormalizedPointToPoint(point);
        }

        /// <summary>
        /// Convert the point Normalized ( 0 - 1 )with respect to the viewport resolution.
        /// </summary>
        public virtual Point PointToNormalizedPoint(Point point)
        {
            return ActiveViewModel!.PointToNormalizedPoint(point);
        }
    }
}

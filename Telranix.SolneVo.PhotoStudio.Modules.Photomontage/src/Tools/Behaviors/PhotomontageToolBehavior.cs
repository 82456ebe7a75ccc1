/*
 * Links a photomontage editing tool to the view's scrolling artboard. OnAttach subscribes to the
 * artboard's zoom-change and cursor-query events, and OnDetach removes them. A zoom change
 * refreshes ZoomFactor, the per-axis zoom-times-DPI values and, when the mouse is over the
 * content, PointerPosition. Cursor queries show grab cursors while the artboard handles mouse
 * scrolling; otherwise derived tools choose the cursor from the mouse position in content
 * coordinates. Key events turn Space into drag-scrolling and allow wheel zooming only while no
 * modifier key is held.
 */
using System.Windows;
using System.Windows.Input;

using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
    public class PhotomontageToolBehavior : PhotoStudioToolBehavior
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="toolContext"></param>
        public PhotomontageToolBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
            // Both scale values start at 1 until OnAttach reads the artboard's zoom and DPI.
            _ZoomFactorTransform = _ZoomFactorYTransform = 1;
        }

        #endregion

        #region Methods attach/detach

        /// <inheritdoc />
        protected override void OnAttach()
        {
            // These are set before base.OnAttach runs. For example, zoom 2 at DPI scale 1.5 gives
            // 3.
            _ZoomFactorTransform = Artboard.ZoomFactor * Artboard.DpiScaleX;
            _ZoomFactorYTransform = Artboard.ZoomFactor * Artboard.DpiScaleY;

            base.OnAttach();

            ZoomFactor = Artboard.ZoomFactor;
            // OnDetach removes these handlers again; attaching twice without a detach would
            // subscribe each handler twice.
            Artboard.ZoomFactorChanged += OnArtboardZoomChanged;
            Artboard.QueryCursor += OnQueryCursor;
        }

        /// <inheritdoc />
        protected override void OnDetach()
        {
            Artboard.ZoomFactorChanged -= OnArtboardZoomChanged;
            Artboard.QueryCursor -= OnQueryCursor;

            base.OnDetach();
        }

        #endregion

        /// <summary>
        /// Read from the active view on each access, so it is null when that view is not a
        /// PhotomontageView.
        /// </summary>
        public ScrollView Artboard => (ActiveView as PhotomontageView)?.Artboard;

        /// <summary>
        /// These hide the base members and return null when the active object is of another type.
        /// </summary>
        public new PhotomontageDocument ActiveDocument => base.ActiveDocument as PhotomontageDocument;

        public new PhotomontageView ActiveView => base.ActiveView as PhotomontageView;

        public new PhotomontageViewModel ActiveViewModel => base.ActiveViewModel as PhotomontageViewModel;

        public ContainerElement ActiveEditingContainer => ActiveViewModel?.ActiveEditingContainer;

        public SceneElementSelectionSet ElementSelectionSet => (ActiveViewModel as PhotomontageViewModel)?.ElementSelectionSet;

        public AdornerSceneNodeSet SelectionTracker => ActiveViewModel?.SelectionTracker;

        public Base2DElement SelectedElement => ElementSelectionSet?.PrimarySelection as Base2DElement;

        private void OnQueryCursor(object sender, QueryCursorEventArgs e)
        {
            ScrollView artboard = sender as ScrollView;
            // While pan mode is on, the grab cursors take precedence and the derived hook is not
            // called.
            if (artboard.HandlesMouseScrolling)
            {
                e.Cursor = artboard.IsPanning ? ToolCursors.Grabbing : ToolCursors.Grab;
                return;
            }

            e.Cursor = OnQueryCursorCore(artboard, e);
        }

        protected virtual Cursor OnQueryCursorCore(ScrollView artboard, QueryCursorEventArgs e)
        {
            IInputElement element = artboard.Content as IInputElement;
            // The position is relative to the artboard's content rather than its viewport.
            Point position = InputManager.Current.PrimaryMouseDevice.GetPosition(element);

            return OnQueryCursor(position);
        }

        /// <summary>
        /// Returns the arrow by default; derived tools override this to vary the cursor by
        /// position.
        /// </summary>
        protected virtual Cursor OnQueryCursor(Point position)
        {
            return Cursors.Arrow;
        }

        private void OnArtboardZoomChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollView artboard = sender as ScrollView;

            // Falls back to 1 when no artboard can be resolved.
            ZoomFactor = Artboard?.ZoomFactor ?? 1;

            _ZoomFactorTransform = _ZoomFactor * Artboard.DpiScaleX;
            _ZoomFactorYTransform = _ZoomFactor * Artboard.DpiScaleY;

            IInputElement element = artboard.Content as IInputElement;
            // Zooming moves the content under a still mouse, so the pointer position is re-read in
            // the new content coordinates, but only while the mouse is directly over that content.
            if (InputManager.Current.PrimaryMouseDevice.DirectlyOver == element)
                PointerPosition = InputManager.Current.PrimaryMouseDevice.GetPosition(element);
        }

        public double ZoomFactor
        {
            get { return _ZoomFactor; }
            set { SetAndRaisePropertyChanged(ref _ZoomFactor, value, nameof(ZoomFactor)); }
        }

        /// <inheritdoc />
        public override bool HandleKey(KeyEventArgs args)
        {
            if (args.Key == Key.Space)
            {
                // Space down turns drag-scrolling on and Space up turns it off, so it lasts only
                // while Space is held.
                Artboard.HandlesMouseScrolling = args.IsDown;
            }

            // This is recomputed on every key event, so holding Ctrl, for example, turns wheel
            // zooming off until Ctrl is released.
            Artboard.HandlesMouseWheelZooming = !IsAltDown && !IsControlDown && !IsShiftDown;

            return base.HandleKey(args);
        }

        /// <summary>
        /// Zoom times DPI scale per axis; zoom 1.5 with a DpiScaleY of 2 gives a Y value of 3.
        /// </summary>
        private double _ZoomFactorTransform;
        private double _ZoomFactorYTransform;

        private double _ZoomFactor;
    }
}

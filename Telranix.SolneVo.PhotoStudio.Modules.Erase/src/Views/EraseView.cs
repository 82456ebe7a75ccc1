/*
 * Shows the erase result on an artboard and, when a before/after mode is on, a second artboard
 * with the original image that follows the first one's pan and zoom. The after side is a grid
 * sized to the view model's pixel dimensions, with the rendered image under an object highlighter
 * bound to DetectionGeometry. Rendering engine state changes swap the image from the thumbnail to
 * the finished render and refresh CanDualView. Tool adorners are created in AddAdorners with
 * visibility bound to this view's boolean properties, and RemoveAdorners releases them. Commands
 * are found by reflection from their names.
 */
#pragma warning disable SA1512 // SingleLineCommentsMustNotBeFollowedByBlankLine

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Core.Adorners;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Telranix.SolneVo.PhotoStudio.Core.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Adorners;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.Models;
using Telranix.SolneVo.PhotoStudio.Modules.Erase.ViewModels;
using System.Windows.Data;
using Grid = System.Windows.Controls.Grid;

namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Views
{
    public class EraseView : PhotoStudioView
    {
        /// <summary>
        /// Only the after artboard takes the cursor. The before artboard keeps the grab cursor it
        /// was given in InitBeforeArtboard.
        /// </summary>
        public override void SetCursor(Cursor cursor)
        {
            Artboard.Cursor = cursor;
        }

        #region Properties

        /// <summary>
        /// Builds the after side. The grid holds the image and then the highlighter in the same
        /// cell, so the highlighter draws on top. The engine's StateChanged event later sets the
        /// image source.
        /// </summary>
        public EraseView(EraseViewModel viewModel) : base(viewModel)
        {
            _innerGrid = new Grid();

            // Ignore scrolling
            Artboard = new ScrollView
            {
                ViewportMargin = new Thickness(32d),
                ZoomMode = ZoomMode.FitToPreferredSize,
                Content = _innerGrid,
                HandlesMouseWheelZooming = false,
                HandlesMouseScrolling = false,
                HandlesMouseWheelScrolling = false
            };

            // The grid is sized in the view model's pixel units, and the image and highlighter are
            // given the same size, so overlays and the picture share one coordinate space.
            _innerGrid.Width = viewModel.PixelWidth;
            _innerGrid.Height = viewModel.PixelHeight;

            // Stretch.Fill makes any source fill the grid. The thumbnail shown first therefore
            // covers the same area as the finished image that replaces it.
            _image = new Image { Stretch = Stretch.Fill };
            _innerGrid.Children.Add(_image);

            // We are only showing the vectorial object and select the weather to show it or not.
            var objectHiglighter = new ObjectHighlighterControl();
            objectHiglighter.Width = viewModel.PixelWidth;
            objectHiglighter.Height = viewModel.PixelHeight;
            objectHiglighter.Background = System.Windows.Media.Brushes.White;

            _innerGrid.Children.Add(objectHiglighter);
            // The binding names the view model as its explicit source, so it does not depend on
            // this view's DataContext.
            objectHiglighter.SetBinding(ObjectHighlighterControl.GeometryProperty, new Binding("DetectionGeometry")
            {
                Source = viewModel
            });
            // Detached in DisposeManagedResources, or earlier by the handler itself when the
            // engine faults or is canceled.
            viewModel.Engine.StateChanged += OnRenderingEngineStateChanged;

            EventRouter = new EventRouter(this);
            EventRouter.InitializeKeyboardHook(ViewModel.DesignerContext);

            // The after artboard is wired here once. The before artboard is wired by the
            // BeforeArtboard setter, so both feed the same sync handler.
            Artboard.ViewChanged += OnArtboardViewChanged;
        }

        #region BeforeArtboard

        // -- Properties -------------------------------------------------------

        /// <summary>
        /// Gets or sets the artboard shown on the before side of the scene view.
        /// </summary>
        public ScrollView BeforeArtboard
        {
            get => _beforeArtboard;

            set
            {
                // The old value is captured before the field is replaced, so its handlers can
                // still be detached. Handlers change only when SetAndRaisePropertyChanged reports
                // a change, so assigning the same artboard twice does not subscribe twice.
                var old = _beforeArtboard;

                if (SetAndRaisePropertyChanged(ref _beforeArtboard, value))
                {
                    // Unregister from events on old artboard
                    if (old != null)
                    {
                        old.Loaded -= OnArtboardLoaded;
                        old.ViewChanged -= OnArtboardViewChanged;
                    }

                    // Register for events on new artboard
                    if (_beforeArtboard != null)
                    {
                        _beforeArtboard.Loaded += OnArtboardLoaded;
                        _beforeArtboard.ViewChanged += OnArtboardViewChanged;
                    }
                }
            }
        }

        public override bool SupportsDualView => true;

        /// <summary>
        /// Gets another artboard from the current one.
        /// </summary>
        /// <param name="artboard">artboard</param>
        /// <returns>
        /// ScrollView.
        /// </returns>
        private ScrollView GetOtherArtboard(ScrollView artboard)
        {
            // When no before artboard exists, this returns null for the after artboard, which is
            // why the caller uses ?.
            return artboard == Artboard ? BeforeArtboard : Artboard;
        }

        // -- Methods ----------------------------------------------------------

        /// <summary>
        /// Event callback when an artboard is loaded in the interface.
        /// </summary>
        private void OnArtboardLoaded(object sender, RoutedEventArgs e)
        {
            // Re-issues the artboard's own offsets and zoom once it is loaded. InitBeforeArtboard
            // set these before the artboard entered the interface.
            var artboard = (ScrollView)sender;
            artboard.ChangeView(artboard.HorizontalOffset, artboard.VerticalOffset, artboard.ZoomFactor);
        }

        /// <summary>
        /// Event callback when an artboard view is changed through code or user interaction.
        /// </summary>
        private void OnArtboardViewChanged(object sender, ScrollViewViewChangedEventArgs e)
        {
            var artboard = (ScrollView)sender;
            // A change that is zero on every axis starts no sync pass.
            if (e.HorizontalChange == 0 && e.VerticalChange == 0 && e.ZoomChange == 0)
            {
                return;
            }

            // The flag stops a nested call. If SyncView raises the other artboard's ViewChanged,
            // that call returns here without syncing back, so the two artboards do not update each
            // other in a loop.
            if (_syncing == false)
            {
                _syncing = true;
                GetOtherArtboard(artboard)?.SyncView(artboard);
                _syncing = false;
            }
        }

        /// <summary>
        /// True only once the engine reports Ready. OnRenderingEngineStateChanged raises change
        /// notification for this on Ready, Faulted and Canceled.
        /// </summary>
        public bool CanDualView { get { return ViewModel.Engine.State == RenderingEngineState.Ready; } }

        /// <summary>
        /// Creates the before artboard lazily and only once. It copies the after artboard's display
        /// settings and current view so both sides start aligned. Unlike the after side, it handles
        /// mouse scrolling and wheel zoom itself.
        /// </summary>
        private void InitBeforeArtboard()
        {
            if (BeforeArtboard == null)
            {
                var otherImage = new Image { Source = ViewModel.OriginalImage, Width = ViewModel.PixelWidth, Height = ViewModel.PixelHeight };
                var otherArtboard = new ScrollView
                {
                    IsDpiAware = Artboard.IsDpiAware,
                    CanScrollOutsideBounds = Artboard.CanScrollOutsideBounds,
                    ViewportMargin = Artboard.ViewportMargin,
                    ZoomMode = Artboard.ZoomMode,
                    Padding = Artboard.Padding,
                    HorizontalScrollBarVisibility = Artboard.HorizontalScrollBarVisibility,
                    VerticalScrollBarVisibility = Artboard.VerticalScrollBarVisibility,
                    Content = otherImage,
                    HandlesMouseScrolling = true,
                    HandlesMouseWheelScrolling = false,
                    HandlesMouseWheelZooming = true,
                    Cursor = ToolCursors.Grab
                };

                otherArtboard.ChangeView(Artboard.HorizontalOffset, Artboard.VerticalOffset, Artboard.ZoomFactor);
                // Assigning through the property subscribes Loaded and ViewChanged, so later pans
                // on either side stay in step.
                BeforeArtboard = otherArtboard;
                // The watermark can only be added once the adorner layer exists, so its creation
                // waits for this event.
                otherArtboard.AdornerLayerReady += OnBeforeArtboardAdornerLayerReady;
            }
        }

        private void OnBeforeArtboardAdornerLayerReady(object sender, EventArgs e)
        {
            // The handler unsubscribes itself, so the watermark is created once per before
            // artboard.
            BeforeArtboard.AdornerLayerReady -= OnBeforeArtboardAdornerLayerReady;
            WatermarkAdorner = InitWatermarkAdorner(BeforeArtboard);
        }

        /// <summary>
        /// Gets or sets the WatermarkAdorner.
        /// </summary>
        private WatermarkAdorner WatermarkAdorner { get; set; }

        /// <summary>
        /// Undoes InitBeforeArtboard. The watermark is removed from the adorner layer and the
        /// content cleared. Assigning null through the property detaches the Loaded and ViewChanged
        /// handlers.
        /// </summary>
        private void UninitBeforeArtboard()
        {
            if (BeforeArtboard != null)
            {
                if (WatermarkAdorner != null)
                {
                    BeforeArtboard.AdornerLayer.Remove(WatermarkAdorner);
                    WatermarkAdorner = null;
                }

                BeforeArtboard.Content = null;
                BeforeArtboard = null;
            }
        }

        /// <summary>
        /// Gets or sets BeforeAfter display mode we were in most recently from that of off.
        /// </summary>
        public BeforeAfterDisplayMode LastBeforeAfterDisplayMode
        {
            // Keeps the most recent mode other than Off, which the BeforeAfterDisplayMode setter
            // records. It starts as SideBySide.
            get { return _currentBeforeAfterDisplayMode; }

            set { SetAndRaisePropertyChanged(ref _currentBeforeAfterDisplayMode, value); }
        }

        public override BeforeAfterDisplayMode BeforeAfterDisplayMode
        {
            get { return _beforeAfterDisplayMode; }
            set
            {
                // Turning the mode Off only removes the before artboard from the event router's
                // scope; the artboard itself is kept. Switching back on reuses it, because
                // InitBeforeArtboard does nothing when one already exists.
                if (SetAndRaisePropertyChanged(ref _beforeAfterDisplayMode, value))
                {
                    if (_beforeAfterDisplayMode == BeforeAfterDisplayMode.Off)
                    {
                        EventRouter.RemoveScopeElement(BeforeArtboard);
                    }
                    else
                    {
                        LastBeforeAfterDisplayMode = _beforeAfterDisplayMode;
                        InitBeforeArtboard();
                    }
                }
            }
        }

        /// <summary>
        /// AddAdorners binds the matching adorner's Visibility to this property through
        /// BooleanToVisibilityConverter. False collapses the adorner without removing it from the
        /// layer.
        /// </summary>
        public bool IsCloneStampAdornerVisible
        {
            get => _isCloneStampAdornerVisible;
            set => SetAndRaisePropertyChanged(ref _isCloneStampAdornerVisible, value);
        }

        public bool IsPatchToolAdornerVisible
        {
            get => _isPatchToolAdornerVisible;
            set => SetAndRaisePropertyChanged(ref _isPatchToolAdornerVisible, value);
        }

        public bool IsBrushSelectionToolAdornerVisible
        {
            get => _isBrushSelectionToolAdornerVisible;
            set => SetAndRaisePropertyChanged(ref _isBrushSelectionToolAdornerVisible, value);
        }

        public bool IsSelectionAdornerVisible
        {
            get => _isSelectionAdornerVisible;
            set => SetAndRaisePropertyChanged(ref _isSelectionAdornerVisible, value);
        }

        #endregion

        /// <summary>
        /// Gets or sets the clone stamp adorner.
        /// </summary>
        /// <value>The clone stamp adorner.</value>
        private CloneStampAdorner CloneStampAdorner { get; set; }

        /// <summary>
        /// Gets or sets the patch tool adorner.
        /// </summary>
        /// <value>The patch tool adorner.</value>
        private PatchToolAdorner PatchToolAdorner { get; set; }

        /// <summary>
        /// Gets or sets the brush selection tool adorner.
        /// </summary>
        /// <value>The brush selection tool adorner.</value>
        private BrushSelectionToolAdorner BrushSelectionToolAdorner { get; set; }

        /// <summary>
        /// Gets or sets the selection adorner.
        /// </summary>
        /// <value>The selection adorner.</value>
        private SelectionAdorner SelectionAdorner { get; set; }

        private ObjectDetectionAdorner ObjectDetectionAdorner { get; set; }

        /// <summary>
        /// Adds the adorners.
        /// </summary>
        protected override void AddAdorners()
        {
            // Create clone stamp adorner
            CloneStampAdorner = new CloneStampAdorner(this, Artboard.Content as UIElement);
            // Each adorner targets the artboard's content, the inner grid, so it shares the
            // image's pixel coordinates. Each binding uses this view as its source.
            CloneStampAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsCloneStampAdornerVisible")
            {
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            });

            AdornerLayer.Add(CloneStampAdorner);

            // Create patch tool adorner
            PatchToolAdorner = new PatchToolAdorner(this, Artboard.Content as UIElement);
            PatchToolAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsPatchToolAdornerVisible")
            {
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            });

            AdornerLayer.Add(PatchToolAdorner);

            // Create brush selection tool adorner
            BrushSelectionToolAdorner = new BrushSelectionToolAdorner(this, Artboard.Content as UIElement);
            BrushSelectionToolAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsBrushSelectionToolAdornerVisible")
            {
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            });

            AdornerLayer.Add(BrushSelectionToolAdorner);

            // Create selection adorner
            SelectionAdorner = new SelectionAdorner(this, Artboard.Content as UIElement);
            SelectionAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsSelectionAdornerVisible")
            {
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            });

            AdornerLayer.Add(SelectionAdorner);
        }

        /// <summary>
        /// Removes the adorners.
        /// </summary>
        protected override void RemoveAdorners()
        {
            // Each adorner is removed from the layer, has its binding cleared, is disposed and is
            // set to null. The null checks make a second call, or a call before AddAdorners, do
            // nothing.
            if (CloneStampAdorner != null)
            {
                AdornerLayer.Remove(CloneStampAdorner);
                CloneStampAdorner.ClearValue(UIElement.VisibilityProperty);
                CloneStampAdorner.Dispose();
                CloneStampAdorner = null;
            }

            if (PatchToolAdorner != null)
            {
                AdornerLayer.Remove(PatchToolAdorner);
                PatchToolAdorner.ClearValue(UIElement.VisibilityProperty);
                PatchToolAdorner.Dispose();
                PatchToolAdorner = null;
            }

            if (BrushSelectionToolAdorner != null)
            {
                AdornerLayer.Remove(BrushSelectionToolAdorner);
                BrushSelectionToolAdorner.ClearValue(UIElement.VisibilityProperty);
                BrushSelectionToolAdorner.Dispose();
                BrushSelectionToolAdorner = null;
            }

            if (SelectionAdorner != null)
            {
                AdornerLayer.Remove(SelectionAdorner);
                SelectionAdorner.ClearValue(UIElement.VisibilityProperty);
                SelectionAdorner.Dispose();
                SelectionAdorner = null;
            }
        }

        /// <summary>
        /// Disposes the managed resources.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // Unhooks the engine first, so a late state change cannot touch the image while the
            // view is torn down. The before artboard is then released before the base cleanup
            // runs.
            ViewModel.Engine.StateChanged -= OnRenderingEngineStateChanged;
            UninitBeforeArtboard();
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        protected override void InitializeCommands()
        {
            var commandNamespace = typeof(ViewCommands).FullName;
            commandNamespace = commandNamespace.Substring(0, commandNamespace.LastIndexOf('.'));

            // For each entry, this looks for a type named after the command. For example, a
            // command named "Undo" maps to
            // Telranix.SolneVo.PhotoStudio.Modules.Erase.Commands.UndoCommand. Names with no such
            // type are skipped, as are types that are not SceneCommand. Each instance is built
            // with the view model.
            foreach (var command in ViewCommands.AllCommands)
            {
                var commandType = Type.GetType("Telranix.SolneVo.PhotoStudio.Modules.Erase" + ".Commands." + command.Name + "Command");
                if (commandType != null)
                {
                    if (Activator.CreateInstance(commandType, ViewModel) is SceneCommand commandInstance)
                    {
                        AddCommand(command.Name, commandInstance);
                    }
                }
            }

            // Super class implementation
            base.InitializeCommands();
        }

        #endregion

        #region Methods

        /// <summary>
        /// A thumbnail, when present, is shown while rendering runs. Faulted or Canceled ends the
        /// subscription and refreshes CanDualView. Ready is handled after the switch and swaps in
        /// the final image; the subscription is kept in that case.
        /// </summary>
        private void OnRenderingEngineStateChanged(object sender, EventArgs e)
        {
            var renderingEngine = (RenderingEngine)sender;
            switch (renderingEngine.State)
            {
                case RenderingEngineState.ThumbnailLoaded:
                    if (renderingEngine.Thumbnail != null)
                    {
                        _image.Source = renderingEngine.Thumbnail;
                    }

                    break;

                case RenderingEngineState.Faulted:
                case RenderingEngineState.Canceled:
                    renderingEngine.StateChanged -= OnRenderingEngineStateChanged;
                    this.RaisePropertyChanged("CanDualView");
                    break;
            }

            // No case in the switch handles Ready, so the final image is applied here.
            if (renderingEngine.State == RenderingEngineState.Ready)
            {
                _image.Source = renderingEngine.Image;
                this.RaisePropertyChanged("CanDualView");
            }
        }

        #endregion

        #region Variables

        private Grid _innerGrid;

        private Image _image;

        /// <summary>
        /// Holds the scroll view of the before view section.
        /// </summary>
        private ScrollView _beforeArtboard;

        /// <summary>
        /// Set only while one artboard is pushing its view to the other.
        /// </summary>
        private bool _syncing;

        /// <summary>
        /// Starts as SideBySide, so LastBeforeAfterDisplayMode has a mode before any mode has been
        /// turned on.
        /// </summary>
        private BeforeAfterDisplayMode _currentBeforeAfterDisplayMode = BeforeAfterDisplayMode.SideBySide;

        private BeforeAfterDisplayMode _beforeAfterDisplayMode;

        private bool _isCloneStampAdornerVisible;

        private bool _isPatchToolAdornerVisible;

        private bool _isBrushSelectionToolAdornerVisible;

        private bool _isSelectionAdornerVisible;

        #endregion

        #region Properties

        // -- Properties -------------------------------------------------------

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        public EraseViewModel ViewModel => (EraseViewModel)base.ViewModel;

        #endregion
    }
}

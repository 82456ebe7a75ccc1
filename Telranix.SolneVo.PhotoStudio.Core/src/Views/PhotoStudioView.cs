/*
 * Abstract base view for photo studio scenes, built on SceneView. The constructor calls the
 * InitializeCommands hook, where subclasses register commands through AddCommand. It also forwards
 * license changes to OnLicenceChanged. Assigning Artboard moves the zoom, view and adorner-layer
 * handlers onto the new scroll view, and the first AdornerLayerReady creates the watermark, calls
 * AddAdorners and zooms to fit. DisposeManagedResources unsubscribes, unregisters commands,
 * removes adorners, clears the artboard, disposes the view model and then forces garbage
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Converters;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Core.Adorners;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Core.ViewModels;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace Telranix.SolneVo.PhotoStudio.Core.Views
{
    public abstract class PhotoStudioView : SceneView
    {
        /// <summary>
        /// Holds the commands registered through AddCommand, keyed by name, so RemoveCommands can
        /// unregister those same names from the view model's command target.
        /// </summary>
        private Dictionary<string, SceneCommand> _commands = new Dictionary<string, SceneCommand>();

        /// <summary>
        /// Set after the first AdornerLayerReady builds the watermark and adorners; it blocks a
        /// second build and tells disposal whether there is anything to remove.
        /// </summary>
        private bool _adornersCreated;

        /// <summary>
        /// Plain backing field; setting it raises no change notification, unlike SupportsDualView.
        /// </summary>
        private BeforeAfterDisplayMode _beforeAfterDisplayMode;

        private bool _supportsDualView = true;

        private ScrollView _artboard;


        /// <summary>
        /// Bound together with the view model's IsWatermarkVisible in InitWatermarkAdorner to drive
        /// the watermark's Visibility.
        /// </summary>
        private bool isWatermarkAdornerEnabled = true;
        private WatermarkAdorner _watermarkAdorner;


        #region Properties
        /// <summary>
        /// InitializeCommands is virtual and runs here, before any derived constructor body, so an
        /// override cannot rely on fields that the derived constructor sets. The LicenseChanged
        /// subscription is removed in DisposeManagedResources.
        /// </summary>
        public PhotoStudioView(PhotoStudioViewModel viewModel) : base((SceneViewModel)viewModel)
        {
            InitializeCommands();
            viewModel.DesignerContext.LicenseService.LicenseChanged += OnLicenseChanged;
        }

        /// <summary>
        /// Empty hook for subclasses, called with the new flags each time the license service
        /// raises LicenseChanged.
        /// </summary>
        protected virtual void OnLicenceChanged(LicenseFlags license)
        {
        }

        private void OnLicenseChanged(object sender, LicenseFlags e)
        {
            OnLicenceChanged(e);
        }

        #region Commands

        /// <summary>
        /// A null command is ignored. A duplicate name makes Dictionary.Add throw before the
        /// command reaches the view model's command target.
        /// </summary>
        protected void AddCommand(string commandName, SceneCommand command)
        {
            if (command != null)
            {
                _commands.Add(commandName, command);
                ViewModel.CommandTarget.AddCommand(commandName, command);
            }
        }

        protected virtual void InitializeCommands()
        {
        }

        #endregion

        #region BeforeAfter

        /// <summary>
        ///     Gets or sets the display mode used when editor is in before after mode.
        /// </summary>
        public virtual BeforeAfterDisplayMode BeforeAfterDisplayMode
        {
            get { return _beforeAfterDisplayMode; }
            set { _beforeAfterDisplayMode = value; }
        }

        #endregion

        /// <summary>
        /// Only unregisters names from the command target; the local dictionary keeps its entries.
        /// </summary>
        private void RemoveCommands()
        {
            if (_commands != null)
            {
                foreach (var command in _commands)
                {
                    ViewModel.CommandTarget.RemoveCommand(command.Key);
                }
            }
        }

        #region IDisposable

        /// <summary>
        /// The watermark is removed through AdornerLayer, which reads Artboard.AdornerLayer, so it
        /// has to happen before Artboard is cleared below. The view model is disposed before the
        /// base class cleanup runs.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            ViewModel.DesignerContext.LicenseService.LicenseChanged -= OnLicenseChanged;

            RemoveCommands();

            if (_adornersCreated)
            {
                //remove adorners
                RemoveAdorners();

                //remove watermark
                if (WatermarkAdorner != null)
                {
                    AdornerLayer.Remove(WatermarkAdorner);
                    WatermarkAdorner = null;
                }
            }

            if (Artboard != null)
            {
                // Setting Artboard to null goes through its setter, which unhooks the zoom, view
                // and adorner-layer handlers from the old scroll view.
                Artboard.Content = null;
                Artboard = null;
            }

            ViewModel.Dispose();
            
            base.DisposeManagedResources();

            // force garbage collect here
            GC.Collect();
            // Each collection is followed by a wait for finalizers, so the second collection can
            // reclaim objects whose finalizers ran after the first.
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #endregion

        #region SupportsDualView

        /// <summary>
        ///     Gets or sets a value indicating whether the view is compatible with the before after view.
        /// </summary>
        public virtual bool SupportsDualView
        {
            get { return _supportsDualView; }
            set { SetAndRaisePropertyChanged(ref _supportsDualView, value, "SupportsDualView"); }
        }

        #endregion

        #region Artboard

        public override ScrollView Artboard
        {
            get { return _artboard; }

            set
            {
                var oldScrollView = _artboard;
                // The old scroll view is captured before the call because the field is already
                // overwritten when the handlers are moved. Handlers are moved only when
                // SetAndRaisePropertyChanged returns true.
                if (SetAndRaisePropertyChanged(ref _artboard, value, "Artboard"))
                {
                    if (oldScrollView != null)
                    {
                        oldScrollView.ZoomFactorChanged -= OnZoomFactorChanged;
                        oldScrollView.ViewChanged -= OnViewChanged;
                        oldScrollView.AdornerLayerReady -= OnTileAdornerLayerReady;
                    }

                    if (value != null)
                    {
                        _artboard.ParentHandlesScrolling = true;
                        _artboard.ZoomFactorChanged += OnZoomFactorChanged;
                        // The handler detaches itself after its first run, so this subscription
                        // only matters until the adorner layer is first ready.
                        _artboard.AdornerLayerReady += OnTileAdornerLayerReady;
                        _artboard.ViewChanged += OnViewChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Scrolling moves the content, so bindings on both bounds properties are told to re-read
        /// them.
        /// </summary>
        private void OnViewChanged(object sender, ScrollViewViewChangedEventArgs e)
        {
            RaisePropertyChanged("ContentBoundsInView");
            RaisePropertyChanged("ContentBoundsInVisualRoot");
        }
        #endregion

        #region Watermark
        public bool IsWatermarkAdornerEnabled
        {
            get { return isWatermarkAdornerEnabled; }
            set { SetAndRaisePropertyChanged(ref isWatermarkAdornerEnabled, value, "IsWatermarkAdornerEnabled"); }
        }

        /// <summary>
        /// The adorner is attached to the scroll view's content; content that is not a UIElement is
        /// passed as null. The two bindings are combined by IsAllTrueToVisibilityConverter into the
        /// adorner's Visibility.
        /// </summary>
        protected WatermarkAdorner InitWatermarkAdorner(ScrollView sv)
        {
            var watermarkAdorner = new WatermarkAdorner(sv.Content as UIElement);

            var multiBinding = new MultiBinding();
            multiBinding.Bindings.Add(new Binding("IsWatermarkVisible") { Source = ViewModel });
            multiBinding.Bindings.Add(new Binding("IsWatermarkAdornerEnabled") { Source = this });
            multiBinding.Converter = new IsAllTrueToVisibilityConverter();

            watermarkAdorner.SetBinding(UIElement.VisibilityProperty, multiBinding);

            sv.AdornerLayer.Add(watermarkAdorner);

            return watermarkAdorner;
        }

        #endregion

        #region Adorners

        #region Event handlers

        /// <summary>
        /// Once _adornersCreated is true it stays true for the view's lifetime, so a later artboard
        /// gets no new watermark or adorners from this handler.
        /// </summary>
        private void OnTileAdornerLayerReady(object sender, EventArgs e)
        {
            var scrollView = (ScrollView)sender;
            if (!_adornersCreated)
            {
                //Initialize watermark
                WatermarkAdorner = InitWatermarkAdorner(scrollView);

                //Generate adorners for the selected elements
                AddAdorners();
                _adornersCreated = true;
                scrollView.AdornerLayerReady -= OnTileAdornerLayerReady;
                // Zooming to fit runs only after the watermark and adorners exist on the layer.
                scrollView.ZoomToFit();
            }
        }

        /// <summary>
        /// Zoom changes alter both zoom values and the content bounds. InvalidateRequerySuggested
        /// makes WPF query CanExecute again for commands whose state depends on zoom.
        /// </summary>
        private void OnZoomFactorChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            RaisePropertyChanged("ZoomFactor");
            RaisePropertyChanged("DpiAwareZoomFactor");
            RaisePropertyChanged("ContentBoundsInView");
            RaisePropertyChanged("ContentBoundsInVisualRoot");
            //here must re-evaluate the CanExecute() of buttons
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        #region Layout

        /// <summary>
        /// Maps the content's desired-size rectangle, with its origin at 0,0, into scroll view
        /// coordinates. Returns Rect.Empty when there is no artboard, when the content is not a
        /// FrameworkElement, or when the transform throws.
        /// </summary>
        public Rect ContentBoundsInView
        {
            get
            {
                ScrollView scrollView = Artboard;
                if (scrollView != null)
                {
                    var presenter = scrollView.Content as FrameworkElement;
                    if (presenter != null)
                    {
                        try
                        {
                            Rect bounds = presenter.TransformToAncestor(scrollView)
                                .TransformBounds(new Rect(0, 0, presenter.DesiredSize.Width,
                                    presenter.DesiredSize.Height));
                            return bounds;
                        }
                        catch (Exception)
                        {
                            //TransformToAncestor sometimes throws an exception
                        }
                    }
                }

                return Rect.Empty;
            }
        }

        /// <summary>
        /// Same mapping, made relative to Application.Current.MainWindow instead. When the content
        /// is not under that window, TransformToAncestor throws and the result is Rect.Empty.
        /// </summary>
        public Rect ContentBoundsInVisualRoot
        {
            get
            {
                ScrollView scrollView = Artboard;
                if (scrollView != null)
                {
                    var presenter = scrollView.Content as FrameworkElement;
                    if (presenter != null)
                    {
                        try
                        {
                            Rect bounds = presenter.TransformToAncestor(Application.Current.MainWindow)
                                .TransformBounds(new Rect(0, 0, presenter.DesiredSize.Width,
                                    presenter.DesiredSize.Height));
                            return bounds;
                        }
                        catch (Exception)
                        {
                            //TransformToAncestor sometimes throws an exception
                        }
                    }
                }

                return Rect.Empty;
            }
        }

        /// <summary>
        /// Reads _artboard without a null check, so an artboard must be assigned before this or
        /// DpiAwareZoomFactor is read.
        /// </summary>
        public double ZoomFactor => _artboard.ZoomFactor;

        public double DpiAwareZoomFactor => _artboard.DpiAwareZoomFactor;

        #endregion

        /// <summary>
        /// Has the same precondition: Artboard must be set.
        /// </summary>
        protected AdornerLayer AdornerLayer => Artboard.AdornerLayer;

        private WatermarkAdorner WatermarkAdorner
        {
            get { return _watermarkAdorner; }
            set { _watermarkAdorner = value; }
        }

        /// <summary>
        /// Hook called once, from the first AdornerLayerReady, after the watermark has been added.
        /// </summary>
        protected virtual void AddAdorners()
        {
        }

        /// <summary>
        /// Hook called only during disposal, and only when adorners were created.
        /// </summary>
        protected virtual void RemoveAdorners()
        {
        }



        #endregion

        #region Properties

        /// <summary>
        /// The base ViewModel retyped as the PhotoStudioViewModel passed to the constructor.
        /// </summary>
        public PhotoStudioViewModel ViewModel => (PhotoStudioViewModel)base.ViewModel;
        #endregion

        #endregion
    }
}

/*
 * Hosts the photomontage design surface: a ScrollView artboard showing a SceneTreeView that holds
 * the document's page element, plus a navigator brush that paints the same tree. The constructor
 * ties the tree's size and the brush's viewbox to the page's Width and Height through bindings,
 * and the artboard re-fits its zoom whenever a layout change alters that size. Selection queries
 * go either to the shared HitTestHelper for raw hits on the tree, or to HitElementHelper for the
 * rules on selectable elements. Adorners are added to and removed from the view's adorner layer,
 * and DisposeManagedResources undoes the event hookup and bindings made in the constructor.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Controls.Converters;
using Telranix.SolneVo.DesignSurface;
using Telranix.SolneVo.DesignSurface.Models;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.DesignSurface.ViewModels;
using Telranix.SolneVo.DesignSurface.Views;
using Telranix.SolneVo.PhotoStudio.Core.Commands;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using Telranix.SolneVo.PhotoStudio.Core.Views;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Adorners;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools;
using SmokeAdorner = Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Adorners.SmokeAdorner;



namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    public partial class PhotomontageView : PhotoStudioView
    {
        #region members

        /// <summary>
        /// Created in the constructor with this view, then disposed and nulled in
        /// DisposeManagedResources.
        /// </summary>
        private HitLatencyCalculator _hitLatencyCalculator;

        /// <summary>
        /// Puts the data items dragged from the module's lists onto the page.
        /// </summary>
        private Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Drawers.DragDropOperationUI _dragDropOperationUI;

        #region views
        /// <summary>
        /// Internal so HitTestHelper can run its hit tests on it; it holds the page as its only
        /// item.
        /// </summary>
        internal SceneTreeView _sceneTreeView;
        #endregion

        #region resources
        private VisualBrush _navigatorBrush;
        #endregion

        #region data
        /// <summary>
        /// Last scene size seen; OnArtboardViewChanged compares against it to decide whether a
        /// re-fit is needed.
        /// </summary>
        private Size _sceneSize;
        #endregion

        #region tools

        /// <summary>
        /// One instance serves every hit-test query of this view, so those queries must not
        /// overlap.
        /// </summary>
        private readonly HitTestHelper _hitTestHelper;
        #endregion

        #region Adorners
        private bool _isSelectionTrackerAdornerVisible = true;
        private SelectionTrackerAdorner _selectionTrackerAdorner;
        private SmokeAdorner _smokeAdorner;
        #endregion

        #endregion

        #region public properties
        public VisualBrush NavigatorBrush
        {
            get => _navigatorBrush;
            set => SetAndRaisePropertyChanged(ref _navigatorBrush, value);
        }
        #endregion

        #region constructor
        public PhotomontageView(PhotomontageViewModel viewModel) : base(viewModel)
        {
            _hitTestHelper = new HitTestHelper(this);

            // The artboard fits the page to its viewport with a 32 unit margin and does not handle
            // mouse scrolling, wheel scrolling or wheel zooming itself.
            Artboard = new ScrollView()
            {
                ViewportMargin = new Thickness(32),
                ZoomMode = ZoomMode.FitToViewportSize,
                HandlesMouseScrolling = false,
                HandlesMouseWheelScrolling = false,
                HandlesMouseWheelZooming = false,
                BringIntoViewOnFocusChange = false
            };

            // The page is the scene element for the first child of the document's root node. It
            // also becomes the active insertion point, which GetSelectableElementCore later climbs
            // towards.
            var page = ViewModel.GetSceneElement(ViewModel.Document.RootNode.Children[0]) as PageElement;
            ViewModel.ActiveSceneInsertionPoint = page;

            _sceneTreeView = new SceneTreeView();
            _sceneTreeView.Items.Add(page);

            _sceneTreeView.SetBinding(FrameworkElement.WidthProperty, new Binding("Width")
            {
                Source = page
            });

            _sceneTreeView.SetBinding(FrameworkElement.HeightProperty, new Binding("Height")
            {
                Source = page
            });

            // Captured after the size bindings are set, as the baseline that OnArtboardViewChanged
            // compares against.
            _sceneSize = new Size(_sceneTreeView.Width, _sceneTreeView.Height);

            var border = new Border { Child = _sceneTreeView };
            Artboard.Content = border;

            NavigatorBrush = new VisualBrush(_sceneTreeView)
            {
                ViewboxUnits = BrushMappingMode.Absolute,
            };

            // WidthAndHeightToRectConverter computes the brush's Viewbox from both page
            // dimensions, so the navigator follows changes to the page size.
            var multiBinding = new MultiBinding();
            multiBinding.Bindings.Add(new Binding("Width")
            {
                Source = page
            });

            multiBinding.Bindings.Add(new Binding("Height")
            {
                Source = page
            });

            multiBinding.Converter = new WidthAndHeightToRectConverter();

            BindingOperations.SetBinding(NavigatorBrush, VisualBrush.ViewboxProperty, multiBinding);


            // Create an event router for this view
            EventRouter = new EventRouter(this);

            // Initialize the general key mappings
            EventRouter.InitializeKeyboardHook(ViewModel.DesignerContext);

            _hitLatencyCalculator = new HitLatencyCalculator(this);
            _dragDropOperationUI = new Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Drawers.DragDropOperationUI(this);

            // This handler is the first thing detached in DisposeManagedResources.
            Artboard.ViewChanged += OnArtboardViewChanged;
        }

        private void OnArtboardViewChanged(object sender, ScrollViewViewChangedEventArgs e)
        {
            if (!e.ZoomedExtentWidthChange.IsZero() || !e.ZoomedExtentHeightChange.IsZero())
            {
                Size sizeAfterLayoutChanges = new Size(_sceneTreeView.Width, _sceneTreeView.Height);
                // The re-fit runs only if the tree's own size moved beyond IsClose's tolerance,
                // for example a page resized from 800x600 to 1000x600. The extent change caused by
                // ZoomToFit itself finds the size unchanged, so fitting does not repeat endlessly.
                if (!_sceneSize.IsClose(sizeAfterLayoutChanges))
                {
                    _sceneSize = sizeAfterLayoutChanges;
                    ((ScrollView)sender).ZoomToFit();
                }
            }
        }

        #endregion

        #region events
        public override void Activated()
        {
            base.Activated();

            // Every activation makes the SelectionTool the active tool, whatever tool was active
            // before.
            ViewModel.DesignerContext.ToolManager.ActiveTool = ViewModel.DesignerContext.ToolManager.FindTool(typeof(SelectionTool));
        }

        protected override void InitializeCommands()
        {
            // Removes the last segment of a command's full type name to get the commands
            // namespace; each command name N is looked up there as a type NCommand.
            string sceneCommandsNamespace = typeof(Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands.PhotomontageCommand).FullName;
            sceneCommandsNamespace = sceneCommandsNamespace.Substring(0, sceneCommandsNamespace.LastIndexOf('.'));
            foreach (RoutedUICommand command in BaseCommands<ViewCommands, StringTable>.AllCommands)
            {
                // A command named X is looked up as the type XCommand in that namespace.
                // Type.GetType with no assembly name searches only the calling assembly and
                // mscorlib, and names with no match are skipped.
                Type commandType = Type.GetType(sceneCommandsNamespace + "." + command.Name + "Command");
                if (commandType != null)
                {
                    // A matched type needs a constructor that takes the view model, or Activator
                    // throws MissingMethodException; types that are not a SceneCommand are
                    // ignored. Base registration runs afterwards.
                    if (Activator.CreateInstance(commandType, ViewModel) is SceneCommand sceneCommand)
                        AddCommand(command.Name, sceneCommand);
                }
            }
            base.InitializeCommands();
        }

        public override bool SupportsDualView => false;
        #endregion

        #region private functions
        protected override void DisposeManagedResources()
        {
            // Detaching first keeps a late view change from calling ZoomToFit on a tree that is
            // being torn down.
            Artboard.ViewChanged -= OnArtboardViewChanged;

            // Clearing the viewbox binding, and below it the tree's size bindings and items,
            // releases the page and the tree before the fields are nulled; the base class runs
            // last.
            NavigatorBrush.ClearValue(VisualBrush.ViewboxProperty);
            NavigatorBrush = null;

            _sceneTreeView.ClearValue(FrameworkElement.WidthProperty);
            _sceneTreeView.ClearValue(FrameworkElement.HeightProperty);
            _sceneTreeView.Items.Clear();
            _sceneTreeView = null;



            _hitLatencyCalculator.Dispose();
            _hitLatencyCalculator = null;
            _dragDropOperationUI.Dispose();
            _dragDropOperationUI = null;

            base.DisposeManagedResources();
        }

        public HitTestHelper HitTestHelper => _hitTestHelper;


        #region selection

        /// <summary>
        /// Narrows the base view model; the constructor only accepts a PhotomontageViewModel.
        /// </summary>
        public PhotomontageViewModel ViewModel => (PhotomontageViewModel)base.ViewModel;

        public virtual SceneElement GetElementAtPoint(Point point, HitTestModifier hitTestModifier,
                                                      ICollection<SceneElement> ignoredElements)
        {
            var pointParameters = new PointHitTestParameters(point);
            const bool stopAfterFirstHit = true;
            const bool skipFullyContained = false;

            // A point test that stops at the first hit; the loop returns that single element, or
            // null when the list is empty.
            foreach (var tmpElement in HitTestHelper.PerformHitTest(pointParameters, hitTestModifier,
                  ignoredElements, stopAfterFirstHit, skipFullyContained))
            {
                return tmpElement;
            }

            return null;
        }

        public virtual IList<SceneElement> GetElementsAtPoint(Point point, HitTestModifier hitTestModifier)
        {
            // A 1x1 square centred on the point, e.g. (10, 20) spans x 9.5 to 10.5 and y 19.5 to
            // 20.5, so a geometry test collects every element under the point instead of stopping
            // at one.
            var rectangle = new Rect(point.X - 0.5, point.Y - 0.5, 1, 1);
            return GetElementsInRectangle(rectangle, hitTestModifier, false);
        }

        public virtual IList<SceneElement> GetElementsInRectangle(Rect rectangle, HitTestModifier hitTestModifier,
                                                                  bool skipFullyContainedSelectionInObject)
        {
            const bool stopAfterFirstHit = false;

            var rectangleParameters = new GeometryHitTestParameters(new RectangleGeometry(rectangle));

            // No elements are ignored and all hits are collected; ToList copies the helper's list
            // into a new one.
            return HitTestHelper.PerformHitTest(rectangleParameters, hitTestModifier, null, stopAfterFirstHit,
                   skipFullyContainedSelectionInObject).ToList();
        }

        /// <summary>
        /// Padding are smaller with a higher zoom factor (i.e. larger padding closer to view)
        /// </summary>
        protected double RootHitTestPadding => 8 / ZoomFactor;

        /// <summary>
        /// This method is very similar to GetSelectableElementsAtPoint, but has two main differences:
        /// - it is tailored for a single item and tries to be efficient at returning this
        /// - it gives special preference to nested element selection, such that the maximum nesting selection
        ///   switch that is done after a point hit close to an edge is one step. Additionally, the amount of
        ///   "closeness" for the bounding rectangle check for root children is much tighter.
        /// </summary>
        public virtual SceneElement GetSelectableElementAtPoint(Point point, bool selectedOnly, bool smartInvisiblePanelSelect, bool isDrillingEnabled)
        {
            // First try to hit on selected items and on selected items root children
            var hitHelper = new HitElementHelper(this, selectedOnly, smartInvisiblePanelSelect, isDrillingEnabled);
            var sceneElement = hitHelper.GetSelectableElementAtPoint(point);
            if (sceneElement != null)
                return sceneElement;

            // Then try to hit on any item or any root children.
            hitHelper = new HitElementHelper(this, selectedOnly, false, isDrillingEnabled, true, true);
            // The second helper forces smartInvisiblePanelSelect off and passes two extra true
            // arguments; it is reused for the third pass below.
            sceneElement = hitHelper.GetSelectableElementAtPoint(point);
            if (sceneElement != null)
                return sceneElement;

            // If we haven't found any potential selections yet, this must be a case where we're hitting an area that
            // is in no element's bounding box, so we turn to selection of active container if that has not been fully
            // contained by previous passes.
            if (hitHelper.GetSelectableElementsInRectangle(new Rect(point.X - RootHitTestPadding, point.Y - RootHitTestPadding, 2 * RootHitTestPadding, 2 * RootHitTestPadding)).Any(x => x.IsDesignRoot || x.IsRoot))
                return ViewModel.ActiveEditingContainer;

            // Reached when the third pass also found no design root or root. That pass tests a
            // square of side 2 * RootHitTestPadding around the point; at ZoomFactor 2 the padding
            // is 4, so the square spans the point ± 4.
            return null;
        }

        public virtual SceneElement GetSelectableElementAtPoint(Point point, bool selectedOnly)
        {
            // Shortcut that turns smart invisible panel selection on and drilling off.
            return GetSelectableElementAtPoint(point, selectedOnly, true, false);
        }

        public virtual IList<SceneElement> GetSelectableElements(HitTestParameters hitParameters, bool stopAfterFirstHit, HitTestFilterCallback filterCallback)
        {
            // Uses the same arguments as the second pass of GetSelectableElementAtPoint, with
            // selectedOnly and drilling both false.
            HitElementHelper hitHelper = new HitElementHelper(this, false, false, false, true, true);
            return hitHelper.GetSelectableElements(hitParameters, stopAfterFirstHit, filterCallback);
        }

        public virtual IList<SceneElement> GetSelectableElementsAtPoint(Point point, bool selectedOnly, bool smartInvisiblePanelSelect = false)
        {
            var hitHelper = new HitElementHelper(this, selectedOnly, smartInvisiblePanelSelect, false);
            // Same 1x1 square around the point as GetElementsAtPoint, but filtered by
            // HitElementHelper's selection rules.
            var rectangle = new Rect(point.X - 0.5, point.Y - 0.5, 1, 1);
            return hitHelper.GetSelectableElementsInRectangle(rectangle);
        }

        public virtual IList<SceneElement> GetSelectableElementsInRectangle(Rect rectangle, bool selectedOnly, bool smartInvisiblePanelSelect = false)
        {
            var hitHelper = new HitElementHelper(this, selectedOnly, smartInvisiblePanelSelect, false);
            return hitHelper.GetSelectableElementsInRectangle(rectangle);
        }

        public virtual SceneElement GetSelectableElementWithDrilling(SceneElement nodePath)
        {
            return GetSelectableElementCore(nodePath, true);
        }

        public SceneElement GetSelectableElement(SceneElement nodePath)
        {
            return GetSelectableElementCore(nodePath, false);
        }

        /// <summary>
        /// Without drilling, a hit inside nested elements selects the child of the active
        /// container that holds it; with drilling, the hit element itself.
        /// </summary>
        private SceneElement GetSelectableElementCore(SceneElement nodePath, bool isDrillingEnabled)
        {
            if (nodePath == null || isDrillingEnabled)
                return nodePath;
            // Walks up from nodePath until its parent is the active insertion point. With
            // container P and chain P > G > E, E yields G. If the container is not an ancestor,
            // the walk stops at the top and nodePath comes back unchanged; if the container is
            // null, the topmost ancestor is returned, because its null parent equals the
            // container.
            SceneElement container = ViewModel.ActiveSceneInsertionPoint;
            SceneElement element = nodePath;
            while (element.ParentNode != null && element.ParentNode != container)
                element = element.ParentNode;
            return element.ParentNode == container ? element : nodePath;
        }
        #endregion

        #region adorners
        /// <summary>
        /// Bound in AddAdorners to the selection tracker's Visibility; false collapses it through
        /// BooleanToVisibilityConverter.
        /// </summary>
        public bool IsSelectionTrackerAdornerVisible
        {
            get => _isSelectionTrackerAdornerVisible;
            set => SetAndRaisePropertyChanged(ref _isSelectionTrackerAdornerVisible, value);
        }
        public SelectionTrackerAdorner SelectionTrackerAdorner
        {
            get => _selectionTrackerAdorner;
            set { _selectionTrackerAdorner = value; }
        }
        public SmokeAdorner SmokeAdorner
        {
            get => _smokeAdorner;
            set { _smokeAdorner = value; }
        }

        protected override void AddAdorners()
        {
            // Both adorners draw over _sceneTreeView, so the tree must still exist here;
            // RemoveAdorners undoes these additions.
            SmokeAdorner = new SmokeAdorner(this, _sceneTreeView);
            AdornerLayer.Add(SmokeAdorner);

            SelectionTrackerAdorner = new SelectionTrackerAdorner(this, _sceneTreeView);
            SelectionTrackerAdorner.SetBinding(UIElement.VisibilityProperty, new Binding("IsSelectionTrackerAdornerVisible")
            {
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            });

            AdornerLayer.Add(SelectionTrackerAdorner);
        }

        protected override void RemoveAdorners()
        {
            // The null checks make a repeated call, or a call before AddAdorners, skip adorners
            // already removed. The visibility binding is cleared before Dispose so it no longer
            // references this view.
            if (SmokeAdorner != null)
            {
                AdornerLayer.Remove(SmokeAdorner);
                SmokeAdorner.Dispose();
                SmokeAdorner = null;
            }
            if (SelectionTrackerAdorner != null)
            {
                AdornerLayer.Remove(SelectionTrackerAdorner);
                SelectionTrackerAdorner.ClearValue(UIElement.VisibilityProperty);
                SelectionTrackerAdorner.Dispose();
                SelectionTrackerAdorner = null;
            }
        }

        #endregion

        #endregion
    }
}

/*
 * Draws selection, snapping and feedback outlines over an element in the photomontage view,
 * keeping their line widths constant on screen, and hosts child elements as visual children. The
 * constructor builds a set of pens whose thickness is scaled by the inverse of the view's
 * ZoomFactor. It then listens weakly for ZoomFactor changes on the view and strongly for
 * active-tool changes on the tool manager, which it reaches through the view's view model. Each
 * zoom change recomputes pen widths and notifies subclasses, and each tool change passes the tool
 * and its behavior to overridable hooks. OnRender builds a feedback geometry on demand and caches
 * it until it is invalidated, and disposal detaches both subscriptions and the children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.DesignSurface.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools;
using Telranix.SolneVo.PhotoStudio.Core.Tools.Behaviors;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Adorners
{
    /// <summary>
    /// Subclasses customise this base by overriding the hook methods (tool changes, zoom changes,
    /// feedback building, disposal) rather than by handling events themselves.
    /// </summary>
    public class AdornerBase : Adorner, INotifyPropertyChanged, IDisposable, IWeakEventListener
    {
        #region Declarations

        /// <summary>
        /// Source of ZoomFactor, ViewModel and ToolManager; it is set to null on disposal, so those
        /// members must not be used after Dispose.
        /// </summary>
        private PhotomontageView view;
        private Geometry feedback;
        /// <summary>
        /// Created on first access of Children; until then the adorner reports no visual children.
        /// </summary>
        private ObservableCollection<UIElement> children;
        /// <summary>
        /// Keeps its own list of the visuals that were added, because a Reset notification does not
        /// say which items were removed.
        /// </summary>
        private readonly List<Visual> visualChildren = new List<Visual>();
        /// <summary>
        /// Defaults to false, so a zoom change only redraws when a subclass sets this.
        /// </summary>
        private bool invalidateOnZoomFactorChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Disposed;

        bool isDisposing;
        bool isDisposed;

        Pen selectionInnerPen; public Pen SelectionInnerPen { get { return selectionInnerPen; } private set { selectionInnerPen = value; } }
        Pen selectionOuterPen; public Pen SelectionOuterPen { get { return selectionOuterPen; } private set { selectionOuterPen = value; } }
        Pen selectionDottedInnerPen; public Pen SelectionDottedInnerPen { get { return selectionDottedInnerPen; } private set { selectionDottedInnerPen = value; } }
        Pen selectionDottedOuterPen; public Pen SelectionDottedOuterPen { get { return selectionDottedOuterPen; } private set { selectionDottedOuterPen = value; } }
        Pen snappingPen; public Pen SnappingPen { get { return snappingPen; } private set { snappingPen = value; } }
        Pen grayTransparentPen; public Pen GrayTransparentPen { get { return grayTransparentPen; } private set { grayTransparentPen = value; } }
        Pen activeContainerPen; public Pen ActiveContainerPen { get { return activeContainerPen; } private set { activeContainerPen = value; } }
        Pen reparentingDashPen; public Pen ReparentingDashPen { get { return reparentingDashPen; } private set { reparentingDashPen = value; } }
        Pen selectionPen; public Pen SelectionPen { get { return selectionPen; } private set { selectionPen = value; } }
        Pen selectionDashedPen; public Pen SelectionDashedPen { get { return selectionDashedPen; } private set { selectionDashedPen = value; } }
        Pen primarySelectionInnerPen; public Pen PrimarySelectionInnerPen { get { return primarySelectionInnerPen; } private set { primarySelectionInnerPen = value; } }
        Pen primarySelectionOuterPen; public Pen PrimarySelectionOuterPen { get { return primarySelectionOuterPen; } private set { primarySelectionOuterPen = value; } }
        Pen rubberBandPen; public Pen RubberBandPen { get { return rubberBandPen; } private set { rubberBandPen = value; } }
        Pen whitePen; public Pen WhitePen { get { return whitePen; } private set { whitePen = value; } }
        Pen blackPen; public Pen BlackPen { get { return blackPen; } private set { blackPen = value; } }
        Pen whitePenShadow; public Pen WhitePenShadow { get { return whitePenShadow; } private set { whitePenShadow = value; } }
        Brush shadowBrush; public Brush ShadowBrush { get { return shadowBrush; } private set { shadowBrush = value; } }
        Brush rubberBandBrush; public Brush RubberBandBrush { get { return rubberBandBrush; } private set { rubberBandBrush = value; } }
        Pen boldWhitePen; public Pen BoldWhitePen { get { return boldWhitePen; } private set { boldWhitePen = value; } }
        Pen boldWhiteDashedPen; public Pen BoldWhiteDashedPen { get { return boldWhiteDashedPen; } private set { boldWhiteDashedPen = value; } }
        Pen whiteDashedPen; public Pen WhiteDashedPen { get { return whiteDashedPen; } private set { whiteDashedPen = value; } }
        Pen whiteDashedPenShadow; public Pen WhiteDashedPenShadow { get { return whiteDashedPenShadow; } private set { whiteDashedPenShadow = value; } }

        #endregion

        #region Construction

        /// <summary>
        /// The view must be non-null and already hold a view model with a designer context, because
        /// InvZoomFactor and ToolManager are read through it here.
        /// </summary>
        public AdornerBase(PhotomontageView view, UIElement adornedElement)
            : base(adornedElement)
        {
            // Assigned first because every InvZoomFactor read below goes through the view.
            this.view = view;
            // Mouse input passes through the adorner to the elements underneath.
            this.IsHitTestVisible = false;
            this.SnapsToDevicePixels = true;

            ReparentingDashPen = new Pen() { Thickness = 5, Brush = Brushes.Green, DashStyle = new DashStyle(new double[] { 3, 3 }, 0) };
            ActiveContainerPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 255, 255, 0)), 5 * InvZoomFactor);

            // One frozen brush is shared by all the blue pens, so it cannot be changed through any
            // one of them.
            var blue = new SolidColorBrush(Color.FromArgb(255, 29, 125, 238)); blue.Freeze();
            SnappingPen = new Pen(Brushes.Green, InvZoomFactor);
            SelectionPen = new Pen(blue, InvZoomFactor);
            SelectionInnerPen = new Pen(blue, InvZoomFactor * 2);
            SelectionOuterPen = new Pen(Brushes.White, InvZoomFactor);
            // DashStyle lengths are multiples of the pen thickness, so dash spacing scales with
            // zoom together with the width.
            SelectionDottedInnerPen = new Pen(blue, InvZoomFactor * 3) { DashStyle = new DashStyle(new double[] { 0, 2 }, 0) };
            SelectionDottedOuterPen = new Pen(Brushes.White, InvZoomFactor) { DashStyle = new DashStyle(new double[] { 0, 6 }, 0) };
            SelectionDashedPen = new Pen(blue, InvZoomFactor) { DashStyle = new DashStyle(new double[] { 6 }, 0) };

            PrimarySelectionInnerPen = new Pen(blue, 6 * InvZoomFactor);
            PrimarySelectionOuterPen = new Pen(Brushes.White, 2 * InvZoomFactor);

            RubberBandPen = new Pen(blue, 2 * InvZoomFactor);

            BoldWhitePen = new Pen(Brushes.White, 2 * InvZoomFactor);
            WhitePen = new Pen(Brushes.White, InvZoomFactor);
            BlackPen = new Pen(Brushes.Black, InvZoomFactor);
            // An alpha of 64 out of 255 makes this a mostly transparent black.
            GrayTransparentPen = new Pen(new SolidColorBrush(Color.FromArgb(64, 0, 0, 0)), InvZoomFactor);
            WhitePenShadow = new Pen(new SolidColorBrush(Color.FromArgb(192, 0, 0, 0)), 3 * InvZoomFactor);
            WhiteDashedPen = new Pen(Brushes.White, InvZoomFactor) { DashStyle = new DashStyle(new double[] { 12 }, 0) };
            BoldWhiteDashedPen = new Pen(Brushes.White, 2 * InvZoomFactor) { DashStyle = new DashStyle(new double[] { 6 }, 0) };
            WhiteDashedPenShadow = new Pen(new SolidColorBrush(Color.FromArgb(192, 0, 0, 0)), 3 * InvZoomFactor) { DashStyle = new DashStyle(new double[] { 4 }, 0) };

            ShadowBrush = new SolidColorBrush(Color.FromArgb(192, 0, 0, 0));
            RubberBandBrush = new SolidColorBrush(Color.FromArgb(70, 0, 102, 204));

            // The weak listener keeps the view from holding this adorner alive, and events come
            // back through ReceiveWeakEvent.
            PropertyChangedEventManager.AddListener(View, this, "ZoomFactor");

            // This is a strong subscription, so the tool manager keeps the adorner alive until
            // DisposeManagedResources removes the handler.
            ToolManager.ActiveToolChanged += OnToolManagerActiveToolChanged;
        }

        /// <summary>
        /// Calls the tool hook first, then the behavior hook; the behavior is the tool's
        /// DataContext when it is a PhotoStudioToolBehavior, and null otherwise or when no Tool is
        /// active.
        /// </summary>
        private void OnToolManagerActiveToolChanged(object sender, ToolEventArgs e)
        {
            var tool = e.Tool as Tool;
            OnActiveToolChanged(tool);
            OnActiveToolBehaviorChanged((tool == null) ? null : tool.DataContext as PhotoStudioToolBehavior);
        }

        /// <summary>
        /// Returns null when the active tool is not a Tool.
        /// </summary>
        public Tool ActiveTool { get { return ToolManager.ActiveTool as Tool; } }

        /// <summary>
        /// Derived the same way as the event handler derives it, so overrides see consistent
        /// values.
        /// </summary>
        public PhotoStudioToolBehavior ActiveToolBehavior { get { return (ActiveTool == null) ? null : ActiveTool.DataContext as PhotoStudioToolBehavior; } }

        protected virtual void OnActiveToolChanged(Tool tool)
        {
            // to override
        }

        protected virtual void OnActiveToolBehaviorChanged(PhotoStudioToolBehavior toolBehavior)
        {
            // to override
        }

        public bool InvalidateVisualOnZoomFactorChanged
        {
            get { return invalidateOnZoomFactorChanged; }
            protected set { invalidateOnZoomFactorChanged = value; }
        }

        /// <summary>
        /// The first read creates the collection and attaches the handler that mirrors additions
        /// and removals into the visual tree.
        /// </summary>
        public ObservableCollection<UIElement> Children
        {
            get
            {
                if (children == null)
                {
                    children = new ObservableCollection<UIElement>();
                    children.CollectionChanged += OnChildrenCollectionChanged;
                }

                return children;
            }
        }

        /// <summary>
        /// Mirrors the collection into the visual tree; every item must be a Visual or the foreach
        /// cast throws. A Reset (Clear) carries no OldItems, so the added visuals are tracked and
        /// all removed as visual children on Reset.
        /// </summary>
        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs b)
        {
            if (b.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (Visual child in visualChildren)
                    base.RemoveVisualChild(child);
                visualChildren.Clear();
            }

            if (b.NewItems != null)
                foreach (Visual child in b.NewItems)
                {
                    base.AddVisualChild(child);
                    visualChildren.Add(child);
                }

            if (b.OldItems != null)
                foreach (Visual child in b.OldItems)
                {
                    base.RemoveVisualChild(child);
                    visualChildren.Remove(child);
                }
        }

        #region Overrides

        /// <summary>
        /// Counts the public collection, which the change handler keeps in step with the visuals
        /// added through AddVisualChild.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return (children == null) ? 0 : children.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Each child is measured with the full constraint, but the adorner's own size comes from
        /// the base implementation.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (children != null)
                children.ForEach(child => child.Measure(constraint));

            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Every child is placed at the origin at its desired size; finalSize does not limit where
        /// children go.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (children != null)
                children.ForEach(child => child.Arrange(new Rect(child.DesiredSize)));

            return base.ArrangeOverride(finalSize);
        }
        #endregion

        #endregion

        #region NotifyPropertyChanged
        /// <summary>
        /// Used by OnReceivePropertyChanged to forward a ZoomFactor change to this adorner's own
        /// listeners.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Dispose Pattern

        /// <summary>
        /// The finalizer passes false, so only DisposeUnmanagedResources runs and managed cleanup
        /// and the Disposed event are skipped.
        /// </summary>
        ~AdornerBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// SuppressFinalize sits in finally so the finalizer is skipped even when cleanup throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dispose(true);
            }
            finally
            {
                GC.SuppressFinalize(this);
            }
        }

        private void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                DisposeUnmanagedResources();

                if (disposing)
                {
                    // The IsDisposing guard makes a nested Dispose call from an override skip
                    // managed cleanup instead of running it twice.
                    if (!IsDisposing)
                    {
                        IsDisposing = true;

                        // The state is marked disposed and Disposed is raised even when
                        // DisposeManagedResources throws.
                        try
                        {
                            DisposeManagedResources();
                        }
                        finally
                        {
                            IsDisposing = false;
                            IsDisposed = true;

                            if (Disposed != null)
                                Disposed(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        protected virtual void DisposeUnmanagedResources()
        {
            // to override
        }

        /// <summary>
        /// Overrides should call this base version, since it removes the subscriptions made in the
        /// constructor.
        /// </summary>
        protected virtual void DisposeManagedResources()
        {
            // to override

            if (view != null)
            {
                // Unsubscribed before view is cleared because ToolManager is reached through view.
                ToolManager.ActiveToolChanged -= OnToolManagerActiveToolChanged;
                PropertyChangedEventManager.RemoveListener(view, this, "ZoomFactor");
                view = null;
            }

            // Clearing raises Reset only after the handler is removed, so visuals recorded in
            // visualChildren are not removed from the visual tree here.
            if (children != null)
            {
                children.CollectionChanged -= OnChildrenCollectionChanged;
                children.Clear();
                children = null;
            }

            feedback = null;
        }

        /// <summary>
        /// The exception names the runtime type, so a subclass reports its own name.
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        protected void ThrowIfDisposed(string message)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name, message);
        }

        public bool IsDisposing
        {
            get { return isDisposing; }
            private set { isDisposing = value; }
        }

        public bool IsDisposed
        {
            get { return isDisposed; }
            private set { isDisposed = value; }
        }
        #endregion

        #region IWeakEventListener Members

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // The && makes the cast to PropertyChangedEventArgs run only for
            // PropertyChangedEventManager events; other managers get false.
            return (managerType == typeof(PropertyChangedEventManager) && OnReceivePropertyChanged(sender, ((PropertyChangedEventArgs)e).PropertyName));
        }

        /// <summary>
        /// Widths are recomputed from InvZoomFactor. For example, at ZoomFactor 2 the value is 0.5,
        /// so PrimarySelectionInnerPen becomes 3, RubberBandPen 1 and WhitePen 0.5. The pens are
        /// not frozen, so they change in place.
        /// </summary>
        protected virtual bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            if (propertyName == "ZoomFactor")
            {
                GrayTransparentPen.Thickness = InvZoomFactor;
                SnappingPen.Thickness = InvZoomFactor;
                WhitePen.Thickness = InvZoomFactor;
                SelectionPen.Thickness = InvZoomFactor;
                SelectionInnerPen.Thickness = InvZoomFactor * 3;
                SelectionOuterPen.Thickness = InvZoomFactor;
                SelectionDottedInnerPen.Thickness = InvZoomFactor * 3;
                SelectionDottedOuterPen.Thickness = InvZoomFactor;
                SelectionDashedPen.Thickness = InvZoomFactor;
                ReparentingDashPen.Thickness = 5 * InvZoomFactor;
                ActiveContainerPen.Thickness = 5 * InvZoomFactor;
                PrimarySelectionInnerPen.Thickness = 6 * InvZoomFactor;
                PrimarySelectionOuterPen.Thickness = 2 * InvZoomFactor;
                RubberBandPen.Thickness = 2 * InvZoomFactor;
                BlackPen.Thickness = InvZoomFactor;
                BoldWhitePen.Thickness = 2 * InvZoomFactor;
                WhitePenShadow.Thickness = 3 * InvZoomFactor;
                WhiteDashedPen.Thickness = InvZoomFactor;
                BoldWhiteDashedPen.Thickness = 2 * InvZoomFactor;
                WhiteDashedPenShadow.Thickness = 3 * InvZoomFactor;

                // A redraw is requested only when a subclass opts in through
                // InvalidateVisualOnZoomFactorChanged.
                if (InvalidateVisualOnZoomFactorChanged)
                    base.InvalidateVisual();

                // The "ZoomFactor" notification is raised after the pens are updated, so listeners
                // read the new widths; OnZoomChanged runs last.
                RaisePropertyChanged(propertyName);

                OnZoomChanged();

                // Returning true tells the weak event manager that the event was handled.
                return true;
            }
            return false;
        }
        #endregion

        #region Visual Overrides

        protected ToolManager ToolManager => ViewModel.DesignerContext.ToolManager;

        protected double ZoomFactor => view.ZoomFactor;

        protected virtual void OnZoomChanged()
        {
            // to override
        }
        /// <summary>
        /// A ZoomFactor of 0 produces positive infinity in double arithmetic rather than throwing.
        /// </summary>
        protected double InvZoomFactor => 1 / ZoomFactor;

        protected PhotomontageView View => view;

        protected PhotomontageViewModel ViewModel => view.ViewModel;

        /// <summary>
        /// A null Feedback is rebuilt here through OnBuildFeedback. The result stays cached until
        /// InvalidateFeedback sets it to null again.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Feedback == null)
                Feedback = OnBuildFeedback();

            // Geometry.Empty is compared by reference, so the default result from OnBuildFeedback
            // draws nothing but still counts as built.
            if (Feedback != null && Feedback != Geometry.Empty)
            {
                // The 3-unit shadow is drawn first and the 1-unit white line over it, leaving a
                // dark edge of (3 - 1) / 2 = 1 unit on each side.
                drawingContext.DrawGeometry(null, WhitePenShadow, Feedback);
                drawingContext.DrawGeometry(null, WhitePen, Feedback);
            }
        }

        /// <summary>
        /// The setter compares references and calls InvalidateVisual only when the geometry object
        /// changes.
        /// </summary>
        protected Geometry Feedback
        {
            get { return feedback; }
            set
            {
                if (feedback != value)
                {
                    feedback = value;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Setting null triggers a redraw, and the next OnRender calls OnBuildFeedback again.
        /// </summary>
        protected void InvalidateFeedback()
        {
            Feedback = null;
        }

        /// <summary>
        /// Subclasses return the outline to draw; null or Geometry.Empty draws nothing.
        /// </summary>
        protected virtual Geometry OnBuildFeedback()
        {
            return Geometry.Empty;
        }
        #endregion
    }
}

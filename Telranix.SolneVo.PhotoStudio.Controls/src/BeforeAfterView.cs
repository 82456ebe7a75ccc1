/*
 * Shows two pieces of content for comparison, either side by side or one above the other, with
 * grid splitters between them. OnApplyTemplate looks up the two presenters, the layout grid and
 * the splitters from the template by name and hooks the splitter events. Each splitter drag or
 * double-click, each size change and each display-mode change recomputes rectangle geometries
 * covering the left/right or top/bottom share of the control, and these are exposed as dependency
 * properties for the template to use. Padding is turned into presenter margins that leave the edge
 * facing the split unpadded in the current mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.SolneVo.Controls;
using Grid = System.Windows.Controls.Grid;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class BeforeAfterView : Control
    {
        /// <summary>
        /// Template parts are null until OnApplyTemplate finds them. They stay null if the template
        /// lacks a part or it has another type, because each lookup uses "as".
        /// </summary>
        private FrameworkElement _beforeContentPresenter;
        private FrameworkElement _afterContentPresenter;
        private Grid _rootGrid;
        private GridSplitter _hSplitter;
        private GridSplitter _vSplitter;

        #region Constructors

        /// <summary>
        /// Registers every dependency property. Only DisplayMode has a change callback; the others
        /// just carry defaults: ShowLabels is true, and the content, template and geometry
        /// properties are null.
        /// </summary>
        static BeforeAfterView()
        {
            ShowLabelsProperty = DependencyProperty.Register("ShowLabels", typeof(bool), typeof(BeforeAfterView), new PropertyMetadata(true));

            DisplayModeProperty = DependencyProperty.Register(nameof(DisplayMode), typeof(BeforeAfterDisplayMode), typeof(BeforeAfterView),
                new PropertyMetadata(default(BeforeAfterDisplayMode), DisplayModePropertyChanged));

            BeforeContentProperty = DependencyProperty.Register("BeforeContent", typeof(object), typeof(BeforeAfterView), new PropertyMetadata(null));
            AfterContentProperty = DependencyProperty.Register("AfterContent", typeof(object), typeof(BeforeAfterView), new PropertyMetadata(null));

            BeforeContentTemplateProperty = DependencyProperty.Register(nameof(BeforeContentTemplate), typeof(DataTemplate), typeof(BeforeAfterView), new PropertyMetadata(null));
            AfterContentTemplateProperty = DependencyProperty.Register(nameof(AfterContentTemplate), typeof(DataTemplate), typeof(BeforeAfterView), new PropertyMetadata(null));

            TopHalfGeometryProperty = DependencyProperty.Register(nameof(TopHalfGeometry), typeof(Geometry), typeof(BeforeAfterView), new PropertyMetadata(null));
            BottomHalfGeometryProperty = DependencyProperty.Register(nameof(BottomHalfGeometry), typeof(Geometry), typeof(BeforeAfterView), new PropertyMetadata(null));
            LeftHalfGeometryProperty = DependencyProperty.Register(nameof(LeftHalfGeometry), typeof(Geometry), typeof(BeforeAfterView), new PropertyMetadata(null));
            RightHalfGeometryProperty = DependencyProperty.Register(nameof(RightHalfGeometry), typeof(Geometry), typeof(BeforeAfterView), new PropertyMetadata(null));

            var defaultStyleKeyProperty = DefaultStyleKeyProperty;
            // Makes the control look up its default style by its own type instead of inheriting
            // the Control style.
            defaultStyleKeyProperty.OverrideMetadata(typeof(BeforeAfterView), new FrameworkPropertyMetadata(typeof(BeforeAfterView)));

            // The override adds only a change callback, so each new Padding value is pushed into
            // the presenter margins.
            PaddingProperty.OverrideMetadata(typeof(BeforeAfterView), new FrameworkPropertyMetadata(PaddingPropertyChanged));
        }

        private static void PaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BeforeAfterView)d).OnPaddingPropertyChanged();
        }

        #endregion


        #region Template

        public override void OnApplyTemplate()
        {
            // Detaches from the previous splitters before the fields are replaced. Without this, a
            // re-applied template would leave the control listening to old parts, or subscribe
            // twice to the same ones.
            if (_hSplitter != null)
            {
                _hSplitter.DragStarted -= DbgHSplitter_DragStarted;
                _hSplitter.DragCompleted -= DbgHSplitter_DragCompleted;
                _hSplitter.DragDelta -= DbgHSplitter_DragDelta;
                _hSplitter.MouseDoubleClick -= HSplitter_MouseDoubleClick;
            }

            if (_vSplitter != null)
            {
                _vSplitter.DragDelta -= DbgVSplitter_DragDelta;
                _vSplitter.DragStarted -= DbgVSplitter_DragStarted;
                _vSplitter.DragCompleted -= DbgVSplitter_DragCompleted;
                _vSplitter.MouseDoubleClick -= VSplitter_MouseDoubleClick;
            }

            base.OnApplyTemplate();

            _beforeContentPresenter = GetTemplateChild("BeforeContentPresenter") as FrameworkElement;
            _afterContentPresenter = GetTemplateChild("AfterContentPresenter") as FrameworkElement;
            _rootGrid = GetTemplateChild("LayoutRoot") as Grid;
            _hSplitter = GetTemplateChild("PART_HoritontalSplitter") as GridSplitter;
            _vSplitter = GetTemplateChild("PART_VerticalSplitter") as GridSplitter;

            // Applies margins now that the presenters exist; any Padding change made earlier found
            // null presenters and had no effect.
            OnPaddingPropertyChanged();

            if (_hSplitter != null)
            {
                _hSplitter.DragStarted += DbgHSplitter_DragStarted;
                _hSplitter.DragCompleted += DbgHSplitter_DragCompleted;
                _hSplitter.DragDelta += DbgHSplitter_DragDelta;
                _hSplitter.MouseDoubleClick += HSplitter_MouseDoubleClick;
            }

            if (_vSplitter != null)
            {
                _vSplitter.DragDelta += DbgVSplitter_DragDelta;
                _vSplitter.DragStarted += DbgVSplitter_DragStarted;
                _vSplitter.DragCompleted += DbgVSplitter_DragCompleted;
                _vSplitter.MouseDoubleClick += VSplitter_MouseDoubleClick;
            }
        }

        /// <summary>
        /// Double-click restores an equal split of rows 0 and 2. Setting row heights raises no drag
        /// event, so the top/bottom geometry is recomputed here by hand.
        /// </summary>
        private void HSplitter_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rootGrid.RowDefinitions[0].Height = new GridLength(0.5, GridUnitType.Star);
            _rootGrid.RowDefinitions[2].Height = new GridLength(0.5, GridUnitType.Star);

            UpdateTopBottomGeometry();
        }

        /// <summary>
        /// Same reset for columns 0 and 2, followed by a manual recompute of the left/right
        /// geometry.
        /// </summary>
        private void VSplitter_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rootGrid.ColumnDefinitions[0].Width = new GridLength(0.5, GridUnitType.Star);
            _rootGrid.ColumnDefinitions[2].Width = new GridLength(0.5, GridUnitType.Star);

            UpdateLeftRightGeometry();
        }

        /// <summary>
        /// The three drag handlers for each splitter all recompute, so the geometry follows the
        /// split at the start, during every move and at the end of a drag.
        /// </summary>
        void DbgVSplitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            UpdateLeftRightGeometry();
        }

        void DbgVSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            UpdateLeftRightGeometry();
        }

        void DbgVSplitter_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            UpdateLeftRightGeometry();
        }

        void DbgHSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            UpdateTopBottomGeometry();
        }

        void DbgHSplitter_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            UpdateTopBottomGeometry();
        }

        void DbgHSplitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            UpdateTopBottomGeometry();
        }

        #endregion

        

        #region ShowLabels

        public bool ShowLabels
        {
            get { return (bool)GetValue(ShowLabelsProperty); }
            set { SetValue(ShowLabelsProperty, value); }
        }

        public static readonly DependencyProperty ShowLabelsProperty;

        #endregion ShowLabels


        #region DisplayMode

        /// <summary>
        /// Copies Padding into the presenter margins but drops the side that faces the other
        /// presenter. With Padding 10 in Horizontal mode, the before presenter gets (10,10,0,10)
        /// and the after presenter gets (0,10,10,10); in Vertical mode they get (10,10,10,0) and
        /// (10,0,10,10).
        /// </summary>
        private void OnPaddingPropertyChanged()
        {
            if (_beforeContentPresenter != null)
            {
                switch (this.DisplayMode)
                {
                    case BeforeAfterDisplayMode.Horizontal:
                        _beforeContentPresenter.Margin = new Thickness(Padding.Left, Padding.Top, 0, Padding.Bottom);
                        break;

                    case BeforeAfterDisplayMode.Vertical:
                        _beforeContentPresenter.Margin = new Thickness(Padding.Left, Padding.Top, Padding.Right, 0);
                        break;

                    // Any other mode gives both presenters the full Padding.
                    default:
                        _beforeContentPresenter.Margin = this.Padding;
                        break;
                }
            }

            if (_afterContentPresenter != null)
            {
                switch (this.DisplayMode)
                {
                    case BeforeAfterDisplayMode.Horizontal:
                        _afterContentPresenter.Margin = new Thickness(0, Padding.Top, Padding.Right, Padding.Bottom);
                        break;

                    case BeforeAfterDisplayMode.Vertical:
                        _afterContentPresenter.Margin = new Thickness(Padding.Left, 0, Padding.Right, Padding.Bottom);
                        break;

                    default:
                        _afterContentPresenter.Margin = this.Padding;
                        break;
                }
            }
        }

        public event RoutedPropertyChangedEventHandler<BeforeAfterDisplayMode> DisplayModeChanged;

        public static readonly DependencyProperty DisplayModeProperty;

        public BeforeAfterDisplayMode DisplayMode
        {
            get { return (BeforeAfterDisplayMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        /// <summary>
        /// The mode change runs first, resetting the split and raising DisplayModeChanged. The
        /// margins are reapplied afterwards because which edges are unpadded depends on the new
        /// mode.
        /// </summary>
        private static void DisplayModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = ((BeforeAfterView)d);
            self.OnDisplayModeChanged((BeforeAfterDisplayMode)e.OldValue, (BeforeAfterDisplayMode)e.NewValue);

            self.OnPaddingPropertyChanged();
        }

        /// <summary>
        /// Derived classes that override this without calling the base skip both the split reset
        /// and the DisplayModeChanged event.
        /// </summary>
        protected virtual void OnDisplayModeChanged(BeforeAfterDisplayMode oldValue, BeforeAfterDisplayMode newValue)
        {
            this.Refresh();

            DisplayModeChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<BeforeAfterDisplayMode>(oldValue, newValue));
        }

        /// <summary>
        /// Puts both splits back to equal halves and rebuilds all four geometries. Before a
        /// template is applied there is no grid, so it returns without doing anything.
        /// </summary>
        private void Refresh()
        {
            if (_rootGrid == null)
            {
                return;
            }

            // Only the outer columns and rows (index 0 and 2) are sized; index 1 is left as the
            // template defines it and takes no part in the ratios.
            _rootGrid.ColumnDefinitions[0].Width = new GridLength(0.5, GridUnitType.Star);
            _rootGrid.ColumnDefinitions[2].Width = new GridLength(0.5, GridUnitType.Star);

            _rootGrid.RowDefinitions[0].Height = new GridLength(0.5, GridUnitType.Star);
            _rootGrid.RowDefinitions[2].Height = new GridLength(0.5, GridUnitType.Star);

            UpdateLeftRightGeometry();
            UpdateTopBottomGeometry();
        }


        #endregion DisplayMode

        #region BeforeContent

        public object BeforeContent
        {
            get => GetValue(BeforeContentProperty);
            set => SetValue(BeforeContentProperty, value);
        }

        public static readonly DependencyProperty BeforeContentProperty;

        #endregion BeforeContent

        #region AfterContent

        public object AfterContent
        {
            get => GetValue(AfterContentProperty);
            set => SetValue(AfterContentProperty, value);
        }

        public static readonly DependencyProperty AfterContentProperty;

        #endregion AfterContent

        #region BeforeContentTemplate

        public DataTemplate BeforeContentTemplate
        {
            get { return (DataTemplate)GetValue(BeforeContentTemplateProperty); }
            set { SetValue(BeforeContentTemplateProperty, value); }
        }

        public static readonly DependencyProperty BeforeContentTemplateProperty;

        #endregion BeforeContentTemplate

        #region AfterContentTemplate

        public DataTemplate AfterContentTemplate
        {
            get { return (DataTemplate)GetValue(AfterContentTemplateProperty); }
            set { SetValue(AfterContentTemplateProperty, value); }
        }

        public static readonly DependencyProperty AfterContentTemplateProperty;

        #endregion AfterContentTemplate

        private void UpdateLeftRightGeometry()
        {
            // The ratio is column 0's share of the two outer widths. For example, 0.5/(0.5+0.5) =
            // 0.5 with ActualWidth 800 gives a left rect of x 0, width 400 and a right rect of x
            // 400, width 400. Both widths are read through Width.Value, so they are compared in
            // whatever unit each one holds.
            double ratio = _rootGrid.ColumnDefinitions[0].Width.Value
                / (_rootGrid.ColumnDefinitions[0].Width.Value + _rootGrid.ColumnDefinitions[2].Width.Value);
            // A new geometry object is assigned on each update rather than the existing one being
            // changed, so each update is a new property value.
            this.LeftHalfGeometry = new RectangleGeometry() { Rect = new Rect(0, 0, this.ActualWidth * ratio, this.ActualHeight) };
            this.RightHalfGeometry = new RectangleGeometry() { Rect = new Rect(this.ActualWidth * ratio, 0, this.ActualWidth * (1 - ratio), this.ActualHeight) };
        }

        private void UpdateTopBottomGeometry()
        {
            // Same calculation along the vertical axis: row 0's share of the two outer heights
            // splits ActualHeight into a top rect and a bottom rect.
            double ratio = _rootGrid.RowDefinitions[0].Height.Value
                / (_rootGrid.RowDefinitions[0].Height.Value + _rootGrid.RowDefinitions[2].Height.Value);
            this.TopHalfGeometry = new RectangleGeometry() { Rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight * ratio) };
            this.BottomHalfGeometry = new RectangleGeometry() { Rect = new Rect(0, this.ActualHeight * ratio, this.ActualWidth, this.ActualHeight * (1 - ratio)) };
        }

        /// <summary>
        /// The geometries are sized in pixels from ActualWidth and ActualHeight, so they must be
        /// rebuilt whenever the control is resized, even if the split ratio has not changed.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            UpdateLeftRightGeometry();
            UpdateTopBottomGeometry();
        }

        #region TopHalfGeometry

        public Geometry TopHalfGeometry
        {
            get { return (Geometry)GetValue(TopHalfGeometryProperty); }
            set { SetValue(TopHalfGeometryProperty, value); }
        }

        public static readonly DependencyProperty TopHalfGeometryProperty;

        #endregion TopHalfGeometry

        #region BottomHalfGeometry

        public Geometry BottomHalfGeometry
        {
            get { return (Geometry)GetValue(BottomHalfGeometryProperty); }
            set { SetValue(BottomHalfGeometryProperty, value); }
        }

        public static readonly DependencyProperty BottomHalfGeometryProperty;

        #endregion BottomHalfGeometry

        #region LeftHalfGeometry

        public Geometry LeftHalfGeometry
        {
            get { return (Geometry)GetValue(LeftHalfGeometryProperty); }
            set { SetValue(LeftHalfGeometryProperty, value); }
        }

        public static readonly DependencyProperty LeftHalfGeometryProperty;

        #endregion LeftHalfGeometry

        #region RightHalfGeometry

        public Geometry RightHalfGeometry
        {
            get { return (Geometry)GetValue(RightHalfGeometryProperty); }
            set { SetValue(RightHalfGeometryProperty, value); }
        }

        public static readonly DependencyProperty RightHalfGeometryProperty;

        #endregion RightHalfGeometry
    }
}

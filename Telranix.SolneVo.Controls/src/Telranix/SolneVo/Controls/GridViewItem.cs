/*
 * A SelectorItem used as the GridView container. It holds three dependency properties
 * (focus-visual flag, focus-visual margin and content transitions) and a plain reference to a
 * GridViewItemPresenter. None of the properties has a change callback, so they only store values
 * for styles and templates to bind to.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class GridViewItem : SelectorItem
    {
        /// <summary>
        /// This is a plain field, not a dependency property, so it takes part in no binding and
        /// sends no change notice; it holds only what the last SetPresenter call stored, and null
        /// until then.
        /// </summary>
        private GridViewItemPresenter presenter;

        internal GridViewItemPresenter GetPresenter()
        {
            return presenter;
        }

        internal void SetPresenter(GridViewItemPresenter value)
        {
            presenter = value;
        }

        public bool UseSystemFocusVisuals
        {
            get { return (bool)GetValue(UseSystemFocusVisualsProperty); }
            set { SetValue(UseSystemFocusVisualsProperty, value); }
        }

        /// <summary>
        /// Defaults to false when no style or local value sets it.
        /// </summary>
        public static readonly DependencyProperty UseSystemFocusVisualsProperty =
            DependencyProperty.Register(
                "UseSystemFocusVisuals",
                typeof(bool),
                typeof(GridViewItem),
                new PropertyMetadata(false));

        public Thickness FocusVisualMargin
        {
            get { return (Thickness)GetValue(FocusVisualMarginProperty); }
            set { SetValue(FocusVisualMarginProperty, value); }
        }

        /// <summary>
        /// Defaults to a zero Thickness on all four sides.
        /// </summary>
        public static readonly DependencyProperty FocusVisualMarginProperty =
            DependencyProperty.Register(
                "FocusVisualMargin",
                typeof(Thickness),
                typeof(GridViewItem),
                new PropertyMetadata(default(Thickness)));

        public TransitionCollection ContentTransitions
        {
            get => (TransitionCollection)GetValue(ContentTransitionsProperty);
            set => SetValue(ContentTransitionsProperty, value);
        }

        /// <summary>
        /// Defaults to null, so there is no transition collection until a style or caller supplies
        /// one.
        /// </summary>
        public static readonly DependencyProperty ContentTransitionsProperty =
            DependencyProperty.Register(nameof(ContentTransitions),
                typeof(TransitionCollection), typeof(GridViewItem),
                new PropertyMetadata(null));

        static GridViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewItem), new FrameworkPropertyMetadata(typeof(GridViewItem)));
        }
    };
}

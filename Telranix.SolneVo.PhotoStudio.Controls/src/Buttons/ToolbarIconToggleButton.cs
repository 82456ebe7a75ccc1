/*
 * A 40 by 40 toggle button that recolors its SVG icon according to its check state.
 * OnIsCheckedChanged finds the ColoredSvgViewbox inside the template part PART_IconContent and
 * caches it in _icon. It then binds the icon's Color to CheckedIconColor when IsChecked is true,
 * or to IconColor otherwise. Load, Checked, Unchecked and every change of Icon all route into that
 * method, so the binding is set again after each event that can change which brush applies.
 */
using Telranix.SolneVo.PhotoStudio.Controls.Icons;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons
{
    public partial class ToolbarIconToggleButton : ToggleButton
    {
        #region Constructors

        static ToolbarIconToggleButton()
        {
            // Type-level defaults; local values and style setters override them.
            WidthProperty.OverrideMetadata(typeof(ToolbarIconToggleButton), new FrameworkPropertyMetadata(40.0));
            HeightProperty.OverrideMetadata(typeof(ToolbarIconToggleButton), new FrameworkPropertyMetadata(40.0));
        }

        public ToolbarIconToggleButton()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        #region Icon

        /// <summary>
        /// Identifies the <see cref="Icon"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ColoredSvgViewbox), typeof(ToolbarIconToggleButton), new PropertyMetadata((d, e) =>
            {
                ((ToolbarIconToggleButton) d).OnIsCheckedChanged(null, null);
            }));

        /// <summary>
        /// Each new Icon value reruns the check-state handler with null arguments, which the
        /// handler never reads.
        /// </summary>
        public ColoredSvgViewbox Icon
        {
            get => (ColoredSvgViewbox)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        #endregion

        #region IconColor

        /// <summary>
        /// Identifies the <see cref="IconColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconColorProperty =
            DependencyProperty.Register("IconColor", typeof(Brush), typeof(ToolbarIconToggleButton));

        public Brush IconColor
        {
            get => (Brush)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        #endregion

        #region CheckedIconColor

        /// <summary>
        /// Identifies the <see cref="CheckedIconColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedIconColorProperty =
            DependencyProperty.Register("CheckedIconColor", typeof(Brush), typeof(ToolbarIconToggleButton));

        public Brush CheckedIconColor
        {
            get => (Brush)GetValue(CheckedIconColorProperty);
            set => SetValue(CheckedIconColorProperty, value);
        }

        #endregion

        #region IconMargin

        /// <summary>
        /// Identifies the <see cref="IconMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconMarginProperty =
            DependencyProperty.Register("IconMargin", typeof(Thickness), typeof(ToolbarIconToggleButton), new PropertyMetadata(new Thickness(9)));

        /// <summary>
        /// Defaults to 9 units on every side when not set.
        /// </summary>
        public Thickness IconMargin
        {
            get => (Thickness)GetValue(IconMarginProperty);
            set => SetValue(IconMarginProperty, value);
        }

        #endregion
        #endregion

        #region Events

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Applies the first brush once the template exists, because earlier calls from Icon
            // changes may have found no template part.
            OnIsCheckedChanged(sender, null);
        }

        private void OnChecked(object sender, RoutedEventArgs e)
        {
            this.OnIsCheckedChanged(sender, e);
        }

        private void OnUnchecked(object sender, RoutedEventArgs e)
        {
            this.OnIsCheckedChanged(sender, e);
        }

        /// <summary>
        /// Both arguments are ignored; the result depends only on IsChecked and the cached _icon.
        /// </summary>
        private void OnIsCheckedChanged(object sender, RoutedEventArgs e)
        {
            // The lookup is retried on every call while _icon is still null, for example before
            // the template is applied, and stops once a viewbox is cached.
            if (_icon == null)
            {
                var iconContent = (ContentControl)GetTemplateChild("PART_IconContent");
                // The null-conditional leaves _icon null when the part is missing; content of any
                // other type makes the cast throw.
                _icon = (ColoredSvgViewbox)iconContent?.Content;
            }

            // IsChecked is nullable, and null (the indeterminate state) is treated as unchecked.
            if (IsChecked ?? false)
            {
                // A binding rather than a copied brush, so later changes to CheckedIconColor reach
                // the icon without rerunning this method; SetBinding replaces whatever binding
                // Color held before.
                _icon?.SetBinding(ColoredSvgViewbox.ColorProperty, new Binding("CheckedIconColor") { Source = this });
            }
            else
            {
                _icon?.SetBinding(ColoredSvgViewbox.ColorProperty, new Binding("IconColor") { Source = this });
            }
        }

        #endregion
        #region Private/Protected Members 

        private ColoredSvgViewbox _icon;
    }

    #endregion    
}

/*
 * A square toolbar button, 40 by 40 by default, that colors the SVG icon inside its template from
 * its own IconColor property. When the button loads and whenever Icon changes, UpdateColoredIcon
 * looks up the PART_IconContent template part and takes its content as a ColoredSvgViewbox. It
 * then binds that viewbox's Color to IconColor. The viewbox is cached in coloredIcon, so the
 * binding is made once, on the first call that finds the part with content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons
{
    /// <summary>
    /// Logica di interazione per ToolbarIconButton.xaml
    /// </summary>
    public partial class ToolbarIconButton : Button
    {
        /// <summary>
        /// Every change of Icon reruns UpdateColoredIcon, so the binding can be set up as soon as
        /// the template part is reachable.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ColoredSvgViewbox), typeof(ToolbarIconButton), new PropertyMetadata(new PropertyChangedCallback((d, e) => ((ToolbarIconButton)d).UpdateColoredIcon())));
        public static readonly DependencyProperty IconColorProperty = DependencyProperty.Register("IconColor", typeof(Brush), typeof(ToolbarIconButton));
        /// <summary>
        /// Defaults to 9 on all four sides.
        /// </summary>
        public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register("IconMargin", typeof(Thickness), typeof(ToolbarIconButton), new PropertyMetadata(new Thickness(9d)));

        private ColoredSvgViewbox coloredIcon;

        static ToolbarIconButton()
        {
            // These are only default values, so a local value or a style still overrides the 40 by
            // 40 size.
            WidthProperty.OverrideMetadata(typeof(ToolbarIconButton), new FrameworkPropertyMetadata(40d));
            HeightProperty.OverrideMetadata(typeof(ToolbarIconButton), new FrameworkPropertyMetadata(40d));
        }
        public ToolbarIconButton()
        {
            InitializeComponent();
        }

        public ColoredSvgViewbox Icon
        {
            get { return (ColoredSvgViewbox)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Brush IconColor
        {
            get { return (Brush)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        public Thickness IconMargin
        {
            get { return (Thickness)GetValue(IconMarginProperty); }
            set { SetValue(IconMarginProperty, value); }
        }

        /// <summary>
        /// Repeats the lookup after loading, when the template has been applied, for the case where
        /// Icon was set before the part existed.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            UpdateColoredIcon();
        }

        /// <summary>
        /// While coloredIcon is null, a missing part or empty content leaves it null and the next
        /// call tries again; once it is set, the method does nothing.
        /// </summary>
        private void UpdateColoredIcon()
        {
            if (coloredIcon == null)
            {
                ContentControl apply = (ContentControl)GetTemplateChild("PART_IconContent");
                // A direct cast, so content of any other type throws an InvalidCastException.
                coloredIcon = (ColoredSvgViewbox)apply?.Content;
                coloredIcon?.SetBinding(ColoredSvgViewbox.ColorProperty, new Binding("IconColor") { Source = this });
            }
        }
    }
}

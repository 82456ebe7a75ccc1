/*
 * A RadioButton used as a sidebar entry that exposes icon, text and color values as dependency
 * properties and switches between two control templates. Setting TemplateType replaces the whole
 * Template with the CollapsedTemplate or ExpandedTemplate resource. The other properties have no
 * callbacks or defaults and only store values.
 */
namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons
{
    using Icons;
    using System;
    using System.CodeDom.Compiler;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
   
    public partial class SidebarButton : RadioButton
    {
        #region Constructors

        public SidebarButton()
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
            DependencyProperty.Register("Icon", typeof(CommonSvgIconType?), typeof(SidebarButton));

        /// <summary>
        /// Nullable, so an unset icon is distinct from every enum member; with no default given it
        /// starts as null.
        /// </summary>
        public CommonSvgIconType? Icon
        {
            get => (CommonSvgIconType?)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        #endregion

        #region IconUriSource

        /// <summary>
        /// Identifies the <see cref="IconUriSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconUriSourceProperty =
            DependencyProperty.Register("IconUriSource", typeof(Uri), typeof(SidebarButton));

        /// <summary>
        /// A second icon source kept alongside Icon; nothing in this class chooses between the two.
        /// </summary>
        public Uri IconUriSource
        {
            get => (Uri)GetValue(IconUriSourceProperty);
            set => SetValue(IconUriSourceProperty, value);
        }

        #endregion

        #region IconColor

        /// <summary>
        /// Identifies the <see cref="IconColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconColorProperty =
            DependencyProperty.Register("IconColor", typeof(Brush), typeof(SidebarButton));

        public Brush IconColor
        {
            get => (Brush)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        #endregion

        #region Text

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SidebarButton));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        #endregion

        #region TextColorPropety

        /// <summary>
        /// The field is named TextColorPropety, but the registered name is TextColor, and that is
        /// the name XAML bindings and setters use.
        /// </summary>
        public static readonly DependencyProperty TextColorPropety =
            DependencyProperty.Register("TextColor", typeof(Brush), typeof(SidebarButton));

        public Brush TextColor
        {
            get => (Brush)GetValue(TextColorPropety);
            set => SetValue(TextColorPropety, value);
        }

        #endregion

        #region TemplateType

        /// <summary>
        /// The callback runs only when the effective value changes, so the initial default never
        /// triggers it, and setting the same value twice swaps the template only once.
        /// </summary>
        public static readonly DependencyProperty TemplateTypeProperty =
            DependencyProperty.Register("TemplateType", typeof(TemplateType), typeof(SidebarButton), new PropertyMetadata((d, e) =>
            {
                var sidebarButton = (SidebarButton)d;
                // Any value other than Collapsed or Expanded leaves the current Template in place.
                switch ((TemplateType)e.NewValue)
                {
                    case TemplateType.Collapsed:
                        // Uses the indexer on the button's own Resources, which searches that
                        // dictionary and its merged dictionaries but not the resources of ancestor
                        // elements as FindResource would.
                        sidebarButton.Template = (ControlTemplate)sidebarButton.Resources["CollapsedTemplate"];
                        break;
                    case TemplateType.Expanded:
                        sidebarButton.Template = (ControlTemplate)sidebarButton.Resources["ExpandedTemplate"];
                        break;
                }
            }));

        public TemplateType TemplateType
        {
            get => (TemplateType)GetValue(TemplateTypeProperty);
            set => SetValue(TemplateTypeProperty, value);
        }

        #endregion
        #endregion

        #region Private/Protected Members 

        #endregion
    }
}

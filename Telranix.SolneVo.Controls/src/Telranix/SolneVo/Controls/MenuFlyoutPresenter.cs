/*
 * Items control that carries the presentation settings for a menu flyout: a corner radius, a
 * switch for the default shadow, and header and footer content with their templates. Each setting
 * is a dependency property with no change callback, so the class reacts to none of them and leaves
 * their use to styles and bindings. The static constructor points the default style key at this
 * type so that a style keyed by it is applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class MenuFlyoutPresenter : ItemsControl
    {
        #region Members

        #region Properties

        /// <summary>
        /// Defaults to an all-zero CornerRadius, which means square corners until a style or a
        /// caller sets a radius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(MenuFlyoutPresenter), new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Defaults to true, so the default shadow stays on unless something turns it off.
        /// </summary>
        public static readonly DependencyProperty IsDefaultShadowEnabledProperty = DependencyProperty.Register("IsDefaultShadowEnabled", typeof(bool), typeof(MenuFlyoutPresenter), new PropertyMetadata(true));

        /// <summary>
        /// Header and Footer hold any content and default to null; each has its own DataTemplate
        /// property below.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(MenuFlyoutPresenter), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(MenuFlyoutPresenter), new PropertyMetadata(null));

        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer", typeof(object), typeof(MenuFlyoutPresenter), new PropertyMetadata(null));

        public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.Register("FooterTemplate", typeof(DataTemplate), typeof(MenuFlyoutPresenter), new PropertyMetadata(null));

        #endregion

        #endregion

        #region Methods

        #region Constructors

        static MenuFlyoutPresenter()
        {
            // Without this, the control would take ItemsControl's default style instead of one
            // keyed by MenuFlyoutPresenter.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuFlyoutPresenter), new FrameworkPropertyMetadata(typeof(MenuFlyoutPresenter)));
        }

        public MenuFlyoutPresenter()
        {
        }

        #endregion

        #region Properties

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public bool IsDefaultShadowEnabled
        {
            get { return (bool)GetValue(IsDefaultShadowEnabledProperty); }
            set { SetValue(IsDefaultShadowEnabledProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public object Footer
        {
            get { return GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        public DataTemplate FooterTemplate
        {
            get { return (DataTemplate)GetValue(FooterTemplateProperty); }
            set { SetValue(FooterTemplateProperty, value); }
        }

        #endregion

        #endregion
    }
}

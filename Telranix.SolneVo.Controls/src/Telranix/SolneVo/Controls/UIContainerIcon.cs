/*
 * Defines an icon whose appearance comes from arbitrary content. Content accepts any object, and
 * the ContentProperty attribute lets XAML place a child element written between the tags straight
 * into Content. The static constructor sets the default style key to UIContainerIcon, so a style
 * keyed to this type is looked up for it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Empowering user interface development with composable icons
    /// https://blogs.windows.com/windowsdeveloper/2019/01/29/empowering-user-interface-development-with-composible-icons/
    /// </summary>
    [DefaultProperty("Content")]
    [ContentProperty("Content")]
    public sealed class UIContainerIcon : IconElement
    {
        public static readonly DependencyProperty ContentProperty;

        static UIContainerIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIContainerIcon), new FrameworkPropertyMetadata(typeof(UIContainerIcon)));

            ContentProperty = DependencyProperty.Register(nameof(Content), typeof(object), typeof(UIContainerIcon), new PropertyMetadata(null));
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

    }
}

/*
 * Menu variant whose only change is keying its default style to its own type, so a theme can style
 * it apart from Menu.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class MenuBar : Menu
    {
        #region "constructors"

        static MenuBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MenuBar),
                new FrameworkPropertyMetadata(typeof(MenuBar)));
        }

        #endregion
    }
}

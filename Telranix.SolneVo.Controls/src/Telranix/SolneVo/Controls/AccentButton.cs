/*
 * Declares a Button subclass whose default style is looked up by its own type key.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class AccentButton : Button
    {
        static AccentButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AccentButton), new FrameworkPropertyMetadata(typeof(AccentButton)));
        }
    }
}

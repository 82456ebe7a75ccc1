using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Declares a Button subclass whose default style is looked up by its own type key.
    /// </summary>
    public class OutlineButton : Button
    {
        static OutlineButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OutlineButton), new FrameworkPropertyMetadata(typeof(OutlineButton)));
        }
    }
}

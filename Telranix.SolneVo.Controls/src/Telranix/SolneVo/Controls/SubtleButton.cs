using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Declares a Button subclass whose default style is looked up by its own type key.
    /// </summary>
    public class SubtleButton : Button
    {
        static SubtleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubtleButton), new FrameworkPropertyMetadata(typeof(SubtleButton)));
        }
    }
}

using Telranix.SolneVo.Controls;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// Its look comes only from the style keyed to this type.
    /// </summary>
    public class OutlineToggleButton : ToggleButton
    {
        static OutlineToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OutlineToggleButton), new FrameworkPropertyMetadata(typeof(OutlineToggleButton)));
        }
    }
}

/*
 * A toggle button built directly on the WPF ToggleButton primitive, given its own default style
 * key so that a style keyed by OutlineToggleButton applies.
 */
using Telranix.SolneVo.Controls;
using System.Windows;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class OutlineToggleButton : ToggleButton
    {
        static OutlineToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OutlineToggleButton), new FrameworkPropertyMetadata(typeof(OutlineToggleButton)));
        }
    }
}

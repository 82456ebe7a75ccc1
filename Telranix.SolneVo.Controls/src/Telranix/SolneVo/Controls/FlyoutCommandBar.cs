/*
 * A CommandBar whose only change is its default style key, so the theme style for FlyoutCommandBar
 * replaces CommandBar's.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class FlyoutCommandBar : CommandBar
    {
        static FlyoutCommandBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FlyoutCommandBar), new FrameworkPropertyMetadata(typeof(FlyoutCommandBar)));
        }
    }
}

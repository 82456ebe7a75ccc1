/*
 * Container that FlipView wraps around each item that is not already one. It only sets its default
 * style key, so its own theme style applies.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    public class FlipViewItem : ContentControl
    {
        static FlipViewItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipViewItem), new FrameworkPropertyMetadata(typeof(FlipViewItem)));
        }
    }
}

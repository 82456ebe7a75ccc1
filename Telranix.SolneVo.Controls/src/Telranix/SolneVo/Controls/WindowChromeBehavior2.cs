using System.Windows;
using System.Windows.Shell;
using Microsoft.Xaml.Behaviors;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Replaces the window's system chrome with a client-drawn one: no caption, the system
    /// resize border kept, so a <see cref="WindowTitleBar"/> can draw the title area.
    /// </summary>
    public class WindowChromeBehavior2 : Behavior<Window>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            WindowChrome.SetWindowChrome(AssociatedObject, new WindowChrome
            {
                CaptionHeight = 0,
                GlassFrameThickness = new Thickness(0),
                ResizeBorderThickness = SystemParameters.WindowResizeBorderThickness,
                UseAeroCaptionButtons = false,
            });
        }

        protected override void OnDetaching()
        {
            WindowChrome.SetWindowChrome(AssociatedObject, null);
            base.OnDetaching();
        }
    }
}

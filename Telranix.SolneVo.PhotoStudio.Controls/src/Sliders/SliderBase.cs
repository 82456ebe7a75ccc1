/*
 * Slider that shows a hand cursor and lets a drag begin when the pointer slides onto the thumb
 * with the left button already held.
 */
#nullable enable
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Controls.Sliders
{
    public class SliderBase : Slider
    {
        private Thumb? _control;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Cursor = Cursors.Hand;

            if (_control == null)
            {
                if (GetTemplateChild("PART_Track") is Track track)
                {
                    _control = track.Thumb;

                    // Allow to remap thumb on mouse over with left button down
                    _control.MouseEnter += Control_OnMouseEnter;
                }
            }
        }

        private void Control_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Thumb starts dragging on a left button down, so raising a synthetic one on the
                // thumb makes it capture the mouse as if pressed there.
                var args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left)
                {
                    RoutedEvent = MouseLeftButtonDownEvent,
                };
                ((Thumb)sender).RaiseEvent(args);
            }
        }
    }
}

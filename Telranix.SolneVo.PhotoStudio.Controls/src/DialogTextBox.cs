/*
 * A text box that makes WPF resolve its default style by the DialogTextBox type key instead of the
 * base's key.
 */
using Telranix.SolneVo.Controls;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class DialogTextBox : TextBox
    {
        static DialogTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogTextBox), new FrameworkPropertyMetadata(typeof(DialogTextBox)));
        }

    }
}

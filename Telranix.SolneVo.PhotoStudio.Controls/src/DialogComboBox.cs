/*
 * A combo box whose static constructor makes WPF look up its default style by the DialogComboBox
 * type key.
 */
using Telranix.SolneVo.Controls;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class DialogComboBox : ComboBox
    {
        static DialogComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogComboBox), new FrameworkPropertyMetadata(typeof(DialogComboBox)));
        }
    }
}

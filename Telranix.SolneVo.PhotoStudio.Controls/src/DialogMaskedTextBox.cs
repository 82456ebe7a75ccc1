/*
 * A masked text box that takes its default style from the DialogMaskedTextBox type key, not from
 * the base's key.
 */
using Telranix.SolneVo.Controls;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class DialogMaskedTextBox : MaskedTextBox
    {
        static DialogMaskedTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogMaskedTextBox), new FrameworkPropertyMetadata(typeof(DialogMaskedTextBox)));
        }
    }
}

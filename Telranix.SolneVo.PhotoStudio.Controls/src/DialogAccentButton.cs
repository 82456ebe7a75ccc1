/*
 * Gives the accent dialog button its own default style key, so WPF looks up a style keyed by this
 * type.
 */
using Telranix.SolneVo.Controls;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class DialogAccentButton : DialogButton
    {
        static DialogAccentButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogAccentButton), new FrameworkPropertyMetadata(typeof(DialogAccentButton)));
        }
    }
}

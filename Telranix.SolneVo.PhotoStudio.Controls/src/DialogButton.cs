/*
 * A dialog button that looks up a style keyed by its own type and shows a hand cursor by default,
 * on top of the inherited Button behaviour.
 */
using Telranix.SolneVo.Controls;
using System.Windows;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class DialogButton : Button
    {
        static DialogButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogButton), new FrameworkPropertyMetadata(typeof(DialogButton)));
            CursorProperty.OverrideMetadata(typeof(DialogButton), new FrameworkPropertyMetadata(Cursors.Hand));
        }
    }
}

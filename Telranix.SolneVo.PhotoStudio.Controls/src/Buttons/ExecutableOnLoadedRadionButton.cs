/*
 * A radio button that runs its Command once with CommandParameter when the Command is assigned
 * while the button is already checked and the command can execute; alreadyChecked stops later
 * Command changes from running it again.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons;

public class ExecutableOnLoadedRadionButton : RadioButton
{
    private bool alreadyChecked;

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.Property.Name == nameof(Command) && !alreadyChecked)
        {
            if (IsChecked == true)
            {
                if (Command != null && Command.CanExecute(CommandParameter))
                {
                    alreadyChecked = true;
                    Command.Execute(CommandParameter);
                }
            }
        }
    }
}

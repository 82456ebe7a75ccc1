/*
 * A radio button for a favourite color with a delete action. The user of the control supplies
 * DeleteCommand and DeleteCommandParameter. The two handlers suppress the context menu when no
 * delete command is set, and run the command when the delete item is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons;

public partial class FavoriteColorButton : RadioButton
{
    private static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register(nameof(DeleteCommand), typeof(ICommand),
        typeof(FavoriteColorButton));

    private static readonly DependencyProperty DeleteCommandParameterProperty = DependencyProperty.Register(nameof(DeleteCommandParameter), typeof(object),
        typeof(FavoriteColorButton));

    public FavoriteColorButton()
    {
        InitializeComponent();
    }

    public ICommand DeleteCommand
    {
        get => (ICommand)GetValue(DeleteCommandProperty);
        set => SetValue(DeleteCommandProperty, value);
    }

    public object DeleteCommandParameter
    {
        get => GetValue(DeleteCommandParameterProperty);
        set => SetValue(DeleteCommandParameterProperty, value);
    }

    private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        // Marking the event handled cancels opening the menu, so the menu appears only when a
        // delete command exists.
        e.Handled = DeleteCommand == null;
    }

    private void DeleteItemClick(object sender, RoutedEventArgs e)
    {
        DeleteCommand?.Execute(DeleteCommandParameter);
    }
}

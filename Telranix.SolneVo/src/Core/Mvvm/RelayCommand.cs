using System;
using System.Windows.Input;

namespace Telranix.SolneVo.Core.Mvvm;

/// <summary>
/// Command that runs a delegate; CanExecute is re-queried with WPF's CommandManager.
/// </summary>
public class RelayCommand : ICommand
{
    private readonly Action _execute;
    private readonly Func<bool> _canExecute;

    public RelayCommand(Action execute, Func<bool> canExecute = null)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged
    {
        // WPF keeps RequerySuggested handlers only weakly, so a subscriber must hold its own
        // reference to the handler.
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    /// <summary>
    /// With no predicate, the command can always execute.
    /// </summary>
    public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

    /// <summary>
    /// Both Execute and CanExecute ignore the parameter.
    /// </summary>
    public void Execute(object parameter) => _execute();
}

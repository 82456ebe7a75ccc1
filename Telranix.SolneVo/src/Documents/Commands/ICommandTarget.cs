/*
 * Command target contract: a name-keyed set of ICommand objects that can be added, removed and
 * cleared, checked with CanExecute and run with Execute, plus a CommandChanged event.
 */
using System.Windows.Input;
namespace Telranix.SolneVo.Documents.Commands
{
    public interface ICommandTarget
    {
        event CommandChangedEventHandler CommandChanged;
        void AddCommand(string commandName, ICommand command);
        void Execute(string commandName, object parameter);
        bool CanExecute(string commandName, object parameter);
        void RemoveCommand(string commandName);
        void ClearCommands();
        ICommandCollection Commands { get; }
    }
}

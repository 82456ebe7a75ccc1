/*
 * Maps command names to ICommand objects and runs them by name: for a name it does not hold,
 * CanExecute is false and Execute does nothing. Each AddCommand, and each RemoveCommand or
 * ClearCommands that removes something, raises CommandChanged with one added and one removed
 * collection, and one of the two is always empty.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Telranix.SolneVo.Documents.Commands;

/// <summary>
/// Holds commands by name for the command service. Adding under a name already held replaces
/// the command; CommandChanged reports the names added or removed.
/// </summary>
public class CommandTarget : ICommandTarget
{
	private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();
	private readonly CommandCollection _names = new CommandCollection();

	public event CommandChangedEventHandler CommandChanged;

	public ICommandCollection Commands => _names;

	public void AddCommand(string commandName, ICommand command)
	{
		// The indexer overwrites a command already held under this name, where Dictionary.Add
		// would throw.
		_commands[commandName] = command;
		_names.Add(commandName);
		var added = new CommandCollection();
		added.Add(commandName);
		CommandChanged?.Invoke(this, new CommandChangedEventArgs(added, new CommandCollection()));
	}

	public void RemoveCommand(string commandName)
	{
		// A name that is not held raises no event.
		if (!_commands.Remove(commandName))
			return;
		_names.Remove(commandName);
		var removed = new CommandCollection();
		removed.Add(commandName);
		CommandChanged?.Invoke(this, new CommandChangedEventArgs(new CommandCollection(), removed));
	}

	public void ClearCommands()
	{
		if (_commands.Count == 0)
			return;
		var removed = new CommandCollection();
		// The names are copied out first, because Clear empties the key collection that the event
		// must report.
		foreach (var name in _commands.Keys)
			removed.Add(name);
		_commands.Clear();
		foreach (string name in removed)
			_names.Remove(name);
		CommandChanged?.Invoke(this, new CommandChangedEventArgs(new CommandCollection(), removed));
	}

	public bool CanExecute(string commandName, object parameter)
	{
		// The && stops early, so the command's own CanExecute runs only when the name is held.
		return _commands.TryGetValue(commandName, out var command) && command.CanExecute(parameter);
	}

	public void Execute(string commandName, object parameter)
	{
		if (_commands.TryGetValue(commandName, out var command))
			command.Execute(parameter);
	}
}

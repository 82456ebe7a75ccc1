/*
 * Routes named commands to registered targets: a caller either passes a target or lets the service
 * pick the first registered target whose command list holds the name, then asks it whether the
 * command can run or runs it.
 */
using System.Collections.Generic;

namespace Telranix.SolneVo.Documents.Commands;

public partial class CommandService : ICommandService
{
	private readonly List<ICommandTarget> _commandTargets;

	public CommandService()
	{
		_commandTargets = new List<ICommandTarget>();
	}

	#region Private methods

	/// <summary>
	/// Finds the target for the given command.
	/// </summary>
	/// <param name="commandName">Name of the command.</param>
	/// <returns>Target if exists, otherwise null.</returns>
	private ICommandTarget FindTarget(string commandName)
	{
		// Targets are searched in registration order, so when two targets list the same name, the
		// one added earlier wins.
		foreach (ICommandTarget target in _commandTargets)
		{
			if (target.Commands.Contains(commandName) != false)
			{
				return target;
			}
		}
		return null;
	}

	#endregion

	#region ICommandService Members

	public void AddTarget(ICommandTarget target)
	{
		_commandTargets.Add(target);
	}

	public bool CanExecute(string commandName, object parameter, ICommandTarget target = null)
	{
		// An explicit target skips the lookup, and with no target found the result is false.
		if (target == null) target = FindTarget(commandName);
		return (target != null) && target.CanExecute(commandName, parameter);
	}

	public void Execute(string commandName, object parameter, ICommandTarget target = null)
	{
		if (target == null) target = FindTarget(commandName);
		// With no target found, the call does nothing and raises no error.
		if (target != null) target.Execute(commandName, parameter);
	}

	public void RemoveTarget(ICommandTarget target)
	{
		_commandTargets.Remove(target);
	}

	#endregion
}

using System.Windows;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

public static class RoutedCommandExtensions
{
	/// <summary>
	/// Executes the command only when it can execute on the target; returns whether it ran.
	/// </summary>
	public static bool TryExecute(this RoutedCommand command, object parameter, IInputElement target)
	{
		if (!command.CanExecute(parameter, target))
			return false;
		command.Execute(parameter, target);
		return true;
	}
}

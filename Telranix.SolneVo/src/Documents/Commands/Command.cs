using System;
using System.Windows.Input;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Documents.Commands;

public partial class Command : DisposableObject, ICommand
{
	#region ICommand Members

	/// <summary>
	///	Event raised when CanExecute changes
	/// </summary>
	public event EventHandler? CanExecuteChanged;

	/// <summary>
	///	Notifies all the handlers of CanExecute changes
	/// </summary>
	public void NotifyCanExecuteChanged()
	{
		// Does nothing while no handler is subscribed.
		CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	///	Notifies all the handlers of CanExecute changes
	/// </summary>
	public void OnCanExecuteChanged()
	{
		// Raises the same event with the same arguments as NotifyCanExecuteChanged.
		CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}

	#endregion
}

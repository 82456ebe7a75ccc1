/*
 * Two ICommand wrappers around delegates, one taking the raw object parameter and one casting it
 * to T. Both forward CanExecuteChanged to CommandManager.RequerySuggested, so WPF asks CanExecute
 * again on its own requery rather than on a call from the owner.
 */
using System;
using System.Windows.Input;

namespace SolneVo.Controls.Commands
{
	/// <summary>
	/// Command running a handler that takes the command parameter.
	/// </summary>
	public class RelayCommandOld : ICommand
	{
		private readonly Action<object> _execute;
		private readonly Predicate<object> _canExecute;

		public RelayCommandOld(Action<object> execute)
			: this(execute, null)
		{
		}

		public RelayCommandOld(Action<object> execute, Predicate<object> canExecute)
		{
			// A null handler throws here, so Execute never meets a null delegate.
			_execute = execute ?? throw new ArgumentNullException(nameof(execute));
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			// Without a predicate the command can always run.
			return _canExecute == null || _canExecute(parameter);
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}
	}

	/// <summary>
	/// Command with a typed parameter.
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		private readonly Action<T> _execute;
		private readonly Predicate<T> _canExecute;

		public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
		{
			_execute = execute ?? throw new ArgumentNullException(nameof(execute));
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			// The parameter must be a T; for a value-type T, a null parameter fails when unboxed.
			return _canExecute == null || _canExecute((T)parameter);
		}

		public void Execute(object parameter)
		{
			_execute((T)parameter);
		}
	}
}

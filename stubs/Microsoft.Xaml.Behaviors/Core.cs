// Stands in for Microsoft.Xaml.Behaviors.Core (Microsoft.Xaml.Behaviors.Wpf): ActionCommand.
using System;
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors.Core
{
    /// <summary>An always-executable command that runs an action.</summary>
    public sealed class ActionCommand : ICommand
    {
        private readonly Action _action;
        private readonly Action<object> _objectAction;

        public ActionCommand(Action action)
        {
            _action = action;
        }

        public ActionCommand(Action<object> objectAction)
        {
            _objectAction = objectAction;
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        bool ICommand.CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            if (_objectAction != null)
                _objectAction(parameter);
            else
                _action?.Invoke();
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Registers class command bindings and runs command sources, as WPF's internal CommandHelpers does.
    /// </summary>
    internal static class CommandHelpers
    {
        internal static void RegisterCommandHandler(Type controlType, RoutedCommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler)
        {
            CommandManager.RegisterClassCommandBinding(controlType, new CommandBinding(command, executedRoutedEventHandler, canExecuteRoutedEventHandler));
        }

        /// <summary>
        /// Runs the command only when CanExecute allows it; a null command or a false CanExecute
        /// does nothing.
        /// </summary>
        internal static void ExecuteCommandSource(ICommandSource commandSource)
        {
            ICommand command = commandSource.Command;
            if (command == null) return;
            object parameter = commandSource.CommandParameter;
            IInputElement target = commandSource.CommandTarget;
            if (command is RoutedCommand routed)
            {
                // With no explicit target, a routed command starts from the source itself when
                // that is an input element; otherwise WPF routes it from the keyboard focus.
                if (target == null) target = commandSource as IInputElement;
                if (routed.CanExecute(parameter, target)) routed.Execute(parameter, target);
            }
            else if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}

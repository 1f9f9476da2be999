/*
 * Wraps an action as a WPF ICommand that can always execute; CanExecuteChanged is forwarded to
 * CommandManager.RequerySuggested, so bound controls are requeried whenever WPF suggests it, and a
 * null action is rejected at construction.
 */
using System;
using System.Windows.Input;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// A command that runs the given action with the command parameter.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            this._execute = execute ?? throw new ArgumentNullException("execute");
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            this._execute(parameter);
        }
    }
}

/*
 * Wraps two settable delegates as a WPF ICommand, so a view can bind controls to view-model logic
 * without a separate command class.
 */
using System;
using System.Windows.Input;

namespace ExMixedFoldersConfig.ViewModel
{
    class Command : ICommand
    {
        public Predicate<object> CanExecuteDelegate { get; set; }
        public Action<object> ExecuteDelegate { get; set; }

        public bool CanExecute(object parameter)
        {
            if (CanExecuteDelegate != null)
                return CanExecuteDelegate(parameter);
            // With no CanExecuteDelegate set, the command is always enabled.
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            // Subscribers ride on CommandManager.RequerySuggested, so WPF re-queries CanExecute on
            // its own input and focus changes rather than on a per-command event.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // A null ExecuteDelegate makes Execute a silent no-op.
            if (ExecuteDelegate != null)
                ExecuteDelegate(parameter);
        }
    }
}

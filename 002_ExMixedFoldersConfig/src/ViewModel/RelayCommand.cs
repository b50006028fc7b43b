/*
 * Wraps a delegate as an ICommand for data binding: Execute forwards the parameter to the stored
 * action, CanExecute asks the optional predicate, and WPF's CommandManager drives re-query
 * notifications.
 */
using System;
using System.Windows.Input;

namespace ExMixedFoldersConfig.ViewModel
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        /// <summary>
        /// Command without CanExecute - can always be executed
        /// </summary>
        /// <param name="execute"></param>
        public RelayCommand(Action<object> execute) : this(execute, null) { }

        /// <summary>
        /// Command with CanExecute Predicate
        /// </summary>
        /// <param name="execute"></param>
        /// <param name="canExecute"></param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Failing here means Execute never needs its own null check, while canExecute may stay
            // null.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // A null predicate leaves the command enabled for every parameter.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to the global RequerySuggested event, so WPF re-evaluates
            // CanExecute on input or focus changes; this class never raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // CanExecute is not rechecked here.
            _execute(parameter);
        }
    }
}

/*
 * Wraps a delegate, and an optional predicate, as an ICommand. Execute passes its parameter
 * straight to the action, and CanExecute asks the predicate, answering true when no predicate was
 * given.
 */
using System;
using System.Windows.Input;

namespace Zenbetia.MvvmFramework
{
    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null) { }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A command with no action is refused here, so Execute can never call a null delegate.
            if (execute == null) throw new System.ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}

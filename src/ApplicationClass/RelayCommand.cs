/*
 * Wraps a delegate as an ICommand that can always execute, passing the command parameter straight
 * to the delegate. CanExecuteChanged is forwarded to CommandManager.RequerySuggested, so WPF's own
 * requery events reach bound controls.
 */
using System;
using System.Windows.Input;

namespace AldaTor.ApplicationClass
{
    class RelayCommand : ICommand
    {
        #region Private Variables

        private readonly Action<object> _execute;

        #endregion

        #region Constructor

        public RelayCommand(Action<object> execute)
        {
            this._execute = execute;
        }

        #endregion

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A null delegate given to the constructor only fails here, as a
            // NullReferenceException.
            this._execute(parameter);
        }

        #endregion
    }
}

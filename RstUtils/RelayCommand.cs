using System;
using System.Windows.Input;

namespace RstUtils
{
    /// <summary>
    /// A command that runs a delegate, with or without the command parameter, and that can be
    /// executed while its optional CanExecute delegate answers true.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute)
        {
            execute.ThrowOnNull(nameof(execute));
        }

        public RelayCommand(Action<object> execute, Func<bool> canExecute = null)
        {
            execute.ThrowOnNull(nameof(execute));
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }
    }
}

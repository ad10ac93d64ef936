// Stands in for the platform's command of a view model: an action and its condition.
using System;

namespace NetBase.VMs
{
    public partial class RelayCommand : System.Windows.Input.ICommand
    {
        private readonly Action<object> _Execute;
        private readonly Func<object, bool> _CanExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _Execute = execute;
            _CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _CanExecute == null || _CanExecute(parameter);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _Execute(parameter);
            }
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

// Stands in for the platform's command object of its view models: an action with the conditions that enable it.
using System;
using System.Linq;

namespace Ath_CSharp
{
    public partial class RelayCommand : System.Windows.Input.ICommand
    {
        private readonly Action<object> _Execute;
        private readonly Predicate<object>[] _CanExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, new Predicate<object>[0])
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object>[] canExecute)
        {
            _Execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _CanExecute = canExecute ?? new Predicate<object>[0];
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>True when every condition holds.</summary>
        public bool CanExecute(object parameter) => _CanExecute.All(p => p(parameter));

        public void Execute(object parameter)
        {
            _Execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

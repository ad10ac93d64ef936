// Stands in for the platform's command object of its view models: one condition that enables it.
using System;

namespace Ath_CSharp
{
    public partial class RelayCommand
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            : this(execute, new[] { canExecute })
        {
        }
    }
}

// Stands in for the platform's command object: enabled only when every one of several conditions holds.
using System;
using System.Linq;

namespace PLATIUM.ViewModels.Core
{
    public partial class RelayCommand
    {
        public RelayCommand(Action<object> execute, Predicate<object>[] canExecute)
            : this(execute, canExecute == null || canExecute.Length == 0 ? (Predicate<object>)null : o => canExecute.All(p => p(o)))
        {
        }
    }
}

// Stands in for the platform's dialog view-model base: the dialog's result codes, closing with one, change notification by name.
using System;

namespace NetBase.VMs
{
    public partial class CommandVM
    {
        public enum ResultTypes
        {
            Cancel = 0,
            Accepted = 1,
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>Closes the dialog with the result code.</summary>
        protected void Complete(ResultTypes result)
        {
            CompleteAction?.Invoke((int)result);
        }
    }
}

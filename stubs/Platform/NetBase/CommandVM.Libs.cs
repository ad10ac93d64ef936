// Stands in for the platform's dialog view-model base: title, help topic and help action, the dialog's result codes.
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

        public string WindowTitle { get; set; }

        public string HelpTopic { get; set; }

        /// <summary>Opens the help at the dialog's topic.</summary>
        public Action HelpAction => () => new NetBase.VMs.General.HelpAction(HelpTopic).Execute();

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

// Stands in for the platform's dialog view-model base: its title and help topic.
using System;

namespace NetBase.VMs
{
    public partial class CommandVM
    {
        private string _WindowTitle;
        private string _HelpTopic;

        public string WindowTitle
        {
            get { return _WindowTitle; }
            set { SetProperty(ref _WindowTitle, value); }
        }

        public string HelpTopic
        {
            get { return _HelpTopic; }
            set { SetProperty(ref _HelpTopic, value); }
        }

        /// <summary>Opens the help at the view model's topic.</summary>
        public Action HelpAction => new NetBase.VMs.General.HelpAction(HelpTopic).Execute;
    }
}

// Stands in for the platform's dialog title and help topic on the view-model base.
namespace NetBase.VMs
{
    public partial class CommandVM
    {
        public string WindowTitle { get; set; }

        public string HelpTopic { get; set; }
    }
}

// Stands in for the platform's command view model: the dialog's title, its help topic and its result codes.
namespace PLATIUM.ViewModels.Core
{
    public partial class CommandVM
    {
        /// <summary>The codes a dialog closes with (its window's return code).</summary>
        public enum ResultTypes
        {
            Cancelled = 0,
            Accepted = 1,
        }

        public string WindowTitle { get; set; }

        public string HelpTopic { get; set; }
    }
}

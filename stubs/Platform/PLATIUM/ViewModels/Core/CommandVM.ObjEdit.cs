// Stands in for the platform's command view model: the result codes its dialogs close with.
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
    }
}

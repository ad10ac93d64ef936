// Stands in for the platform's message text: reading it.
namespace Cpl_Net
{
    public partial class Message
    {
        /// <summary>The text (the stored one, else the default).</summary>
        public string get() => Text;
    }
}

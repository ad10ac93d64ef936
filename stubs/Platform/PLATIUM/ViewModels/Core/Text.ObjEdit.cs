// Stands in for the platform's translated texts: a text by key, or the caller's default when none is stored.
namespace PLATIUM.ViewModels.Core
{
    public static partial class Text
    {
        public static TextTable DB { get; } = new TextTable();

        /// <summary>The texts by key; they come from the platform's message texts.</summary>
        public partial class TextTable
        {
            public string this[string key, string defaultText] => Cpl_Net.Main.msgGet(key, defaultText);
        }
    }
}

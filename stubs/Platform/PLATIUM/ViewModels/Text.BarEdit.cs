// Stands in for the platform's text lookup of its view models: a text by key, or the default.
namespace PLATIUM.ViewModels.Core
{
    public static partial class Text
    {
        public static TextTable DB { get; } = new TextTable();
    }

    /// <summary>The texts by key; a key nobody knows gives the default text.</summary>
    public partial class TextTable
    {
        public string this[string key, string defaultText]
        {
            get
            {
                string text = PLATIUM.Resources.TextDB.GetText(key);
                return text == null || text == key ? defaultText : text;
            }
        }
    }
}

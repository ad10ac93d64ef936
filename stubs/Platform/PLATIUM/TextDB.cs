// Stands in for the platform's text database: texts by key from registered sources, in the current culture.
using System.Collections.Generic;
using System.Globalization;

namespace PLATIUM.Resources
{
    public interface ITextDB
    {
        string GetText(string key);
    }

    public static partial class TextDB
    {
        private static readonly List<ITextDB> _ExternalDBs = new List<ITextDB>();

        public static CultureInfo Culture { get; private set; } = CultureInfo.InvariantCulture;

        public static void RegisterExternalDB(ITextDB db)
        {
            _ExternalDBs.Add(db);
        }

        public static void SetLanguageCulture(CultureInfo culture)
        {
            Culture = culture;
        }

        /// <summary>The text of the last registered source that knows the key (the last one wins).</summary>
        public static string GetText(string key)
        {
            for (int i = _ExternalDBs.Count - 1; i >= 0; i--)
            {
                string text = _ExternalDBs[i].GetText(key);
                if (text != null)
                {
                    return text;
                }
            }
            return key;
        }
    }
}

// Stands in for the platform's list helpers.
namespace Ath_CSharp
{
    public static partial class cpl
    {
        /// <summary>The items joined by the separator.</summary>
        public static string lst_key(string[] items, string separator)
        {
            return string.Join(separator, items ?? new string[0]);
        }
    }
}

// Stands in for the platform's reading of one attribute of an object's data with its default.
using Cpl_Net;

namespace Ath_CSharp.Data
{
    internal static partial class Attributes
    {
        /// <summary>The attribute's value, or the default when it is missing or of another kind.</summary>
        internal static T Read<T>(DataItem gen, string key, T defaultValue)
        {
            T value = defaultValue;
            return gen.get(key, ref value) ? value : defaultValue;
        }
    }
}

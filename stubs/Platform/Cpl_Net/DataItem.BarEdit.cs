// Stands in for the platform's data tree: typed reading under a key.
namespace Cpl_Net
{
    public partial class DataItem
    {
        /// <summary>The value under the key converted to the type; false when it is missing or does not convert.</summary>
        public bool TryGetValue<T>(DataKey key, out T value)
        {
            value = default(T);
            return get(key, ref value);
        }
    }
}

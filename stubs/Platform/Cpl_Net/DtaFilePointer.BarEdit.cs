// Stands in for the platform's data pointer: the whole data, and removing a key.
namespace Cpl_Net
{
    public partial class DtaFilePointer
    {
        /// <summary>A copy of the whole data.</summary>
        public DataItem get() => get(null);

        /// <summary>Removes the key; false when it was not there.</summary>
        public bool Remove(DataKey key)
        {
            bool removed = Target(false)?.remove(key) ?? false;
            Commit();
            return removed;
        }
    }
}

// Stands in for the platform's data access handle: the whole tree, and removing a node.
namespace Cpl_Net
{
    public partial class DtaFilePointer
    {
        /// <summary>A copy of the whole tree.</summary>
        public DataItem get() => Target(false)?.Clone();

        public bool Remove(DataKey key)
        {
            DataItem data = Target(false);
            bool removed = data != null && data.remove(key);
            Commit();
            return removed;
        }
    }
}

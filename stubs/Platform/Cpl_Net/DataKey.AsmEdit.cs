// Stands in for the platform's data keys: joining keys into a path.
namespace Cpl_Net
{
    public partial class DataKey
    {
        /// <summary>The key of the parts of both, in order.</summary>
        public static DataKey concat(DataKey first, object second)
        {
            return new DataKey(first, second);
        }
    }
}

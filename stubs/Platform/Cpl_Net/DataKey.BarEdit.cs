// Stands in for the platform's data keys: joining keys.
namespace Cpl_Net
{
    public partial class DataKey
    {
        public static DataKey concat(DataKey a, DataKey b) => new DataKey(a, b);

        public static DataKey concat(DataKey a, string b) => new DataKey(a, b);
    }

}

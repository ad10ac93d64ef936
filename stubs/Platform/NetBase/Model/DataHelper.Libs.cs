// Stands in for the platform's data helpers: setting a value under a key.
using Cpl_Net;

namespace NetBase.Model.General
{
    public static partial class DataHelper
    {
        public static void SetValue(DataItem item, DataKey key, object value)
        {
            item.set(key, value);
        }
    }
}

// Stands in for the platform's data attached to drawing objects.

namespace Cpl_Net
{
    public static partial class Main
    {
        private static readonly System.Collections.Generic.Dictionary<long, DataItem> _ObjectData = new System.Collections.Generic.Dictionary<long, DataItem>();

        /// <summary>The platform's data attached to a drawing object (live).</summary>
        internal static DataItem ObjectData(Ename en)
        {
            DataItem data;
            if (!_ObjectData.TryGetValue(en.e0, out data))
            {
                data = new DataItem();
                _ObjectData[en.e0] = data;
            }
            return data;
        }
    }
}

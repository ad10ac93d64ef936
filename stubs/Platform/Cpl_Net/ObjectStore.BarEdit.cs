// Stands in for the platform's object data: a data tree per object (drawing entity, edit object or definition).
using System.Collections.Generic;
using System.Threading;

namespace Cpl_Net
{
    public static partial class ObjectStore
    {
        private static readonly Dictionary<long, DataItem> _Data = new Dictionary<long, DataItem>();
        private static long _NextId = 0x40000000;

        /// <summary>The object's live data tree (created empty on first use).</summary>
        public static DataItem Data(Ename id)
        {
            lock (_Data)
            {
                DataItem data;
                if (!_Data.TryGetValue(id.e0, out data))
                {
                    data = new DataItem();
                    _Data[id.e0] = data;
                }
                return data;
            }
        }

        /// <summary>The platform's record of a drawing entity (its TYPE, NAME, object data): the same live tree.</summary>
        public static DataItem Entity(Ename id) => Data(id);

        /// <summary>Whether the object has any data.</summary>
        public static bool HasData(Ename id)
        {
            lock (_Data)
            {
                DataItem data;
                return !Ename.isNullOrEmpty(id) && _Data.TryGetValue(id.e0, out data) && !data.isEmpty();
            }
        }

        /// <summary>A new platform object (not an entity of the drawing) with a copy of the data.</summary>
        public static Ename Create(DataItem data)
        {
            var id = new Ename(Interlocked.Increment(ref _NextId));
            lock (_Data)
            {
                _Data[id.e0] = data == null ? new DataItem() : data.Clone();
            }
            return id;
        }

        /// <summary>Replaces the object's data by a copy of the given tree.</summary>
        public static void Replace(Ename id, DataItem data)
        {
            lock (_Data)
            {
                _Data[id.e0] = data == null ? new DataItem() : data.Clone();
            }
        }
    }
}

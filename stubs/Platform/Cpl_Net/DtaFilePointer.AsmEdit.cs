// Stands in for the platform's data records: opening a given data item or a part of a record, reading and writing by path.
using System;

namespace Cpl_Net
{
    public partial class DtaFilePointer
    {
        /// <summary>The record of the object of that kind; null (unless created) when it has none.</summary>
        internal static DataItem Record(DtaType type, Ename id, bool create)
        {
            string key = (int)type + ":" + (id == null ? 0 : id.e0);
            DataItem data;
            if (!_Records.TryGetValue(key, out data) && create)
            {
                data = new DataItem();
                _Records[key] = data;
            }
            return data;
        }

        /// <summary>Whether the object has a record of that kind.</summary>
        public static bool exists(DtaType type, Ename id)
        {
            return !Ename.isNullOrEmpty(id) && Record(type, id, false) != null;
        }

        /// <summary>Opens the given data item itself (changes go to it).</summary>
        public static DtaFilePointer open(DtaType type, int mode, DataItem data)
        {
            return new DtaFilePointer(data ?? new DataItem(), mode);
        }

        /// <summary>Opens the part of the object's record under the key.</summary>
        public static DtaFilePointer open(DtaType type, int mode, Ename id, object subKey)
        {
            DataItem root = Record(type, id, mode != kRead) ?? new DataItem();
            DataItem sub = root.Find(subKey);
            if (sub == null)
            {
                sub = new DataItem();
                if (mode != kRead)
                {
                    root.set(subKey, sub);
                    sub = root.Find(subKey);
                }
            }
            return new DtaFilePointer(sub, mode);
        }

        /// <summary>A copy of the data under the key (null: all of it), or null.</summary>
        public DataItem get(object key)
        {
            return key == null ? _Data.Clone() : _Data.get(key);
        }

        public bool get<T>(object key, ref T value)
        {
            return _Data.get(key, ref value);
        }

        /// <summary>The keys under the key.</summary>
        public bool dir(object key, ref object[] keys)
        {
            DataItem node = key == null ? _Data : _Data.Find(key);
            if (node == null)
            {
                keys = new object[0];
                return false;
            }
            return node.getKeyList(ref keys);
        }

        /// <summary>Sets the value under the path (a list of key parts).</summary>
        public void set(object path, object value)
        {
            set(new DataKey(path), value);
        }

        public bool remove(object key)
        {
            if (_Mode == kRead)
            {
                throw new InvalidOperationException("data record opened for reading");
            }
            return _Data.remove(key);
        }
    }
}

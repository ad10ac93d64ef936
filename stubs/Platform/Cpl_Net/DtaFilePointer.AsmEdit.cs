// Stands in for the platform's data records: a data tree per object (by entity name), or over a given data item.
using System;
using System.Collections.Generic;

namespace Cpl_Net
{
    public partial class DtaFilePointer : IDisposable
    {
        public const int kRead = 0;
        public const int kReadWrite = 1;

        private static readonly Dictionary<long, DataItem> _Records = new Dictionary<long, DataItem>();

        private readonly DataItem _Root;
        private readonly int _Mode;

        private DtaFilePointer(DataItem root, int mode)
        {
            _Root = root;
            _Mode = mode;
        }

        /// <summary>The data of the object; a read of an object without data sees an empty tree.</summary>
        internal static DataItem Record(Ename id, bool create)
        {
            if (Ename.isNullOrEmpty(id))
            {
                return create ? new DataItem() : null;
            }
            DataItem data;
            if (!_Records.TryGetValue(id.e0, out data) && create)
            {
                data = new DataItem();
                _Records[id.e0] = data;
            }
            return data;
        }

        /// <summary>Whether the object has data.</summary>
        public static bool exists(Ename id)
        {
            return !Ename.isNullOrEmpty(id) && _Records.ContainsKey(id.e0);
        }

        /// <summary>Opens the given data item itself (changes go to it).</summary>
        public static DtaFilePointer open(DtaType type, int mode, DataItem data)
        {
            return new DtaFilePointer(data ?? new DataItem(), mode);
        }

        /// <summary>Opens the data of the object; writing creates it.</summary>
        public static DtaFilePointer open(DtaType type, int mode, Ename id)
        {
            DataItem root = Record(id, mode == kReadWrite) ?? new DataItem();
            return new DtaFilePointer(root, mode);
        }

        /// <summary>Opens the part of the object's data under the key.</summary>
        public static DtaFilePointer open(DtaType type, int mode, Ename id, object subKey)
        {
            DataItem root = Record(id, mode == kReadWrite) ?? new DataItem();
            DataItem sub = root.Find(subKey);
            if (sub == null)
            {
                sub = new DataItem();
                if (mode == kReadWrite)
                {
                    root.set(subKey, sub);
                    sub = root.Find(subKey);
                }
            }
            return new DtaFilePointer(sub, mode);
        }

        public static void close(ref DtaFilePointer pointer)
        {
            pointer?.Dispose();
            pointer = null;
        }

        /// <summary>A copy of the data under the key (null: all of it), or null.</summary>
        public DataItem get(object key)
        {
            return key == null ? _Root.Clone() : _Root.get(key);
        }

        public bool get<T>(object key, ref T value)
        {
            return _Root.get(key, ref value);
        }

        /// <summary>The keys under the key.</summary>
        public bool dir(object key, ref object[] keys)
        {
            DataItem node = key == null ? _Root : _Root.Find(key);
            if (node == null)
            {
                keys = new object[0];
                return false;
            }
            return node.getKeyList(ref keys);
        }

        /// <summary>Sets the value under the key (null key: replaces all the data).</summary>
        public void set(object key, object value)
        {
            if (_Mode != kReadWrite)
            {
                throw new InvalidOperationException("record opened for read");
            }
            _Root.set(key, value);
        }

        public bool remove(object key)
        {
            if (_Mode != kReadWrite)
            {
                throw new InvalidOperationException("record opened for read");
            }
            return _Root.remove(key);
        }

        public void Dispose()
        {
        }
    }
}

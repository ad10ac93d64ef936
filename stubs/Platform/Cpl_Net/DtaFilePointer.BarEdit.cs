// Stands in for the platform's data access handle: reads and writes the data tree of an object or of a given tree.
using System;

namespace Cpl_Net
{
    public partial class DtaFilePointer : IDisposable
    {
        public const int kRead = 0;
        public const int kReadWrite = 1;

        private readonly DataItem _Root;
        private readonly int _Mode;

        private DtaFilePointer(DataItem root, int mode)
        {
            _Root = root;
            _Mode = mode;
        }

        /// <summary>Opens the data of the object; every kind of access reaches the same tree.</summary>
        public static DtaFilePointer open(DtaType type, int mode, Ename id)
        {
            if (Ename.isNullOrEmpty(id))
            {
                throw new ArgumentException("no object to open", nameof(id));
            }
            return new DtaFilePointer(ObjectStore.Data(id), mode);
        }

        /// <summary>Opens a data tree itself.</summary>
        public static DtaFilePointer open(DtaType type, int mode, DataItem data)
        {
            return new DtaFilePointer(data ?? new DataItem(), mode);
        }

        public static void close(ref DtaFilePointer pointer)
        {
            pointer?.Dispose();
            pointer = null;
        }

        /// <summary>The keys under the path (the root for null).</summary>
        public bool dir(string path, ref object[] keys)
        {
            DataItem node = path == null ? _Root : _Root.Find(path);
            if (node == null)
            {
                keys = new object[0];
                return false;
            }
            return node.getKeyList(ref keys);
        }

        /// <summary>A copy of the whole tree.</summary>
        public DataItem get() => _Root.Clone();

        /// <summary>A copy of the node under the key (the whole tree for null), or null.</summary>
        public DataItem get(DataKey key) => key == null ? _Root.Clone() : _Root.get(key);

        /// <summary>A copy of the node under the key path, or null.</summary>
        public DataItem get(object[] key) => _Root.get(key);

        public bool get<T>(object key, ref T value) => _Root.get(key, ref value);

        public void set(object key, object value)
        {
            CheckWrite();
            _Root.set(key, value);
        }

        public bool Remove(DataKey key)
        {
            CheckWrite();
            return _Root.remove(key);
        }

        private void CheckWrite()
        {
            if (_Mode != kReadWrite)
            {
                throw new InvalidOperationException("opened for reading only");
            }
        }

        public void Dispose()
        {
        }
    }
}

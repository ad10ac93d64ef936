// Stands in for the platform's data pointer: the data tree of a drawing record or object, read and written by keys.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class DtaFilePointer : IDisposable
    {
        public const int kRead = 0;
        public const int kReadWrite = 1;

        private readonly DataItem _Data;

        private DtaFilePointer(DataItem data)
        {
            _Data = data;
        }

        /// <summary>Opens the data of a drawing record or object (by its name) or a data tree.</summary>
        public static DtaFilePointer open(DtaType type, int mode, object source)
        {
            switch (source)
            {
                case Ename en:
                    return new DtaFilePointer(Main.RecordData(en));
                case DataItem data:
                    return new DtaFilePointer(data);
                default:
                    return new DtaFilePointer(new DataItem());
            }
        }

        /// <summary>Opens the data of the object; the last argument names a part of it (none: the whole).</summary>
        public static DtaFilePointer open(DtaType type, int mode, Ename id, object subKey)
        {
            DtaFilePointer fp = open(type, mode, (object)id);
            return subKey == null ? fp : new DtaFilePointer(fp._Data.Find(subKey) ?? new DataItem());
        }

        public static void close(ref DtaFilePointer pointer)
        {
            pointer?.Dispose();
            pointer = null;
        }

        public DataItem get(object key) => _Data.get(key);

        public bool get<T>(object key, ref T value) => _Data.get(key, ref value);

        public void set(object key, object value)
        {
            _Data.set(key, value);
        }

        /// <summary>The keys of the entries under the key.</summary>
        public bool lobjDir(object key, ref object[] keys)
        {
            DataItem node = _Data.Find(key);
            keys = node == null ? new object[0] : node.Children.Select(c => c.Key).ToArray();
            return keys.Length > 0;
        }

        /// <summary>The list of texts stored under the key; false when there is none.</summary>
        public bool lobjGet(object key, ref string[] values)
        {
            DataItem node = _Data.Find(key);
            if (node?.Value is string[] list)
            {
                values = (string[])list.Clone();
                return true;
            }
            if (node?.Value is IEnumerable<object> objects)
            {
                values = objects.Select(o => Convert.ToString(o)).ToArray();
                return true;
            }
            return false;
        }

        public void Dispose()
        {
        }
    }
}

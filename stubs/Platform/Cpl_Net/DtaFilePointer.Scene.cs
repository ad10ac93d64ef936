// Stands in for the platform's data records attached to drawing objects: values by key, per object and record kind.
using System;
using System.Collections.Generic;

namespace Cpl_Net
{
    public partial class DtaFilePointer : IDisposable
    {
        public const int kRead = 0;
        public const int kReadWrite = 1;

        private static readonly Dictionary<string, DataItem> _Records = new Dictionary<string, DataItem>();

        private readonly DataItem _Data;
        private readonly int _Mode;

        private DtaFilePointer(DataItem data, int mode)
        {
            _Data = data;
            _Mode = mode;
        }

        /// <summary>The record of the object; reading an object without one gives an empty record.</summary>
        public static DtaFilePointer open(DtaType type, int mode, Ename ename)
        {
            string key = (int)type + ":" + (ename == null ? 0 : ename.e0);
            DataItem data;
            if (!_Records.TryGetValue(key, out data))
            {
                data = new DataItem();
                if (mode != kRead)
                {
                    _Records[key] = data;
                }
            }
            return new DtaFilePointer(data, mode);
        }

        public static void close(ref DtaFilePointer pointer)
        {
            pointer = null;
        }

        public bool get(DataKey key, ref string value) => _Data.get(key, ref value);

        /// <summary>An object reference stored under the key (as its id number).</summary>
        public bool get(DataKey key, ref Ename value)
        {
            object stored = null;
            if (!_Data.get(key, ref stored) || stored == null)
            {
                return false;
            }
            value = stored is Ename e ? new Ename(e.e0) : new Ename(Convert.ToInt64(stored));
            return true;
        }

        public void set(DataKey key, object value)
        {
            if (_Mode == kRead)
            {
                throw new InvalidOperationException("data record opened for reading");
            }
            _Data.set(key, value is Ename e ? (object)e.e0 : value);
        }

        public void Dispose()
        {
        }
    }
}

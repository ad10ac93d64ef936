// Stands in for the platform's data pointer: the data tree attached to a drawing object, by its entity name.
using System;
using System.Collections.Generic;

namespace Cpl_Net
{
    public partial class DtaFilePointer : IDisposable
    {
        public const int kRead = 0;
        public const int kReadWrite = 1;

        private static readonly Dictionary<long, DataItem> _ObjectData = new Dictionary<long, DataItem>();

        private readonly DataItem _Data;
        private readonly int _Mode;

        private DtaFilePointer(DataItem data, int mode)
        {
            _Data = data;
            _Mode = mode;
        }

        /// <summary>Opens the data of a drawing object; writing mode creates it when the object has none.</summary>
        public static DtaFilePointer open(DtaType type, int mode, Ename ename, object parm)
        {
            DataItem data;
            if (!_ObjectData.TryGetValue(ename.e0, out data))
            {
                data = new DataItem();
                if (mode == kReadWrite)
                {
                    _ObjectData[ename.e0] = data;
                }
            }
            return new DtaFilePointer(data, mode);
        }

        public static void close(ref DtaFilePointer pointer)
        {
            pointer = null;
        }

        public DataItem get(object key) => _Data.get(key);

        public void set(object key, object value)
        {
            if (_Mode != kReadWrite)
            {
                throw new InvalidOperationException("data opened for reading");
            }
            _Data.set(key, value);
        }

        public void Dispose()
        {
        }
    }
}

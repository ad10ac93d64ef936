// Stands in for the platform's data records: lists of texts by key, and sub-trees of a record.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cpl_Net
{
    public partial class DtaFilePointer
    {
        /// <summary>Opens the record of the object; the last argument names a part of it (none: the whole record).</summary>
        public static DtaFilePointer open(DtaType type, int mode, Ename id, object subKey)
        {
            DtaFilePointer fp = open(type, mode, id);
            return subKey == null ? fp : new DtaFilePointer(fp.Target(false)?.Find(subKey) ?? new DataItem(), null, null);
        }

        /// <summary>The keys of the entries under the key.</summary>
        public bool lobjDir(object key, ref object[] keys)
        {
            DataItem node = Target(false)?.Find(key);
            keys = node == null ? new object[0] : node.Children.Select(c => c.Key).ToArray();
            return keys.Length > 0;
        }

        /// <summary>The list of texts stored under the key; false when there is none.</summary>
        public bool lobjGet(object key, ref string[] values)
        {
            DataItem node = Target(false)?.Find(key);
            if (node?.Value is string[] list)
            {
                values = (string[])list.Clone();
                return true;
            }
            return false;
        }
    }
}

// Stands in for the platform's data records attached to drawing objects: closing a pointer, object references in a record.
using System;

namespace Cpl_Net
{
    public partial class DtaFilePointer
    {
        public static void close(ref DtaFilePointer pointer)
        {
            pointer = null;
        }

        /// <summary>An object reference stored under the key (as an id or its number).</summary>
        public bool get(DataKey key, ref Ename value)
        {
            object stored = null;
            DataItem data = Target(false);
            if (data == null || !data.get(key, ref stored) || stored == null)
            {
                return false;
            }
            value = stored is Ename e ? new Ename(e.e0) : new Ename(Convert.ToInt64(stored));
            return true;
        }
    }
}

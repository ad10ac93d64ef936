// Stands in for the host's interop helpers: attaching a native value list to a result buffer.
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public static partial class Interop
    {
        /// <summary>
        /// Attaches the value list behind the pointer to the buffer. Here the native acdbEntGet (Native/accore.c)
        /// hands out the entity's name, and its list is read from the drawing; a pointer to no entity attaches nothing.
        /// </summary>
        public static void AttachUnmanagedObject(ResultBuffer buffer, IntPtr unmanagedPointer, bool autoDelete)
        {
            if (Database.Lookup(new ObjectId(unmanagedPointer)) is Entity entity)
            {
                foreach (TypedValue value in entity.DxfList())
                {
                    buffer.Add(value);
                }
            }
        }
    }
}

// Stands in for the host's interop helpers: attaching a native value list to a result buffer.
using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public static partial class Interop
    {
        /// <summary>
        /// Attaches the value list behind the pointer to the buffer. Here a list handed out by a managed stand-in:
        /// the pointer is a handle to its values; a zero pointer attaches nothing.
        /// </summary>
        public static void AttachUnmanagedObject(ResultBuffer buffer, IntPtr unmanagedPointer, bool autoDelete)
        {
            if (unmanagedPointer == IntPtr.Zero)
            {
                return;
            }
            GCHandle handle = GCHandle.FromIntPtr(unmanagedPointer);
            if (handle.Target is TypedValue[] values)
            {
                foreach (TypedValue value in values)
                {
                    buffer.Add(value);
                }
            }
            if (autoDelete)
            {
                handle.Free();
            }
        }
    }
}

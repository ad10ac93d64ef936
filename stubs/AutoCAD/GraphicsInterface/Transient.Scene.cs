// Stands in for the host's transient graphic: drawn outside the database, it receives the device input aimed at it.
using System;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract partial class Transient : Drawable, IDisposable
    {
        public bool IsDisposed { get; private set; }

        protected virtual void OnDeviceInput(DeviceInputEventArgs e)
        {
        }

        protected virtual void OnPointInput(PointInputEventArgs e)
        {
        }

        internal void RaiseDeviceInput(DeviceInputEventArgs e)
        {
            OnDeviceInput(e);
        }

        internal void RaisePointInput(PointInputEventArgs e)
        {
            OnPointInput(e);
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}

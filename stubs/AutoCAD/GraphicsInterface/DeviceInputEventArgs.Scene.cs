// Stands in for the host's device (mouse) input sent to a transient.
using System;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class DeviceInputEventArgs : EventArgs
    {
        public DeviceInputEventArgs(int message)
        {
            Message = message;
        }

        public int Message { get; }

        public bool Handled { get; set; }
    }
}

// Stands in for the host's geometric surface base class.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract partial class Surface : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

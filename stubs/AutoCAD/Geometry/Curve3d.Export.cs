// Stands in for the host's 3D curve base class.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract partial class Curve3d : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

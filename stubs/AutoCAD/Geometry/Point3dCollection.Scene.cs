// Stands in for the host's point list as a typed sequence that is disposed after use.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class Point3dCollection : IEnumerable<Point3d>, IDisposable
    {
        IEnumerator<Point3d> IEnumerable<Point3d>.GetEnumerator() => _Points.GetEnumerator();

        public void Dispose()
        {
        }
    }
}

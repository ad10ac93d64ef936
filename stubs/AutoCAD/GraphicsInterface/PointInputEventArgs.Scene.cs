// Stands in for the host's point input sent to a transient.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class PointInputEventArgs : EventArgs
    {
        public PointInputEventArgs(Point3d point)
        {
            Point = point;
        }

        public Point3d Point { get; }

        public bool Handled { get; set; }
    }
}

// Stands in for the host's curve: the common base of lines, polylines, circles and arcs.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Curve : Entity
    {
        public virtual Point3d StartPoint { get; set; }

        public virtual Point3d EndPoint { get; set; }

        public virtual bool Closed
        {
            get { return StartPoint.IsEqualTo(EndPoint); }
            set { }
        }

        public virtual bool IsPlanar => true;
    }
}

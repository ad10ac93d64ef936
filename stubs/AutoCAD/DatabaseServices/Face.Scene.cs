// Stands in for the host's 3D face: three or four corners (the fourth repeats the third for a triangle).
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Face : Entity
    {
        private Point3d[] _Corners;

        public Face(Point3d p0, Point3d p1, Point3d p2, bool edge1Visible, bool edge2Visible, bool edge3Visible, bool edge4Visible)
            : this(p0, p1, p2, p2, edge1Visible, edge2Visible, edge3Visible, edge4Visible)
        {
        }

        /// <summary>
        /// The four edge visibility flags are ignored in this stub, unlike AutoCAD, whose face
        /// keeps them and reports them through IsEdgeVisibleAt.
        /// </summary>
        public Face(Point3d p0, Point3d p1, Point3d p2, Point3d p3, bool edge1Visible, bool edge2Visible, bool edge3Visible, bool edge4Visible)
        {
            _Corners = new[] { p0, p1, p2, p3 };
        }

        internal Face()
        {
            _Corners = new Point3d[4];
        }

        internal override void WriteGeometry(List<double> numbers, List<string> texts)
        {
            foreach (Point3d p in _Corners)
            {
                Write(numbers, p);
            }
        }

        internal override void ReadGeometry(Queue<double> numbers, Queue<string> texts)
        {
            for (int i = 0; i < 4; i++)
            {
                _Corners[i] = ReadPoint(numbers);
            }
        }

        protected override string DefaultDxfName => "3DFACE";

        public Point3d GetVertexAt(short index) => _Corners[index];

        protected override IEnumerable<Point3d> ExtentPoints() => _Corners;

        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < 4; i++)
            {
                _Corners[i] = _Corners[i].TransformBy(transform);
            }
        }

        protected override void CopyCollections()
        {
            _Corners = (Point3d[])_Corners.Clone();
        }
    }
}

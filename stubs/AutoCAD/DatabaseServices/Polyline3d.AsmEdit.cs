// Stands in for the host's 3D polyline entity: its vertices in world coordinates.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Polyline3d : Curve
    {
        private List<Point3d> _Vertices = new List<Point3d>();
        private bool _Closed;

        public Polyline3d()
        {
        }

        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            PolyType = type;
            foreach (Point3d p in vertices)
            {
                _Vertices.Add(p);
            }
            _Closed = closed;
        }

        public Poly3dType PolyType { get; set; }

        public IReadOnlyList<Point3d> Vertices => _Vertices;

        protected override string DefaultDxfName => "POLYLINE";

        public override bool Closed
        {
            get { return _Closed; }
            set { _Closed = value; }
        }

        public override Point3d StartPoint
        {
            get { return _Vertices.Count > 0 ? _Vertices[0] : Point3d.Origin; }
            set { }
        }

        public override Point3d EndPoint
        {
            get { return _Vertices.Count > 0 ? (_Closed ? _Vertices[0] : _Vertices[_Vertices.Count - 1]) : Point3d.Origin; }
            set { }
        }

        public override Matrix3d Ecs => Matrix3d.Identity;

        protected override IEnumerable<Point3d> ExtentPoints() => _Vertices;

        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < _Vertices.Count; i++)
            {
                _Vertices[i] = _Vertices[i].TransformBy(transform);
            }
        }

        protected override void CopyCollections()
        {
            base.CopyCollections();
            _Vertices = CopyList(_Vertices);
        }
    }
}

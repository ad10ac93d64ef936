// Stands in for the host's lightweight polyline: 2D vertices with bulges in a plane given by normal and elevation.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Polyline : Curve
    {
        private List<PolylineVertex> _Vertices = new List<PolylineVertex>();
        private bool _Closed;
        private Vector3d _Normal = Vector3d.ZAxis;

        public Polyline()
        {
        }

        public Polyline(int vertices)
        {
        }

        protected override string DefaultDxfName => "LWPOLYLINE";

        public int NumberOfVertices => _Vertices.Count;

        public double Elevation { get; set; }

        public Vector3d Normal
        {
            get { return _Normal; }
            set { _Normal = value.GetNormal(); }
        }

        public override bool Closed
        {
            get { return _Closed; }
            set { _Closed = value; }
        }

        public override Matrix3d Ecs => Matrix3d.PlaneToWorld(_Normal);

        public override Point3d StartPoint
        {
            get { return _Vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(0); }
            set { SetPointAt(0, ToPlane(value)); }
        }

        public override Point3d EndPoint
        {
            get { return _Vertices.Count == 0 ? Point3d.Origin : _Closed ? GetPoint3dAt(0) : GetPoint3dAt(_Vertices.Count - 1); }
            set { SetPointAt(_Vertices.Count - 1, ToPlane(value)); }
        }

        public void AddVertexAt(int index, Point2d point, double bulge, double startWidth, double endWidth)
        {
            _Vertices.Insert(index, new PolylineVertex { Point = point, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }

        public Point3d GetPoint3dAt(int index)
        {
            Point2d p = _Vertices[index].Point;
            return new Point3d(p.X, p.Y, Elevation).TransformBy(Ecs);
        }

        public void SetPointAt(int index, Point2d point)
        {
            _Vertices[index].Point = point;
        }

        public double GetBulgeAt(int index) => _Vertices[index].Bulge;

        /// <summary>The length of the straight and arc segments.</summary>
        public double Length
        {
            get
            {
                double length = 0;
                int segments = _Closed ? _Vertices.Count : _Vertices.Count - 1;
                for (int i = 0; i < segments; i++)
                {
                    Point2d a = _Vertices[i].Point, b = _Vertices[(i + 1) % _Vertices.Count].Point;
                    double chord = a.GetDistanceTo(b);
                    double bulge = _Vertices[i].Bulge;
                    if (Math.Abs(bulge) < 1e-12)
                    {
                        length += chord;
                    }
                    else
                    {
                        double angle = 4 * Math.Atan(Math.Abs(bulge));
                        length += chord / (2 * Math.Sin(angle / 2)) * angle;
                    }
                }
                return length;
            }
        }

        private Point2d ToPlane(Point3d p)
        {
            Point3d q = p.TransformBy(Ecs.Inverse());
            return new Point2d(q.X, q.Y);
        }

        /// <summary>
        /// Only the vertex points are yielded, not points on the arcs between them, whereas
        /// AutoCAD's extents of a polyline take in how far its arc segments bulge out.
        /// </summary>
        protected override IEnumerable<Point3d> ExtentPoints()
        {
            for (int i = 0; i < _Vertices.Count; i++)
            {
                yield return GetPoint3dAt(i);
            }
        }

        /// <summary>Transforms the vertices into the plane the transformation gives; a mirroring turns the arcs round.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            var points = new List<Point3d>();
            for (int i = 0; i < _Vertices.Count; i++)
            {
                points.Add(GetPoint3dAt(i).TransformBy(transform));
            }
            Vector3d normal = _Normal.TransformBy(transform).GetNormal();
            bool mirrored = transform.Determinant() < 0;
            _Normal = normal;
            Matrix3d toPlane = Ecs.Inverse();
            for (int i = 0; i < points.Count; i++)
            {
                Point3d q = points[i].TransformBy(toPlane);
                _Vertices[i].Point = new Point2d(q.X, q.Y);
                Elevation = q.Z;
                if (mirrored)
                {
                    _Vertices[i].Bulge = -_Vertices[i].Bulge;
                }
            }
        }

        internal override void WriteGeometry(List<double> numbers, List<string> texts)
        {
            Write(numbers, _Normal);
            numbers.Add(Elevation);
            numbers.Add(_Closed ? 1 : 0);
            numbers.Add(_Vertices.Count);
            foreach (PolylineVertex v in _Vertices)
            {
                numbers.AddRange(new[] { v.Point.X, v.Point.Y, v.Bulge, v.StartWidth, v.EndWidth });
            }
        }

        internal override void ReadGeometry(Queue<double> numbers, Queue<string> texts)
        {
            _Normal = ReadVector(numbers);
            Elevation = numbers.Dequeue();
            _Closed = numbers.Dequeue() != 0;
            int n = (int)numbers.Dequeue();
            _Vertices = new List<PolylineVertex>();
            for (int i = 0; i < n; i++)
            {
                double[] v = Take(numbers, 5);
                _Vertices.Add(new PolylineVertex { Point = new Point2d(v[0], v[1]), Bulge = v[2], StartWidth = v[3], EndWidth = v[4] });
            }
        }

        protected override void CopyCollections()
        {
            var copy = new List<PolylineVertex>();
            foreach (PolylineVertex v in _Vertices)
            {
                copy.Add(new PolylineVertex { Point = v.Point, Bulge = v.Bulge, StartWidth = v.StartWidth, EndWidth = v.EndWidth });
            }
            _Vertices = copy;
        }

        private class PolylineVertex
        {
            public Point2d Point;
            public double Bulge;
            public double StartWidth;
            public double EndWidth;
        }
    }
}

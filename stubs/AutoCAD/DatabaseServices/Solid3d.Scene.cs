// Stands in for the host's 3D solid: its boundary as vertices and faces (lists of vertex indices).
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Solid3d : Entity
    {
        private List<Point3d> _Vertices = new List<Point3d>();
        private List<int[]> _Faces = new List<int[]>();

        public Solid3d()
        {
        }

        /// <summary>A solid bounded by the polygons (vertex indices into the vertices), one planar face each.</summary>
        public Solid3d(IEnumerable<Point3d> vertices, IEnumerable<int[]> faces)
        {
            _Vertices = vertices.ToList();
            _Faces = faces.Select(f => (int[])f.Clone()).ToList();
            SetBoundary(PolygonFaces());
        }

        protected override string DefaultDxfName => "3DSOLID";

        public IReadOnlyList<Point3d> MeshVertices => _Vertices;

        public IReadOnlyList<int[]> MeshFaces => _Faces;

        /// <summary>The polygons as boundary faces on their planes (normal by Newell's rule), neighbours sharing edges.</summary>
        private List<BoundaryRepresentation.Face> PolygonFaces()
        {
            var edges = new Dictionary<System.Tuple<int, int>, BoundaryRepresentation.Edge>();
            var result = new List<BoundaryRepresentation.Face>();
            foreach (int[] polygon in _Faces)
            {
                var normal = new Vector3d(0, 0, 0);
                var loop = new List<BoundaryRepresentation.Edge>();
                for (int k = 0; k < polygon.Length; k++)
                {
                    int a = polygon[k], b = polygon[(k + 1) % polygon.Length];
                    Point3d p = _Vertices[a], q = _Vertices[b];
                    normal += new Vector3d((p.Y - q.Y) * (p.Z + q.Z), (p.Z - q.Z) * (p.X + q.X), (p.X - q.X) * (p.Y + q.Y));
                    var key = System.Tuple.Create(System.Math.Min(a, b), System.Math.Max(a, b));
                    BoundaryRepresentation.Edge edge;
                    if (!edges.TryGetValue(key, out edge))
                    {
                        edge = new BoundaryRepresentation.Edge(new LineSegment3d(p, q));
                        edges.Add(key, edge);
                    }
                    loop.Add(edge);
                }
                var plane = new Plane(_Vertices[polygon[0]], normal.IsZeroLength() ? Vector3d.ZAxis : normal.GetNormal());
                result.Add(new BoundaryRepresentation.Face(plane, false, new BoundaryRepresentation.BoundaryLoop(BoundaryRepresentation.LoopType.LoopExterior, loop.ToArray())));
            }
            return result;
        }

        /// <summary>
        /// A solid built through SetBoundary, CreateBox or CreateFrustum alone has no mesh
        /// vertices, so it yields no points here, whereas AutoCAD's extents of a solid cover its
        /// whole body.
        /// </summary>
        protected override IEnumerable<Point3d> ExtentPoints() => _Vertices;

        /// <summary>
        /// No check is made on the matrix here, so a non-uniform scale goes through, unlike
        /// AutoCAD, which throws when a solid would be scaled non-uniformly.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            _Vertices = _Vertices.Select(p => p.TransformBy(transform)).ToList();
            if (_Faces.Count > 0)
            {
                SetBoundary(PolygonFaces());
            }
            else
            {
                TransformBoundary(transform);
            }
        }

        internal override void WriteGeometry(List<double> numbers, List<string> texts)
        {
            numbers.Add(_Vertices.Count);
            foreach (Point3d p in _Vertices)
            {
                Write(numbers, p);
            }
            numbers.Add(_Faces.Count);
            foreach (int[] face in _Faces)
            {
                numbers.Add(face.Length);
                numbers.AddRange(face.Select(i => (double)i));
            }
        }

        internal override void ReadGeometry(Queue<double> numbers, Queue<string> texts)
        {
            int n = (int)numbers.Dequeue();
            _Vertices = Enumerable.Range(0, n).Select(i => ReadPoint(numbers)).ToList();
            int m = (int)numbers.Dequeue();
            _Faces = new List<int[]>();
            for (int i = 0; i < m; i++)
            {
                int k = (int)numbers.Dequeue();
                _Faces.Add(Take(numbers, k).Select(d => (int)d).ToArray());
            }
            SetBoundary(PolygonFaces());
        }

        protected override void CopyCollections()
        {
            _Vertices = CopyList(_Vertices);
            _Faces = _Faces.Select(f => (int[])f.Clone()).ToList();
        }
    }
}

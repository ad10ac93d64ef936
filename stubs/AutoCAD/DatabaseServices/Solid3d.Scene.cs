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

        public Solid3d(IEnumerable<Point3d> vertices, IEnumerable<int[]> faces)
        {
            _Vertices = vertices.ToList();
            _Faces = faces.Select(f => (int[])f.Clone()).ToList();
        }

        protected override string DefaultDxfName => "3DSOLID";

        public IReadOnlyList<Point3d> BoundaryVertices => _Vertices;

        public IReadOnlyList<int[]> BoundaryFaces => _Faces;

        protected override IEnumerable<Point3d> ExtentPoints() => _Vertices;

        public override void TransformBy(Matrix3d transform)
        {
            _Vertices = _Vertices.Select(p => p.TransformBy(transform)).ToList();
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
        }

        protected override void CopyCollections()
        {
            _Vertices = CopyList(_Vertices);
            _Faces = _Faces.Select(f => (int[])f.Clone()).ToList();
        }
    }
}

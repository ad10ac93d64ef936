// Stands in for the host's subdivision mesh: vertices and a face list (count, then indices, per face); a closed mesh converts to a solid.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class SubDMesh : Entity
    {
        private List<Point3d> _Vertices = new List<Point3d>();
        private List<int> _FaceList = new List<int>();

        protected override string DefaultDxfName => "MESH";

        public int SmoothLevel { get; private set; }

        public Point3dCollection Vertices => new Point3dCollection(_Vertices.ToArray());

        public int NumberOfFaces => Faces().Count;

        public void SetSubDMesh(Point3dCollection vertexArray, Int32Collection indexArray, int smoothLevel)
        {
            _Vertices = vertexArray.ToList();
            _FaceList = new List<int>(indexArray);
            SmoothLevel = smoothLevel;
        }

        /// <summary>The faces as lists of vertex indices.</summary>
        public List<int[]> Faces()
        {
            var faces = new List<int[]>();
            int i = 0;
            while (i < _FaceList.Count)
            {
                int n = _FaceList[i];
                faces.Add(_FaceList.Skip(i + 1).Take(n).ToArray());
                i += n + 1;
            }
            return faces;
        }

        /// <summary>A solid of the same faces; a mesh that is not closed (an edge not shared by exactly two faces) throws.</summary>
        public Solid3d ConvertToSolid(bool convertAsSmooth, bool optimize)
        {
            // Both arguments are ignored in this stub, unlike AutoCAD, where convertAsSmooth gives
            // a smoothed solid, so the solid here always has exactly the mesh's own flat faces.
            var edges = new Dictionary<Tuple<int, int>, int>();
            foreach (int[] face in Faces())
            {
                for (int k = 0; k < face.Length; k++)
                {
                    int a = face[k], b = face[(k + 1) % face.Length];
                    var edge = Tuple.Create(Math.Min(a, b), Math.Max(a, b));
                    edges[edge] = edges.TryGetValue(edge, out int count) ? count + 1 : 1;
                }
            }
            if (edges.Count == 0 || edges.Values.Any(c => c != 2))
            {
                throw new InvalidOperationException("eNotClosedMesh");
            }
            return new Solid3d(_Vertices, Faces()) { Color = Color, Layer = Layer };
        }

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
            numbers.Add(_FaceList.Count);
            numbers.AddRange(_FaceList.Select(i => (double)i));
        }

        internal override void ReadGeometry(Queue<double> numbers, Queue<string> texts)
        {
            int n = (int)numbers.Dequeue();
            _Vertices = Enumerable.Range(0, n).Select(i => ReadPoint(numbers)).ToList();
            int m = (int)numbers.Dequeue();
            _FaceList = Take(numbers, m).Select(d => (int)d).ToList();
        }

        protected override void CopyCollections()
        {
            _Vertices = CopyList(_Vertices);
            _FaceList = CopyList(_FaceList);
        }
    }
}

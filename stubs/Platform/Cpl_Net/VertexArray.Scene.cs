// Stands in for the platform's contour: vertices in order, open or closed, with moving and transforming.
using System.Collections.Generic;

namespace Cpl_Net
{
    public partial class VertexArray
    {
        private readonly List<Vertex> _Vertices = new List<Vertex>();

        public bool closed { get; set; }

        public int len() => _Vertices.Count;

        public Vertex getVertex(int index) => _Vertices[index];

        public void append(Vertex vertex)
        {
            _Vertices.Add(vertex);
        }

        /// <summary>Replaces the vertices by the points, as straight segments.</summary>
        public void fromPoints(Point3dArray points)
        {
            _Vertices.Clear();
            for (int i = 0; i < points.len(); i++)
            {
                _Vertices.Add(new Vertex(new Point3d(points.get(i))));
            }
        }

        public void move(Vector3d offset)
        {
            foreach (Vertex v in _Vertices)
            {
                v.p1 = v.p1.add(offset);
            }
        }

        public void transformBy(Matrix3d matrix)
        {
            foreach (Vertex v in _Vertices)
            {
                v.p1 = v.p1.transformBy(matrix);
            }
        }
    }
}
